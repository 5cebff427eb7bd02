using System;
using EnvDTE;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal partial class IoController
    {
        /// <summary>
        /// Follows the debugger's break, run and design modes; starts in break mode if the debugger is there.
        /// </summary>
        internal IoController(IServiceProvider sp)
        {
            m_serviceProvider = sp;
            DTE dte = ShellServices.DTE();
            if (dte == null)
            {
                return;
            }
            m_debuggerEvents = dte.Events.DebuggerEvents;
            m_debuggerEvents.OnEnterBreakMode += m_debuggerEvents_OnEnterBreakMode;
            m_debuggerEvents.OnEnterRunMode += m_debuggerEvents_OnEnterRunMode;
            m_debuggerEvents.OnEnterDesignMode += m_debuggerEvents_OnEnterDesignMode;
            m_isDebugBreak = dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode;
        }
    }
}
