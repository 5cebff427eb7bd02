/*
 * Announces that a thread has ended, using zero (asynchronous) attributes instead of the stop
 * flags its create counterpart uses.
 */
using System;
using System.Diagnostics;

using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{

    public sealed class DebugEventThreadDestroy : DebugEvent, IDebugThreadDestroyEvent2
    {
        public DebugEventThreadDestroy(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugThreadDestroyEvent2), 0)
        {
            Trace.WriteLine("**>DebugProgram" + (program != null ? (program as DebugProgram).instanceNo : -1) +
                ".DebugEventThreadDestroy()");
        }

        /// <summary>
        /// Reports 0 as the thread's exit code on every call, because no exit status is passed to
        /// the constructor.
        /// </summary>
        public int GetExitCode(out uint pdwExit)
        {
            pdwExit = 0;
            return DebugEngineConstants.S_OK;
        }
    }
}
