using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Assembler;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using ProjectImporter.Core;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.Frameworks;
using ProjectImporter.Core.Frameworks.CodeVision;
using Microsoft.Build.Evaluation;
using Properties = Teltarex.VsIde.AvrStudio.Project.Properties;
using System.IO;
using Microsoft.Win32;
using ProjectImporter.Core.Frameworks.IAR;
using ProjectImporter.Core.Exceptions;
using ProjectImporter.Core.ProjectConfig;
using ProjectImporter.Core.Logging;
using ProjectImporter.Core.Frameworks.ObvaFen;
using ProjectImporter.Core.Frameworks.ObvaFen42;
using ProjectImporter.Core.PlatformSettings;
using Microsoft.VisualStudio.Project;
using ObvaFen.Services;
using ProjectImporter.Core.Framework;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    /// <summary>
    /// Import target that creates assembler projects from older project files and carries their
    /// entry file into the new project.
    /// </summary>
    public class AVRAssemblerConversionTarget : AVRConversionTarget
    {
        public AVRAssemblerConversionTarget(IAVRSolution solution, ConversionSettings settings, ImportSummaryLogger logger)
            : base(solution, settings, logger) 
        {
        }

        ///<summary>
        ///Create AVR Assembler compliant project.
        ///</summary>
        public override void CreateProject()
        {
            this.Project = AvrProjectFactory.Create("Assembler");
        }


        /// <summary>
        /// Update the solution with information about the project.
        /// Assembler project supports dedicated Entry file property. Hence set the entry 
        /// file while creating the project.
        /// </summary>
        public override void AddProjectToSolution()
        {
            // The entry file can only be set after the base call has registered the project,
            // because the node is looked up from the solution. The cast throws if the node is not
            // an AssemblerNode.
            base.AddProjectToSolution();
            var node = (AssemblerNode)solution.GetProjectNode(this.Project);
            node.SetEntryFile(this.entryFileName);
        }

        /// <summary>
        /// Filled by UpdateFileInformation. It stays null, and SetEntryFile receives null, when
        /// that call does not happen before AddProjectToSolution.
        /// </summary>
        private string entryFileName;
        /// <summary>
        /// Udpates the project settings from the values provided by AVR Studio 5 file. entry file path to project
        /// settings file.
        /// </summary>
        /// <param name="info">IN, the digested AS5 file</param>
        public override void UpdateFileInformation(AVRStudio5FileInformation info)
        {
            base.UpdateFileInformation(info);
            entryFileName = info.EntryFileRelativePath;
        }
    }
     
}
