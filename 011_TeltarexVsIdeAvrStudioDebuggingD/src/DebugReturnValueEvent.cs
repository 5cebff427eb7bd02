/*
 * Carries a function's return value as a property, raised with the EVENT_EXPRESSION_EVALUATION
 * attribute for the given thread.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Windows;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public sealed class DebugReturnValueEvent : DebugEvent, IDebugReturnValueEvent2
    {
        private readonly IDebugProperty2 returnValue;

        public DebugReturnValueEvent(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread, IDebugProperty2 returnValue)
            : base(engine, process, program, thread, new Guid(GuidsList.GuidIDebugReturnValueEvent),
            enum_EVENTATTRIBUTES.EVENT_EXPRESSION_EVALUATION)
        {
            this.returnValue = returnValue;
        }

        /// <summary>
        /// Success depends only on whether a property was supplied. A null value is still written
        /// to the out parameter, but the call then returns E_FAIL instead of S_OK.
        /// </summary>
        public int GetReturnValue(out IDebugProperty2 ppReturnValue)
        {
            ppReturnValue = this.returnValue;
            if (returnValue != null)
            {
                return DebugEngineConstants.S_OK;
            }
            else
            {
                return DebugEngineConstants.E_FAIL;
            }
        }
    }
}
