// Trace contracts of the back end: its trace sessions, and the event kinds that trace and data breakpoints use.
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services
{
    public enum DataAccessType
    {
        Any,
        Read,
        Write
    }

    public enum BreakpointEventType
    {
        EventOnAddress,
        EventOnAddressRange
    }

    public enum StatisticsType
    {
        File,
        Function
    }

    /// <summary>
    /// A trace session as the back end holds it.
    /// </summary>
    public interface ITcfTraceSession
    {
        string GetId();
        Dictionary<string, object> GetProperties();
        void SetProperties(Dictionary<string, object> properties);
        ICollection<int> GetSupportedTraceSourceTypes();
        string Activate(TraceSourceType type, Dictionary<string, object> properties, out IStatus status);
        bool Deactivate(string sourceId, out IStatus status);
        object GetTraceData(Dictionary<string, object> filter, long start, ulong size);
    }

    public interface ITraceProxy
    {
        ITcfTraceSession CreateSession(string contextId);
        void DestroySession(ITcfTraceSession session);
    }
}
