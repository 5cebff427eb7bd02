/*
 * Reports that execution stopped at bound breakpoints on the given thread. The constructor keeps
 * the enumerator of hit breakpoints, and EnumBreakpoints hands out that same instance.
 * EVENT_SYNC_STOP is OR-ed with EVENT_ASYNCHRONOUS, whose value is zero, so the result is a plain
 * synchronous stopping event.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugBreakpointEvent : DebugEvent, IDebugBreakpointEvent2
    {
        private readonly IEnumDebugBoundBreakpoints2 m_enumBp;

        public DebugBreakpointEvent(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread, IEnumDebugBoundBreakpoints2 enumBp)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugBreakpointEvent2), enum_EVENTATTRIBUTES.EVENT_SYNC_STOP | enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program!=null ? (program as DebugProgram).instanceNo : -1) + 
                ".DebugBreakpointEvent()");
            
            m_enumBp = enumBp;
        }

        public int EnumBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            ppEnum = m_enumBp;
            return DebugEngineConstants.S_OK;
        }

        private void IncrementBreakpointHitCount()
        {
            IDebugBoundBreakpoint2[] boundBp = new IDebugBoundBreakpoint2[1];
            uint uFetched = 0;
            if (m_enumBp != null)
            {
                // Asks for at most one entry. The hit count is read only when Next returned 0
                // (S_OK), fetched at least one entry, and the slot is non-null.
                int hr = m_enumBp.Next(1, boundBp, ref uFetched);
                // Rewinds at once because EnumBreakpoints hands out this same enumerator. Without
                // the rewind, a later consumer would start past the first breakpoint.
                m_enumBp.Reset();

                if ((hr == 0) && uFetched >= 1 && boundBp[0] != null)
                {
                    uint hitCount;
                    boundBp[0].GetHitCount(out hitCount);
                }
            }
        }
    }
}
