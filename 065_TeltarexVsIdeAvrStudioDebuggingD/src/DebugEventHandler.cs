/*
 * Connects debugger and solution events to the data breakpoint service, fetched from
 * ATServiceProvider on each access. Stopping debugging unbinds every breakpoint, entering break
 * mode refreshes them, and closing the solution removes them all.
 */
using ObvaFen.Services;
using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	internal partial class DebugEventHandler
	{
		private DebuggerEvents _debuggerEvents;
		private SolutionEvents _solutionEvents;
		private IStudioEventsService _eventsService;

		#region DebuggerEvents

		private void DebuggerEventActions(object sender, DebugEventArgs e)
		{
			if (e.DebugAction == DebugAction.Stop)
			{
				DataBreakpointService.UnbindAll();
			}
		}

		private void DebuggerEventsOnEnterBreakMode(dbgEventReason reason, ref dbgExecutionAction executionaction)
		{
			DataBreakpointService.RefreshDataBreakpoints();
		}

		private IDataBreakpointService DataBreakpointService
		{
			get { return ATServiceProvider.DataBreakpointService; }
		}

		#endregion

		#region SolutionEvents

		private void SolutionEventsOnAfterClosing()
		{
			DataBreakpointService.RemoveAll();
		}

		#endregion
	}
}
