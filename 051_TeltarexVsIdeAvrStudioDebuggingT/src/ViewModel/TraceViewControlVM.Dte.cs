using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel
{
    /// <summary>
    /// Where to look for the next exception packet from the selected one.
    /// </summary>
    enum Navigate { BeforeCurrent, AfterCurrent };

    internal partial class TraceViewControlVM
    {
        /// <summary>
        /// Follows the debugger's break, run and design modes and the builds.
        /// </summary>
        private void InitializeDTEComponents(DTE dte)
        {
            _dte = dte;
            if (_dte == null)
                return;
            _events = _dte.Events;
            _debuggerEvents = _events.DebuggerEvents;
            _debuggerEvents.OnEnterBreakMode += debuggerEvents_OnEnterBreakMode;
            _debuggerEvents.OnEnterRunMode += debuggerEvents_OnEnterDesignMode;
            _debuggerEvents.OnEnterDesignMode += _debuggerEvents_OnEnterDesignMode;
            _buildEvents = _events.BuildEvents;
            _buildEvents.OnBuildDone += _buildEvents_OnBuildDone;
            IsDebuggerInBreakMode = _dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode;
        }
    }
}
