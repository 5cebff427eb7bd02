/*
 * Reports a module load or unload as an immediate event with no thread. The constructor captures
 * the module, the message and the loading flag. GetModule copies all three into its output
 * parameters and overwrites whatever the caller passed in the ref arguments. A nonzero loading
 * value means the module is loading, and zero means it is unloading.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventModuleLoad : DebugEvent, IDebugModuleLoadEvent2
    {
        private readonly IDebugModule2 m_module;
        private readonly string m_message;
        private readonly int m_loading;

        public DebugEventModuleLoad(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugModule2 module, string msg, int loading)
            : base(engine, process, program, null, new Guid(GuidsList.GuidIDebugModuleLoadEvent2), enum_EVENTATTRIBUTES.EVENT_IMMEDIATE)
        {
            m_module = module;
            m_message = msg;
            m_loading = loading;
        }

        int IDebugModuleLoadEvent2.GetModule(out IDebugModule2 pModule, ref string pbstrDebugMessage, ref int pbLoad)
        {
            Trace.WriteLine("IDebugEvent2.GetModule()");
            pModule = m_module;
            pbstrDebugMessage = m_message;
            pbLoad = m_loading;
            return DebugEngineConstants.S_OK;
        }
    }
}
