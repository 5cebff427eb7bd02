/*
 * Gives callers the loaded projects, which come from the shared SolutionEventsDispatcher instance.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    public class Solution
    {
        public Solution()
        {
            solution = ShellServices.IVsSolution();
        }
        public IEnumerable<Project> GetLoadedProjects()
        {
            // Returns the dispatcher's own list, so it changes as projects open and close.
            return SolutionEventsDispatcher.Instance.GetLoadedProjects();
        }        

        private IVsSolution solution;
    }
}
