/*
 * Carries the notice that a breakpoint could not be bound, holding the error breakpoint given at
 * construction and handing it back through GetErrorBreakpoint. Like the bound event, it has no
 * thread and zero attributes, which means asynchronous.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugBreakpointErrorEvent : DebugEvent, IDebugBreakpointErrorEvent2
    {
        private readonly IDebugErrorBreakpoint2 m_errorBp;

        public DebugBreakpointErrorEvent(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugErrorBreakpoint2 errorBp)
            : base(engine, process, program, null, new Guid(GuidsList.GuidIDebugBreakpointErrorEvent2), 0)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) + 
                ".DebugBreakpointErrorEvent()");
            
            m_errorBp = errorBp;
        }

        /// <summary>
        /// Returns the stored instance with S_OK, even when it is null.
        /// </summary>
        public int GetErrorBreakpoint(out IDebugErrorBreakpoint2 ppErrorBp)
        {
            ppErrorBp = m_errorBp;
            return DebugEngineConstants.S_OK;           
        }
    }
}
