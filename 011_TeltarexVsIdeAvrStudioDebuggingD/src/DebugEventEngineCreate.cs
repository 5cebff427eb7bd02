/*
 * Announces the engine's creation with no process, program or thread and with zero attributes.
 * GetEngine is implemented explicitly, so it is reachable only through the interface, and it
 * forwards the base class's engine.
 */
using System;

using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugEventEngineCreate : DebugEvent, IDebugEngineCreateEvent2
    {
        public DebugEventEngineCreate(IDebugEngine2 engine)
            : base(engine, null, null, null, new Guid(GuidsList.GuidIDebugEngineCreateEvent2), 0)
        {
        }

        int Microsoft.VisualStudio.Debugger.Interop.IDebugEngineCreateEvent2.GetEngine(out IDebugEngine2 pEngine)
        {
            pEngine = GetEngine();
            return DebugEngineConstants.S_OK;
        }
    }
}
