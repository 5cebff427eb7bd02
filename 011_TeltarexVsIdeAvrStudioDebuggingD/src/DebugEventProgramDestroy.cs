/*
 * Announces that a program has ended, raised asynchronously with no process or thread.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    using System;
    using System.Diagnostics;
    using Microsoft.VisualStudio.Debugger.Interop;

    public sealed class DebugEventProgramDestroy :  DebugEvent, IDebugProgramDestroyEvent2
    {
        public DebugEventProgramDestroy(IDebugEngine2 engine, IDebugProgram2 program)
            : base(engine, null, program, null, new Guid(GuidsList.GuidIDebugProgramDestroyEvent2), enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) + 
                ".DebugEventProgramDestroy()");
        }

        /// <summary>
        /// Reports 0 as the exit code with S_OK on every call, because the constructor receives no
        /// exit status to store.
        /// </summary>
        public int GetExitCode(out uint pdwExit)
        {
            pdwExit = 0;
            return DebugEngineConstants.S_OK;
        }
    }
}
