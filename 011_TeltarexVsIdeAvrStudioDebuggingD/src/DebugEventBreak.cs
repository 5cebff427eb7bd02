/*
 * Announces a stop after a break request on the given thread. It adds no members to DebugEvent and
 * is raised as a synchronous stopping event, since EVENT_ASYNCHRONOUS contributes no bits.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventBreak : DebugEvent, IDebugBreakEvent2
    {
        public DebugEventBreak(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugBreakEvent2),
            enum_EVENTATTRIBUTES.EVENT_SYNC_STOP | enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugEventBreak()");
        }
    }
}
