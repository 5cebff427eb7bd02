// The data breakpoint service hears from the debug engine when one of its breakpoints stops the target.
using Microsoft.VisualStudio.Debugger.Interop;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Utils.Internal
{
    public interface IDataBreakPointEventsTrigger
    {
        /// <summary>
        /// The breakpoint's trigger fired on the thread; its action runs before the break is reported.
        /// </summary>
        void OnEnterDataBreakpointTrigger(IDataBreakpoint breakpoint, IDebugThread2 thread);

        /// <summary>
        /// The target stays stopped at the breakpoint.
        /// </summary>
        void OnEnterDataBreakpointBreakMode(IDataBreakpoint breakpoint);
    }
}
