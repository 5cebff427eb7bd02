// Trace contracts: the trace service, its sessions and sources on a target, the records they collect, and the
// back end's trace sessions.
using System.Collections.Generic;
using ObvaFen.Services;

namespace ObvaFen.Services
{
    /// <summary>
    /// A target on which a trace session can be created.
    /// </summary>
    public interface ITarget2
    {
    }

    /// <summary>
    /// Sessions are created per target and handed back for destruction. Target implements ITarget2,
    /// so any Target can be passed in.
    /// </summary>
    public interface ITraceService
    {
        ITraceSession CreateSession(ITarget2 traceTarget);
        void DestroySession(ITraceSession traceSession);
        ICollection<ITraceSession> Sessions { get; }
    }

    /// <summary>
    /// GetTraceData reads a window of size records starting at start, and GetLatestTraceData reads
    /// the most recent size records. Both apply the filter dictionary. Each Activate and Deactivate
    /// has an overload that reports a status.
    /// </summary>
    public interface ITraceSession
    {
        void SetProperties(Dictionary<string, object> sessionProperties);
        Dictionary<string, object> GetProperties();
        ICollection<IEventRecord> GetTraceData(Dictionary<string, object> filter, ulong start, ulong size);
        ICollection<IEventRecord> GetLatestTraceData(Dictionary<string, object> filter, ulong size);
        ITraceSource Activate(TraceSourceType type, Dictionary<string, object> properties);
        ITraceSource Activate(TraceSourceType type, Dictionary<string, object> properties, out IStatus status);
        bool Deactivate(ITraceSource source);
        bool Deactivate(ITraceSource source, out IStatus status);
        ICollection<ITraceSource> TraceSources { get; }
        ICollection<TraceSourceType> SupportedTraceSourceTypes { get; }
    }

    /// <summary>
    /// Points back to the session that activated it, and carries the id that Deactivate works with.
    /// </summary>
    public interface ITraceSource
    {
        ITraceSession Session { get; }
        TraceSourceType TraceSourceType { get; }
        string Id { get; }
    }

    public enum TraceSourceType
    {
        Intrusive,
        Nonintrusive,
        Pc
    }

    /// <summary>
    /// DataTrace and DataTracing are aliases of Data, and NonSequentialPCChange is an alias of
    /// NonSequentialPc. A value therefore converts back to any of its names.
    /// </summary>
    public enum EventRecordType
    {
        Unspecified,
        Data,
        DataTrace = Data,
        DataTracing = Data,
        Instrumentation,
        IndirectDataRead,
        NonSequentialPc,
        NonSequentialPCChange = NonSequentialPc,
        TargetResumed,
        NonTracing
    }

    /// <summary>
    /// Its single member, Unknown, is also the default value 0.
    /// </summary>
    public enum ITMEventRecordCategory
    {
        Unknown
    }

    /// <summary>
    /// Type tells the records apart. The interfaces below add the fields of particular kinds of
    /// record.
    /// </summary>
    public interface IEventRecord
    {
        uint Index { get; }
        ulong Cycle { get; }
        ulong ProgramCounter { get; }
        ulong TimeOffsetMilliseconds { get; }
        EventRecordType Type { get; }
    }

    /// <summary>
    /// Address and Size describe the accessed range, and DataValue holds its bytes.
    /// </summary>
    public interface IDataTraceEventRecord : IEventRecord
    {
        ulong Address { get; }
        ICollection<byte> DataValue { get; }
        string Id { get; }
        ulong Size { get; }
    }

    public interface IIDREventRecord : IEventRecord
    {
        byte Message { get; }
    }

    public interface IITMEventRecord : IEventRecord
    {
        ITMEventRecordCategory Category { get; }
        ICollection<byte> Packet { get; }
    }

    /// <summary>
    /// The exception fields sit beside the branch target.
    /// </summary>
    public interface INonSeqPCChangeEventRecord : IEventRecord
    {
        ulong BranchToAddress { get; }
        bool IsExceptionRecord { get; }
        ulong ExceptionReturn { get; }
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services
{
    public enum DataAccessType
    {
        /// <summary>
        /// Any is 0, so it is the default of an unset field.
        /// </summary>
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
        /// <summary>
        /// Source types come back as plain integers here, not as TraceSourceType.
        /// </summary>
        ICollection<int> GetSupportedTraceSourceTypes();
        /// <summary>
        /// Returns the new source's id; the status comes back through the out parameter.
        /// </summary>
        string Activate(TraceSourceType type, Dictionary<string, object> properties, out IStatus status);
        bool Deactivate(string sourceId, out IStatus status);
        /// <summary>
        /// start is signed here, unlike the unsigned start of ITraceSession.GetTraceData, and the
        /// data comes back untyped.
        /// </summary>
        object GetTraceData(Dictionary<string, object> filter, long start, ulong size);
    }

    /// <summary>
    /// Creates sessions by back-end context id. Target.TraceProxy supplies one per target.
    /// </summary>
    public interface ITraceProxy
    {
        ITcfTraceSession CreateSession(string contextId);
        void DestroySession(ITcfTraceSession session);
    }
}
