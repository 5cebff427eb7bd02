/*
 * Signals that a stop request has finished for the given program and thread. It uses
 * EVENT_ASYNC_STOP, a stopping event that is not synchronous, and adds nothing to DebugEvent.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugStopComplete : DebugEvent, IDebugStopCompleteEvent2
    {
        public DebugStopComplete(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugStopCompleteEvent2),
            enum_EVENTATTRIBUTES.EVENT_ASYNC_STOP)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugStopComplete()");
        }
    }
}
