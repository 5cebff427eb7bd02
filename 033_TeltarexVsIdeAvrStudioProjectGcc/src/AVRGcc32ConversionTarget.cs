/*
 * Builds a "Gcc32" project through the project factory and, after the base general-settings
 * update, writes the settings' output type into that project. UpdateGeneralSettings works on the
 * Project that CreateProject assigns.
 */
using ProjectImport.Core.Framework;

using ProjectImporter.Core.Framework;
using ProjectImporter.Core.Logging;
using ProjectImporter.Core.ProjectConfig;

using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public class AVRGcc32ConversionTarget : AVRConversionTarget
    {
        public AVRGcc32ConversionTarget(IAVRSolution solution, ConversionSettings settings, ImportSummaryLogger logger)
            : base(solution, settings, logger)
        {
        }

        public override void UpdateGeneralSettings(AVRStudio5GeneralSettings settings)
        {
            base.UpdateGeneralSettings(settings);

            var avrgcc32Project = Project;
            // The output type enum is passed by its ToString name.
            avrgcc32Project.SetOutputType(settings.OutputType.ToString());
        }

        public override void CreateProject()
        {
            AvrProjectFactoryRegistrar.Register();
            Project = AvrProjectFactory.Create("Gcc32");
        }
    }
}
