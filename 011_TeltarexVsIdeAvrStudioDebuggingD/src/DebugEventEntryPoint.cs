/*
 * Signals that the program has reached its entry point on the given thread. The event carries no
 * data of its own and is raised as a synchronous stop, EVENT_ASYNCHRONOUS being zero.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventEntryPoint : DebugEvent, IDebugEntryPointEvent2
    {
        public DebugEventEntryPoint(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugEntryPointEvent2),
            enum_EVENTATTRIBUTES.EVENT_SYNC_STOP | enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugEventEntryPoint()");
        }
    }
}
