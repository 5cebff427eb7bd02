/*
 * Signals that loading has completed on the given thread, raised as a synchronous stopping event.
 * The constructor accepts a process argument but forwards null in its place, so the base receives
 * only engine, program and thread.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventLoadComplete : DebugEvent, IDebugLoadCompleteEvent2
    {
        public DebugEventLoadComplete(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread)
            : base(engine, null, program, thread, new Guid(GuidsList.GuidIDebugLoadCompleteEvent2),
            enum_EVENTATTRIBUTES.EVENT_SYNC_STOP | enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugEventLoadComplete()");
        }
    }
}
