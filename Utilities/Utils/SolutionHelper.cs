// Whether there is a solution to work on.
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class SolutionHelper
    {
        /// <summary>
        /// True when a solution is open and at least one of its projects is loaded (not an unloaded
        /// project, a solution folder or the miscellaneous files).
        /// </summary>
        public static bool IsSolutionLoadedAndContainsLoadedProject()
        {
            var dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte == null || dte.Solution == null || !dte.Solution.IsOpen)
            {
                return false;
            }
            foreach (Project project in dte.Solution.Projects)
            {
                var kind = project.Kind;
                if (!string.Equals(kind, Constants.vsProjectKindUnmodeled, System.StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(kind, Constants.vsProjectKindSolutionItems, System.StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(kind, Constants.vsProjectKindMisc, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
