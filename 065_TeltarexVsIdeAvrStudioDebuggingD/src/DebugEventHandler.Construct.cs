using ObvaFen.Services;
using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	internal partial class DebugEventHandler
	{
		/// <summary>
		/// Follows the studio's debug actions, the debugger's break mode and the solution's closing.
		/// </summary>
		public DebugEventHandler(DTE dte, IStudioEventsService eventsService)
		{
			_eventsService = eventsService;
			if (_eventsService != null)
			{
				_eventsService.DebugActionChanged += DebuggerEventActions;
			}
			if (dte != null)
			{
				_debuggerEvents = dte.Events.DebuggerEvents;
				_debuggerEvents.OnEnterBreakMode += DebuggerEventsOnEnterBreakMode;
				_solutionEvents = dte.Events.SolutionEvents;
				_solutionEvents.AfterClosing += SolutionEventsOnAfterClosing;
			}
		}
	}
}
