/*
 * Declares the coverage service contract: starting and stopping tracing with session properties,
 * reading PC-change entries from an index, clearing them, reaching the tracker, and new-entry
 * notification.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    using System;
    using System.Collections.Generic;

    public interface ICoverageService
    {
        bool StartCoverage(Dictionary<string, object> properties);
        bool StopCoverage();
        IEnumerable<PCChangeInfo> GetPCTrace();
        IEnumerable<PCChangeInfo> GetPCTrace(ulong startIdx);
        ICoverageTracker GetCoverageTracker();

        void ClearTrace();

        event EventHandler<PCTraceDataEventArgs> PCTraceDataAvailableEvent;
    }
}
