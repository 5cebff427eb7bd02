/*
 * Resolves a data breakpoint. Once context, location and size all decode, the breakpoint's
 * properties mark it as a data breakpoint watching read and write access, and its resolution
 * carries the request's location member.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DataBreakpointResolver : DebugBreakpointResolver
    {
        public DataBreakpointResolver(IDebugPendingBreakpoint2 pendingBreakpoint, DebugEngine engine,
            DebugTarget target)
            : base(pendingBreakpoint, engine, target)
        {
        }

        protected override void AddLocationProperties(Dictionary<string, object> properties)
        {
            string context;
            string location;
            uint size;
            // Properties are added only when all three union members decode; otherwise the
            // dictionary gets no data breakpoint keys. The context string is read but never
            // stored.
            if (BpRequestInfoDecoder.GetDataBreakpointInfo(BpRequestInfo, out context, out location, out size) ==
                Constants.S_OK)
            {
                properties.Add("Location", location);
                properties.Add("BreakpointType", (int) enum_BP_TYPE_FLAGS.DataBreakpoint);
                properties.Add("Size", size);
                // AccessMode is set through the indexer, so it replaces any earlier value, while
                // the Add calls above throw if their keys already exist.
                properties["AccessMode"] = (int) enum_BP_ACCESS_MODE_FLAGS.DBGRemote_WatchpointAccessReadWrite;
            }
        }

        protected override DebugBreakpointResolution GetBreakpointResolution()
        {
            return BpResolutionHelper.CreateDebugBpResolutionForData(BpRequestInfo);
        }
    }
}
