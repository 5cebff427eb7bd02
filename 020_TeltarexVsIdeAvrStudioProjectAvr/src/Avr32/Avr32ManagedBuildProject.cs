/*
 * Wraps a managed build AVR32 project whose configurations come from a CProject built over the
 * project directory. It replaces an unknown active configuration name and records an import metric
 * with device and language.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using ObvaFen.Services;

using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using ProjectImport.Core.Framework;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class Avr32ManagedBuildProject : AVR32Project
    {
        private readonly CProject cProject;

        public Avr32ManagedBuildProject(EclipseProject project, ConversionSettings conversionSettings) : base(project)
        {
            // Must be set before GetBuildConfiguration runs below, because that call reads the
            // configurations through this field.
            cProject = new CProject(project.ProjectDirectoryInfo.FullName, project, conversionSettings);

            // With no stored name the constructor returns here, so no fallback is chosen and no
            // metric is logged.
            if (ActiveConfigurationName == null)
            {
                return;
            }

            //If the Active Configuration could not be parsed, assign one
            if (GetBuildConfiguration(ActiveConfigurationName) == null)
            {
                // First throws if the CProject yields no configurations.
                ActiveConfigurationName = cProject.GetConfigurations().First().Name;
            }

            Log();
        }

        protected override void Log()
        {
            var service = ATServiceProvider.GetService<SMetricService,IMetricService>();
            // DeviceName and Language resolve the active configuration again, so they reflect the
            // replaced name.
            service?.LogAsync("project-import", new Dictionary<string, string> {
                { "device", DeviceName },
                { "language", Language },
                { "build_type", this.BuildType.ToString() },
                { "type", "avr32project" },
                { "id", MetricHelpers.GetMachineId() }
            });
        }

        public override BuildType BuildType => BuildType.ManagedBuild;

        public override IEnumerable<ManagedBuildConfiguration> GetBuildConfigurations()
        {
            return cProject.GetConfigurations();
        }
    }
}
