/*
 * Creates and edits a Visual Studio solution through two handles: the IVsSolution interface for
 * creating, saving and adding project files, and the EnvDTE object model for configurations and
 * build dependencies. Projects are found by walking the DTE solution's projects and reading each
 * one's Object as an AvrProjectNode. A typical flow is Initialize, then SaveProject for each
 * project, then configuration changes. Build dependencies are first queued with
 * PrepareBuildDependency and only applied when Commit runs, since Commit looks projects up in the
 * solution and so needs them already added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class AvrSolution : IAVRSolution
    {
        /// <summary>
        /// Appended to the name in Initialize, so a name of Demo becomes the solution file
        /// Demo.atsln.
        /// </summary>
        public static readonly string SolutionExtension = "atsln";

        public IVsSolution Solution { get; private set; }

        /// <summary>
        /// Queue of (project id, dependency project names) pairs filled by PrepareBuildDependency
        /// and read only by Commit.
        /// </summary>
        private List<Tuple<string, IEnumerable<string>>> dependenciesInfo;
        private readonly DTE dte;

        public AvrSolution(IVsSolution solution, DTE dte)
        {
            Solution = solution;
            this.dte = dte;
            dependenciesInfo = new List<Tuple<string, IEnumerable<string>>>();
        }

        /// <summary>
        /// Try to remove solution configuration. This will fail if it is still in use,
        /// which will happen if multiple configurations exists, but all of them are not supported.
        /// This could be the case if we have configurations for devices without CDC ports.
        /// </summary>
        /// <param name="configName">Configuration to remove.</param>
        private void TryRemoveSolutionConfiguration(string configName)
        {
            // The solution configuration is deleted only when no project still has a configuration
            // with this name; the first project that uses it ends the method without deleting
            // anything.
            foreach (AvrProjectNode projectNode in ((Solution)dte.Solution).Projects.Cast<EnvDTE.Project>().Select(project => (AvrProjectNode)project.Object))
            {
                if (projectNode == null)
                    throw new InvalidCastException("Cannot cast EnvDTE.Project.Object to AvrProjectNode");

                if (this.IsConfigurationUsedInProject(projectNode, configName))
                    return;
            }
            ((Solution) dte.Solution).SolutionBuild.SolutionConfigurations.Item(configName).Delete();
        }

        /// <summary>
        /// Check if a specific solution configuration is used in a project.
        /// </summary>
        /// <param name="projectNode">Project to examine.</param>
        /// <param name="configName">Configuration to check</param>
        /// <returns>True if the configuration is used in the project, otherwise false.</returns>
        private bool IsConfigurationUsedInProject(AvrProjectNode projectNode,
            string configName)
        {
            var projectConfigurationManager = projectNode.ConfigurationManager;

            // A project without a configuration manager counts as not using the name, and names
            // are compared with exact, case-sensitive Equals.
            return projectConfigurationManager != null
                   && projectConfigurationManager.ProjectConfigurations.Any(configuration
                                                                                => configuration.ConfigName.Equals(configName));
        }

        public void RemoveConfiguration(AvrProject avrProject, string configName)
        {
            var project = this.GetProjectByGuid(avrProject.ID);
            // The project row is deleted before the solution-wide check, so this project no longer
            // counts as a user of the name and the solution configuration can go when no other
            // project has it.
            project.ConfigurationManager.DeleteConfigurationRow(configName);
            this.TryRemoveSolutionConfiguration(configName);
        }

        public void Initialize(string directory, string name)
        {
            // The directory is passed separately, so only the file name gets the extension here.
            name = name + "." + SolutionExtension;
            // The silent and overwrite flags create the solution without prompting and replace an
            // existing solution file of the same name.
            Solution.CreateSolution(directory, name, (uint)(__VSCREATESOLUTIONFLAGS.CSF_SILENT | __VSCREATESOLUTIONFLAGS.CSF_OVERWRITE));
        }

        /// <summary>
        /// Add a project configuration to the solution.
        /// </summary>
        public void AddConfiguration(AvrProject avrProject, string configName)
        {
            var project = this.GetProjectByGuid(avrProject.ID);
            // If a solution configuration with this exact name already exists,
            // SetProjectConfiguration rebuilds it before adding the project row. Otherwise the row
            // is added directly, and the true argument propagates it to a matching solution
            // configuration.
            if (((Solution) dte.Solution).SolutionBuild.SolutionConfigurations.Cast<SolutionConfiguration>().Where(
                config => config.Name == configName).Any())
            {
                SetProjectConfiguration(avrProject, configName);
            }
            else
            {
                project.ConfigurationManager.AddConfigurationRow(configName, string.Empty, true);
            }
        }

        public void ActivateConfiguration(string configName)
        {
            ((Solution) dte.Solution).SolutionBuild.SolutionConfigurations.Item(configName).Activate();
        }

        public AvrProjectNode GetProjectNode(AvrProject sourceProject)
        {
            var project = this.GetProjectByGuid(sourceProject.ID);
            return project.Object as AvrProjectNode;
        }

        private EnvDTE.Project GetProjectByGuid(string projectId)
        {
            foreach (EnvDTE.Project project in ((Solution)dte.Solution).Projects)
            {
                // Only a null Object is reported with the explicit InvalidCastException message; a
                // project whose Object is another type fails in the cast itself.
                var avrProject = (AvrProjectNode)project.Object;
                if (avrProject == null)
                {
                    throw new InvalidCastException("Cannot cast EnvDTE.Project.Object to AvrProjectNode");
                }
                // Guid.ToString() gives the hyphenated lowercase form without braces, and the
                // comparison is exact, so the id must be in that same form to match.
                if (avrProject.ProjectIDGuid.ToString() == projectId)
                {
                    return project;
                }
            }
            throw new InvalidOperationException(string.Format("The solution does not contain a project with id {0}", projectId));
        }

        public void SaveIfDirty()
        {
            Solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, null, 0);
        }

        public void SaveProject(AvrProject project, string projectDir, string projectName)
        {
            // The project file must be on disk before CreateProject is asked to add it to the
            // solution.
            string completeProjectPath = SaveAndGetCompleteProjectPath(project, projectDir, projectName);
            SaveProjectInSolution(completeProjectPath);
        }

        private void SetProjectConfiguration(AvrProject avrProject, string configName)
        {
            SolutionConfigurations configs = (dte.Solution as Solution2).SolutionBuild.SolutionConfigurations;
            SolutionConfiguration activeConfig = configs.Item(configName);
            if (activeConfig != null)
            {
                // The existing solution configuration is deleted and re-added under the same name
                // with an empty source and propagation, and then the project gets its own row.
                configs.Item(configName).Delete();
                configs.Add(configName, string.Empty, true);
            }
            var dteproject = this.GetProjectByGuid(avrProject.ID);
            dteproject.ConfigurationManager.AddConfigurationRow(configName, string.Empty, true);
        }

        private string SaveAndGetCompleteProjectPath(AvrProject project, string path, string name)
        {
            // The file name comes from the project's Name and Extension, so for a directory out
            // and a Name of Blink, the file is Blink plus that extension inside out.
            var filename = $"{project.Name}{project.Extension}";
            var completeProjectPath = Path.Combine(path, filename);

            using (StreamWriter streamWriter = new StreamWriter(completeProjectPath))
            {
                project.Save(streamWriter);
            }
            return completeProjectPath;
        }

        private void SaveProjectInSolution(string projectPath)
        {
            Guid projectUi = Guid.Empty;
            IntPtr pHierarchy;
            // ErrorHandler.ThrowOnFailure turns a failing HRESULT from CreateProject into an
            // exception, so the save below runs only after the project was added.
            ErrorHandler.ThrowOnFailure(Solution.CreateProject(ref projectUi, projectPath, null, null, 2, ref projectUi, out pHierarchy));
            Solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, null, 0);
        }

        public void PrepareBuildDependency(string projectId, IEnumerable<string> dependencies)
        {
            dependenciesInfo.Add(new Tuple<string, IEnumerable<string>>(projectId, dependencies));
        }

        public void Commit()
        {
            foreach (var info in dependenciesInfo)
            {
                var projectId = info.Item1;
                IEnumerable<string> dependencies = info.Item2;
                // Entries with no dependencies are skipped without looking up their project.
                if (dependencies.Count() > 0)
                {
                    // The first tuple item is looked up as a project id, so callers of
                    // IAVRSolution.PrepareBuildDependency pass the project GUID string despite the
                    // interface's parameter name avrProjectName.
                    var project = GetProjectByGuid(projectId);
                    var uniqueNameProject = project.UniqueName;
                    var buildDependency = ((Solution) dte.Solution).SolutionBuild.BuildDependencies.Item(uniqueNameProject);
                    foreach (var dependency in dependencies)
                    {
                        // Dependencies are given by project Name, not id; a name with no matching
                        // project yields an empty string and is skipped.
                        var uniqueName = GetUniqueName(dependency);
                        if (!string.IsNullOrEmpty(uniqueName))
                        {
                            buildDependency.AddProject(uniqueName);
                        }
                    }
                }
            }
            // Saves once after all queued dependencies are applied.
            SaveIfDirty();
        }

        private string GetUniqueName(string dependencyName)
        {
            // The first project whose Name matches exactly wins.
            foreach (EnvDTE.Project prj in ((Solution) dte.Solution).Projects)
            {
                if (prj.Name == dependencyName)
                {
                    return prj.UniqueName;
                }
            }
            return string.Empty;
        }
    }
}
