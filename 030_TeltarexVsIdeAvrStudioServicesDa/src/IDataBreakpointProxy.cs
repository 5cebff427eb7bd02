/*
 * Declares the operations that the data breakpoint service forwards to the debug target, keyed
 * either by breakpoint object or by id.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    /// <summary>
    /// Sends data breakpoint operations to the debug target.
    /// </summary>
    public interface IDataBreakpointProxy
    {
        void Add(DataBreakpointInfo dbp);
        void Remove(DataBreakpointInfo dbp);
        void Enable(DataBreakpointInfo dbp);
        void Disable(DataBreakpointInfo dbp);
        uint GetHitCount(string id);
        void ChangeHitCount(string id, DataBreakpointHitCountInfo hitCountInfo, uint currentHitCount);
        /// <summary>
        /// The service calls this before binding all breakpoints on a launch and when it unbinds
        /// them all.
        /// </summary>
        void ClearCachedProxy();
    }
}
