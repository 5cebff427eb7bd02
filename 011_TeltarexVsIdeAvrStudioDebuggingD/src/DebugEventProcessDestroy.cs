/*
 * Announces that the debugged process has ended, with no program or thread and zero attributes.
 * Like the create event, it casts the process to DebugProgram for its trace tag.
 */
using System;
using System.Diagnostics;

using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventProcessDestroy : DebugEvent, IDebugProcessDestroyEvent2
    {
        public DebugEventProcessDestroy(IDebugEngine2 engine, IDebugProcess2 process)
            : base(engine, process, null, null, new Guid(GuidsList.GuidIDebugProcessDestroyEvent2), 0)
        {
            Trace.WriteLine("**>DebugProgram" + (process != null ? (process as DebugProgram).instanceNo : -1) + 
                ".DebugEventProcessDestroy()");
        }
    }
}
