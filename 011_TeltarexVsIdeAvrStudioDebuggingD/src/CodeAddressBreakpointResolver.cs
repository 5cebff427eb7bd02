/*
 * Resolves a breakpoint requested at a raw code address. The address decoded from the request is
 * added as the Location property, and the resolution is built from the target's breakpoint
 * properties in the same way as for a source line. BpRequestInfo, Target and BreakpointID come
 * from the base class DebugBreakpointResolver.
 */
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Debugging.DebugEngine;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class CodeAddressBreakpointResolver : DebugBreakpointResolver
    {
        public CodeAddressBreakpointResolver(IDebugPendingBreakpoint2 pendingBreakpoint, DebugEngine engine,
            DebugTarget target)
            : base(pendingBreakpoint, engine, target)
        {
        }

        protected override void AddLocationProperties(Dictionary<string, object> properties)
        {
            UInt64 location;
            // The address is stored as a decimal string, so address 0x100 becomes "256"; an
            // undecodable address adds no Location key.
            if (BpRequestInfoDecoder.GetLocationFromCodeAddress(BpRequestInfo, out location) == Constants.S_OK)
            {
                properties.Add("Location", location.ToString());
            }
        }

        protected override DebugBreakpointResolution GetBreakpointResolution()
        {
            return BpResolutionHelper.CreateDebugBpResolutionForLine(Target, BpRequestInfo, BreakpointID);
        }
    }
}
