/*
 * Stores the breakpoint and dialog services and the dispatcher. When a DTE is given, it follows
 * the debugger's design, run and break modes. It loads the breakpoint list once at construction.
 */
using EnvDTE;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	internal partial class DataBreakpointControlViewModel
	{
		/// <summary>
		/// Held in a field so the debugger events object stays referenced while the handlers are
		/// attached.
		/// </summary>
		private DebuggerEvents _debuggerEvents;

		/// <summary>
		/// Shows the service's breakpoints and follows the debugger's modes.
		/// </summary>
		public DataBreakpointControlViewModel(IDataBreakpointService dataBreakpointService, IDataBreakpointDialogService dataBreakpointDialogService, IDispatcher dispatcher, DTE dte)
		{
			_dataBreakpointService = dataBreakpointService;
			_dataBreakpointDialogService = dataBreakpointDialogService;
			_dispatcher = dispatcher;
			Dte = dte;
			if (Dte != null)
			{
				_debuggerEvents = Dte.Events.DebuggerEvents;
				_debuggerEvents.OnEnterDesignMode += OnDebuggerEventsOnEnterDesignMode;
				_debuggerEvents.OnEnterRunMode += OnDebuggerEventsOnEnterRunMode;
				_debuggerEvents.OnEnterBreakMode += OnDebuggerEventsOnEnterBreakMode;
			}
			// Runs even without a DTE, so the list is filled although no mode changes will be
			// followed.
			UpdateBreakpoints();
		}
	}
}
