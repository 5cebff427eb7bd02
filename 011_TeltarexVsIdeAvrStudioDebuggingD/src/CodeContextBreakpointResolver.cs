/*
 * Resolves a breakpoint requested by code context. The context's absolute address becomes the
 * Location property, and the resolution reuses the request's code context pointer with its own
 * reference.
 */
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Debugger.Interop;
namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class CodeContextBreakpointResolver : DebugBreakpointResolver
    {
        public CodeContextBreakpointResolver(IDebugPendingBreakpoint2 pendingBreakpoint, DebugEngine engine,
            DebugTarget target)
            : base(pendingBreakpoint, engine, target)
        {
        }

        protected override void AddLocationProperties(Dictionary<string, object> properties)
        {
            UInt64 location;
            // The address is stored as a decimal string, for example "418" for 0x1a2; if decoding
            // fails, no Location key is added.
            if (BpRequestInfoDecoder.GetLocationFromCodeContext(BpRequestInfo, out location) == Constants.S_OK)
            {
                properties.Add("Location", location.ToString());
            }
        }

        protected override DebugBreakpointResolution GetBreakpointResolution()
        {
            return BpResolutionHelper.CreateDebugBpResolutionForCodeContext(BpRequestInfo);
        }
    }
}
