/*
 * Announces creation of a program without process or thread. Its only attribute is
 * EVENT_ASYNCHRONOUS, whose value is zero, so the event is neither synchronous nor stopping.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    using System;
    using System.Diagnostics;
    using Microsoft.VisualStudio.Debugger.Interop;

    public sealed class DebugEventProgramCreate : DebugEvent, IDebugProgramCreateEvent2
    {
        public DebugEventProgramCreate(IDebugEngine2 engine, IDebugProgram2 program)
            : base(engine, null, program, null, new Guid(GuidsList.GuidIDebugProgramCreateEvent2), enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugEventProgramCreate()");
        }
    }
}
