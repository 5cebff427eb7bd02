using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ProjectImport.Core.Framework;
using ProjectImporter.Core;
using ProjectImporter.Core.Framework;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    /// <summary>
    /// Imports the projects chosen from a 32-bit Eclipse workspace into one new solution: each
    /// project is read again from the workspace with its conversion settings and becomes a 32-bit
    /// GCC project.
    /// </summary>
    public class AVR32ConversionEngine : AVRConversionEngine
    {
        private string workspaceLocation;
        private IList<string> projectNames = new List<string>();
        private string solutionLocation;
        private string solutionName;

        /// <summary>
        /// Takes the workspace, the projects chosen in it, and the folder and name of the new
        /// solution. Each project goes to a folder of its own name under the solution folder.
        /// </summary>
        public void Initialize(string workspaceLocation, IEnumerable<AVR32Project> projects, string solutionLocation, string solutionName)
        {
            this.workspaceLocation = workspaceLocation;
            this.projectNames = projects.Select(project => project.Name).ToList();
            this.solutionLocation = solutionLocation;
            this.solutionName = solutionName;
        }

        protected override IEnumerable<Tuple<IAsSourceProjectInfoProvider, IAsProjectConversionTarget>> GetSourceProjectsAndTargets(IAVRSolution solution)
        {
            var finder = new Avr32ProjectFinder(new EclipseWorkspace(new DirectoryInfo(workspaceLocation)));

            foreach (var projectName in projectNames)
            {
                // The source project path is the project's .project file, so its folder is the
                // root from which the files are copied.
                var settings = new ConversionSettings
                {
                    SourceProjectPath = Path.Combine(Path.Combine(workspaceLocation, projectName), ".project"),
                    AvrStudioSolutionPath = solutionLocation,
                    SolutionName = solutionName,
                    ProjectPath = Path.Combine(solutionLocation, projectName),
                    ProjectName = projectName
                };

                // Read again with the settings, so output folders resolve against the new project.
                AVR32Project project = finder.GetAvr32Project(projectName, settings);

                yield return Tuple.Create<IAsSourceProjectInfoProvider, IAsProjectConversionTarget>(
                    new AVR32ProjectInfoProvider(settings, project),
                    new AVRGcc32ConversionTarget(solution, settings, EventSource));
            }
        }

        protected override int GetProjectCount()
        {
            return projectNames.Count;
        }

        protected override string SolutionLocation
        {
            get { return solutionLocation; }
        }

        protected override string SolutionName
        {
            get { return solutionName; }
        }
    }
}
