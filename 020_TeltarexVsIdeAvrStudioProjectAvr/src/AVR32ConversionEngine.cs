using System;
using System.Collections.Generic;
using ProjectImporter.Core;
using ProjectImporter.Core.Framework;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    /// <summary>
    /// Import run for the projects chosen in a 32-bit Eclipse workspace.
    /// </summary>
    public class AVR32ConversionEngine : AVRConversionEngine
    {
        private string workspaceLocation;
        private AVR32Project[] projects = new AVR32Project[0];
        private string solutionLocation;
        private string solutionName;

        public void Initialize(string workspaceLocation, AVR32Project[] projects, string solutionLocation, string solutionName)
        {
            this.workspaceLocation = workspaceLocation;
            this.projects = projects;
            this.solutionLocation = solutionLocation;
            this.solutionName = solutionName;
        }

        protected override IEnumerable<Tuple<IAsSourceProjectInfoProvider, IAsProjectConversionTarget>> GetSourceProjectsAndTargets(IAVRSolution solution)
        {
            // No source project info provider reads AVR32 projects yet; the base logs this as a failure.
            throw new NotSupportedException("No source project info provider for AVR32 projects.");
        }

        protected override int GetProjectCount()
        {
            return projects.Length;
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
