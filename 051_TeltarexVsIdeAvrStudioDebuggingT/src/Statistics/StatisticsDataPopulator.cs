/*
 * Builds a two-level statistics tree from coverage data, with one file node per source file and
 * one child node per function in that file. The constructor reads the startup project's folder
 * once and stores it with forward slashes and a trailing slash. Each file path is then shown
 * relative to the project by stripping that folder text from the normalized full path.
 * OnProjectChanged rereads the folder.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics;
using EnvDTE;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics
{
    /// <summary>
    ///     StatisticsDataPopulator class, implements IStatisticsDataPopulator.
    /// </summary>
    public class StatisticsDataPopulator : IStatisticsDataPopulator
    {
        /// <summary>
        ///     Reference to interface providing EnvDTE application object.
        /// </summary>
        private readonly DTE _dte;

        /// <summary>
        ///     Takes the base folder of the current startup project.
        /// </summary>
        public StatisticsDataPopulator()
        {
            this.UpdateProjectBaseFolder();
        }

        /// <summary>
        ///     Gets the project base folder.
        /// </summary>
        public string ProjectBaseFolder
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets The StatisticsData List.
        /// </summary>
        /// <param name="coverageTracker">
        ///     A coverage tracker.
        /// </param>
        /// <returns>
        ///     StatisticsData List.
        /// </returns>
        public List<StatisticsData> GetStatisticsDataList(ICoverageTracker coverageTracker)
        {
            List<StatisticsData> treeItemList = new List<StatisticsData>();

            foreach (IFileCoverage fileCoverage in coverageTracker.GetAllFileCoverage())
            {
                // Files whose name starts with "/home" get no node.
                if (fileCoverage.FileName.StartsWith("/home")) continue;

                var functionCoverages = fileCoverage.GetAllFunctionCoverage();
                if (functionCoverages == null) continue;
                // Files with no functions are skipped, so every file node has at least one child.
                // The first function's code location also serves as the file node's location.
                var funcCoverage = functionCoverages.FirstOrDefault(); if (funcCoverage == null) continue;

                // Example: folder "C:\proj" is stored as "C:/proj/", so "C:\proj\src\main.c"
                // becomes "src/main.c". File nodes get 0.0 for both counts.
                var currentItem = new StatisticsData(Path.GetFullPath(fileCoverage.FileName).Replace("\\", "/").Replace(ProjectBaseFolder, string.Empty), funcCoverage.CodeLoc, StatisticsType.File, 0.0, 0.0);
                currentItem.Items = new System.Collections.ObjectModel.ObservableCollection<StatisticsData>();
                foreach (var func in functionCoverages)
                {
                    // The fourth argument is uncovered lines: 20 compiled and 15 covered gives 5.
                    currentItem.Items.Add(new StatisticsData(func.CodeLoc.Function, func.CodeLoc, StatisticsType.Function, func.CompiledLines - func.CoveredLines, func.CompiledLines));
                }

                treeItemList.Add(currentItem);
            }
            return treeItemList;
        }

        private void UpdateProjectBaseFolder()
        {
            var startupProject = ProjectUtils.GetStartupProject();
            if (startupProject == null)
            {
                return;
            }
            // If the project object is not an IProjectHandle, ProjectBaseFolder keeps its previous
            // value.
            var projectHandle = startupProject.Object as IProjectHandle;
            if (projectHandle != null)
            {
                this.ProjectBaseFolder = projectHandle.ProjectFolder;
                this.ProjectBaseFolder = this.ProjectBaseFolder.Replace("\\", "/");
                // The trailing slash keeps relative paths from starting with "/".
                if (!this.ProjectBaseFolder.EndsWith("/"))
                {
                    this.ProjectBaseFolder = this.ProjectBaseFolder + "/";
                }
            }
        }

        /// <summary>
        ///     Event delegate for solution / project changes.
        /// </summary>
        /// <param name="project">
        ///     The project.
        /// </param>
        private void OnProjectChanged(Project project)
        {
            this.UpdateProjectBaseFolder();
        }
    }
}
