namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System;
    using System.Collections.Generic;

    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// It is aim to wrap lots of VS Solution handling of Teltarex Studio.
    /// </summary>
    public interface IAVRSolution
    {
        /// <summary>
        /// Access to the actual solution
        /// </summary>
        IVsSolution Solution { get; }

        /// <summary>
        /// Configurations are added and removed per project by name.
        /// </summary>
        void RemoveConfiguration(AvrProject project, string configName);

        void AddConfiguration(AvrProject project, string configName);

        AvrProjectNode GetProjectNode(AvrProject project);

        void ActivateConfiguration(string configName);

        void SaveIfDirty();

        /// <summary>
        /// Writes the project into the given directory under the given name.
        /// </summary>
        void SaveProject(AvrProject project, string projectDir, string projectName);

        /// <summary>
        /// prepare the Avr projects build dependency
        /// </summary>
        /// <param name="avrProjectName"></param>
        /// <param name="projectNames">Array of ProjectNames that are</param>
        void PrepareBuildDependency(string avrProjectName, IEnumerable<string> projectNames);

        /// <summary>
        /// Applies pending solution changes.
        /// </summary>
        void Commit();

        /// <summary>
        /// Initialize the Avr solution before using it
        /// </summary>
        /// <param name="solutionDir">Full path to the directory where the .sln file shall be created</param>
        /// <param name="solutionName"></param>
        void Initialize(string solutionDir, string solutionName);

    }
}
