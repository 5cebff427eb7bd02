using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal partial class PackService
    {
        /// <summary>
        /// A removed project's component manager leaves the cache; outside the studio there is no DTE.
        /// </summary>
        private void SubscribeToDTEEvents()
        {
            _dte = ShellServices.DTE();
            if (_dte == null)
            {
                return;
            }
            _events = _dte.Events;
            _solutionEvents = _events.SolutionEvents;
            _solutionEvents.ProjectRemoved += _solutionEvents_ProjectRemoved;
        }
    }
}
