/*
 * Announces a new thread as a synchronous stopping event. OR-ing EVENT_SYNC_STOP with
 * EVENT_ASYNCHRONOUS, which is zero, leaves the sync-stop value unchanged.
 */
using System;
using System.Diagnostics;

using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventThreadCreate : DebugEvent, IDebugThreadCreateEvent2
    {
        public DebugEventThreadCreate(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugThreadCreateEvent2),
            enum_EVENTATTRIBUTES.EVENT_SYNC_STOP | enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugEventThreadCreate()");
        }
    }
}
