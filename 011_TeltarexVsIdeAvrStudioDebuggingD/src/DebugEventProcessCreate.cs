/*
 * Announces creation of a debugged process with no program or thread and zero attributes. The
 * trace line casts the process argument to DebugProgram to read instanceNo, or logs -1 when the
 * argument is null.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    using System;
    using System.Diagnostics;
    using Microsoft.VisualStudio.Debugger.Interop;

    public sealed class DebugEventProcessCreate : DebugEvent, IDebugProcessCreateEvent2
    {
        public DebugEventProcessCreate(IDebugEngine2 engine, IDebugProcess2 process)
            : base(engine, process, null, null, new Guid(GuidsList.GuidIDebugProcessCreateEvent2), 0)
        {
            Trace.WriteLine("**>DebugProgram" + (process != null ? (process as DebugProgram).instanceNo : -1) +
                ".DebugEventProcessCreate()");
        }
    }
}
