/*
 * Carries the notice that a pending breakpoint has been bound. The constructor stores the
 * bound-breakpoint enumerator and the pending breakpoint, and the two getters hand back those same
 * instances with S_OK, even when they are null. The event has no thread and zero attributes, which
 * equals EVENT_ASYNCHRONOUS because that flag's value is zero.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugBreakpointBoundEvent : DebugEvent, IDebugBreakpointBoundEvent2
    {
        private readonly IEnumDebugBoundBreakpoints2 m_enumBp;
        private readonly IDebugPendingBreakpoint2 m_pendingBp;

        public DebugBreakpointBoundEvent(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IEnumDebugBoundBreakpoints2 enumBp, IDebugPendingBreakpoint2 pendingBp)
            : base(engine, process, program, null, new Guid(GuidsList.GuidIDebugBreakpointBoundEvent2), 0)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) + 
                ".DebugBreakpointBoundEvent()");

            m_enumBp = enumBp;
            m_pendingBp = pendingBp;
        }

        /// <summary>
        /// Hands out the stored enumerator itself, so its read position is shared by every caller.
        /// </summary>
        public int EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            ppEnum = m_enumBp;
            return DebugEngineConstants.S_OK;
        }

        public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBp)
        {
            ppPendingBp = m_pendingBp;
            return DebugEngineConstants.S_OK;
        }
    }
}
