// The trace service: trace sessions on a target, their sources and the records they collect.
using System.Collections.Generic;

namespace ObvaFen.Services
{
    public interface STraceService
    {
    }

    /// <summary>
    /// A target on which a trace session can be created.
    /// </summary>
    public interface ITarget2
    {
    }

    public interface ITraceService
    {
        ITraceSession CreateSession(ITarget2 traceTarget);
        void DestroySession(ITraceSession traceSession);
        ICollection<ITraceSession> Sessions { get; }
    }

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

    public enum ITMEventRecordCategory
    {
        Unknown
    }

    public interface IEventRecord
    {
        uint Index { get; }
        ulong Cycle { get; }
        ulong ProgramCounter { get; }
        ulong TimeOffsetMilliseconds { get; }
        EventRecordType Type { get; }
    }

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

    public interface INonSeqPCChangeEventRecord : IEventRecord
    {
        ulong BranchToAddress { get; }
        bool IsExceptionRecord { get; }
        ulong ExceptionReturn { get; }
    }
}
