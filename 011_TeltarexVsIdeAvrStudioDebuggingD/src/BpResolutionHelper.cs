/*
 * Builds the DebugBreakpointResolution returned for a bound breakpoint, with one method per
 * request kind. A code context request reuses the request's context pointer, and a source line
 * gets a fresh DebugCodeContext built from the target's breakpoint properties. A data breakpoint
 * carries the request's location member. The code and line resolutions hold a COM pointer in
 * unionmember1 that DebugBoundBreakpoint.Delete releases, so both of those methods take their own
 * reference to it.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public static class BpResolutionHelper
    {
        public static DebugBreakpointResolution CreateDebugBpResolutionForCodeContext(BP_REQUEST_INFO requestInfo)
        {
            var type = enum_BP_TYPE.BPT_CODE;
            // Reuses the request's code-context pointer with an own reference; DebugBoundBreakpoint.Delete later
            // releases whatever pointer sits here.
            var codeContextPtr = requestInfo.bpLocation.unionmember1;
            if (codeContextPtr != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.AddRef(codeContextPtr);
            }
            var location = new BP_RESOLUTION_LOCATION {unionmember1 = codeContextPtr, bpType = (uint)type};
            return new DebugBreakpointResolution(type, location, null, null);
        }

        /// <summary>
        /// Looks up the target's properties for breakpoint id. If none are found, the resolution's
        /// location carries no code context pointer, and Delete then skips releasing it.
        /// </summary>
        public static DebugBreakpointResolution CreateDebugBpResolutionForLine(DebugTarget target, BP_REQUEST_INFO requestInfo, string id)
        {
            var type = enum_BP_TYPE.BPT_CODE;
            var location = new BP_RESOLUTION_LOCATION();
            var proxy = target.BreakpointsProxy.GetProperties(id);
            if (proxy != null)
            {
                var documentPosition = new TEXT_POSITION();
                var documentEndPosition = new TEXT_POSITION();
                if (proxy.GetLine() >= 0)
                {
                    var zerobase = (uint)(proxy.GetLine() - 1);
                    documentEndPosition.dwLine = zerobase;
                    documentPosition.dwLine = zerobase;
                }
                // Columns are set to 0 whatever the target reports.
                documentEndPosition.dwColumn = 0;
                documentPosition.dwColumn = 0;

                var documentContext = new DebugDocumentContext(
                    proxy.GetAddress(),
                    proxy.GetFile(),
                    documentPosition,
                    documentEndPosition,
                    proxy.GetFunction()
                    );

                var addr = proxy.GetAddress();
                // Builds the code context from the target address, which is passed in all three
                // address positions along with "prog", and then attaches the document context to
                // it.
                var codeContext = new DebugCodeContext(target, addr, "prog", addr, addr);
                codeContext.SetDocumentContext(documentContext);
                try
                {
                    // GetComInterfaceForObject returns a pointer carrying a reference that belongs
                    // to the resolution and that Delete releases; if the call throws, unionmember1
                    // stays zero.
                    var codeContextPtr = System.Runtime.InteropServices.Marshal.GetComInterfaceForObject(codeContext, typeof(IDebugCodeContext2));
                    location.unionmember1 = codeContextPtr;
                }
                catch (System.ArgumentException)
                {
                }
                catch (System.InvalidCastException)
                {
                }
            }
            location.bpType = (uint)type;
            var resolution = new DebugBreakpointResolution(type, location, null, null);
            return resolution;
        }
         
        /// <summary>
        /// Copies the request's unionmember3, which GetDataBreakpointInfo reads as the location
        /// string, into unionmember1 without taking a reference, and attaches no program or thread.
        /// </summary>
        public static DebugBreakpointResolution CreateDebugBpResolutionForData(BP_REQUEST_INFO requestInfo)
        {
            enum_BP_TYPE type = enum_BP_TYPE.BPT_DATA;
            var location = new BP_RESOLUTION_LOCATION { unionmember1 = requestInfo.bpLocation.unionmember3, bpType = (uint)type};
            var resolution = new DebugBreakpointResolution(type, location, null, null);
            return resolution; 
        }
    }
}
