namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public sealed partial class ProcessorViewModel
    {
        /// <summary>
        /// Follows the debugger: updates on a context change (a stop), none while running or after the session.
        /// </summary>
        private void SetupEvents()
        {
            if (null == m_automationObject)
                return;
            m_debuggerEvents = m_automationObject.Events.DebuggerEvents;
            m_debuggerEvents.OnContextChanged += OnDebugContextChanged;
            m_debuggerEvents.OnEnterRunMode += OnDebugModeStop;
            m_debuggerEvents.OnEnterDesignMode += OnDebugModeExit;
            if (m_automationObject.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgBreakMode)
                HookUpdates();
        }
    }
}
