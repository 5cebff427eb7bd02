// The solution's startup project and what it is set to debug with.
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class ProjectUtils
    {
        private const string SimulatorToolName = "com.teltarex.avrdbg.tool.simulator";

        /// <summary>
        /// The first startup project of the open solution, or null.
        /// </summary>
        public static Project GetStartupProject()
        {
            // Outside the shell there is no DTE, and the result is null.
            var dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte == null || dte.Solution == null || !dte.Solution.IsOpen || dte.Solution.SolutionBuild == null)
            {
                return null;
            }
            // StartupProjects holds unique project names. With several startup projects, only the
            // first is used.
            var startupProjects = dte.Solution.SolutionBuild.StartupProjects as Array;
            if (startupProjects == null || startupProjects.Length == 0)
            {
                return null;
            }
            var uniqueName = startupProjects.GetValue(0) as string;
            // Solution.Projects lists top-level projects only, so a startup project inside a
            // solution folder is not found.
            foreach (Project project in dte.Solution.Projects)
            {
                if (string.Equals(project.UniqueName, uniqueName, StringComparison.OrdinalIgnoreCase))
                {
                    return project;
                }
            }
            return null;
        }

        /// <summary>
        /// The startup project's device, or an empty string.
        /// </summary>
        public static string GetDeviceNameFromStartUpProject()
        {
            var handle = GetStartupProjectHandle();
            return handle == null ? string.Empty : handle.DeviceName ?? string.Empty;
        }

        public static bool IsSimulatorSelectedInStartUpProject()
        {
            var handle = GetStartupProjectHandle();
            // The project's "avrtool" property must name the simulator tool, compared without
            // case.
            return handle != null && string.Equals(handle.GetProperty("avrtool"), SimulatorToolName, StringComparison.OrdinalIgnoreCase);
        }

        private static IProjectHandle GetStartupProjectHandle()
        {
            var project = GetStartupProject();
            // A project whose Object is not an IProjectHandle counts as no project: empty device
            // name, no simulator.
            return project == null ? null : project.Object as IProjectHandle;
        }
    }
}
