using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Class to represent a trace session.
    /// </summary>
    public class TraceSession : ITraceSession
    {
        private readonly ITcfTraceSession traceSession;
        /// <summary>
        /// This is keyed by source id and holds only sources activated through this session object.
        /// </summary>
        private readonly Dictionary<string, ITraceSource> sources;

        /// <summary>
        /// Constructor for TraceSession
        /// </summary>
        /// <param name="traceSession"></param>
        public TraceSession(ITcfTraceSession traceSession)
        {
            this.traceSession = traceSession;
            this.sources = new Dictionary<string, ITraceSource>();
        }

        /// <summary>
        /// Set the properties specific to the trace session.
        /// </summary>
        /// <param name="sessionProperties">Session properties to be set.</param>
        public void SetProperties(Dictionary<string, object> sessionProperties)
        {
            // Null properties are ignored rather than forwarded to the target.
            if (sessionProperties != null)
            {
                this.traceSession.SetProperties(sessionProperties);
            }
        }

        /// <summary>
        /// Get the properties specific to the trace session.
        /// </summary>
        /// <returns>The trace session properties.</returns>
        public Dictionary<string, object> GetProperties()
        {
            return this.traceSession.GetProperties();
        }

        /// <summary>
        /// Get a block of raw trace data.
        /// </summary>
        /// <param name="filter">Filter for extracting trace data based on time.</param>
        /// <param name="start">Offset into the trace stream.</param>
        /// <param name="size">Amount of trace data to retrieve (in bytes).</param>
        /// <returns>Block of raw trace data.</returns>
        public ICollection<IEventRecord> GetTraceData(Dictionary<string, object> filter, ulong start, ulong size)
        {
            long streamStartLocation;

            try
            {
                // Offsets above Int64.MaxValue, such as 2^63, overflow and are clamped. The offset
                // passed on is therefore never negative.
                streamStartLocation = Convert.ToInt64(start);
            }
            catch (OverflowException)
            {
                streamStartLocation = Int64.MaxValue; //we should be getting the latest packets
            }

            // The cast requires the remote result to be a List<object> or null. A null result
            // yields an empty collection.
            var tempTraceData = (List<object>)this.traceSession.GetTraceData(filter, streamStartLocation, size);
            return EventRecordFactory.CreateEventRecord(tempTraceData);
        }

        /// <summary>
        /// Get a block of latest raw trace data.
        /// </summary>
        /// <param name="filter">Filter for extracting trace data based on time.</param>
        /// <param name="size">Amount of trace data to retrieve (in bytes).</param>
        /// <returns>Block of latest trace data.</returns>
        public ICollection<IEventRecord> GetLatestTraceData(Dictionary<string, object> filter, ulong size)
        {
            // A start offset of -1 is how this method asks for the newest data. GetTraceData never
            // passes a negative offset, so the two cannot collide.
            return EventRecordFactory.CreateEventRecord((List<object>)this.traceSession.GetTraceData(filter, -1, size));
        }

        /// <summary>
        /// Activates type of trace source and start collecting events of that type.
        /// </summary>
        /// <param name="type">Requested trace source type.</param>
        /// <param name="properties">Source properties.</param>
        /// <returns></returns>
        public ITraceSource Activate(TraceSourceType type, Dictionary<string, object> properties)
        {
            IStatus tempStatus;
            return Activate(type, properties, out tempStatus);
        }

        /// <summary>
        /// Activates type of trace source and start collecting events of that type.
        /// </summary>
        /// <param name="type">Requested trace source type.</param>
        /// <param name="properties">Source properties.</param>
        /// <param name="status">Extended status information returned in case of an error.</param>
        /// <returns></returns>
        public ITraceSource Activate(TraceSourceType type, Dictionary<string, object> properties, out IStatus status)
        {
            ITraceSource tempTaceSource = null;
            // The status comes straight from the TCF session. A null or empty id means activation
            // failed, and null is returned.
            string tempTraceSourceId = traceSession.Activate(type, properties, out status);
            
            if (!string.IsNullOrEmpty(tempTraceSourceId))
            {
                tempTaceSource = new TraceSource(tempTraceSourceId, type, this);
                // If an id repeats, the first stored source is kept. The returned object is then a
                // different instance with the same Id, and Deactivate still works because it looks
                // sources up by Id.
                if (!this.sources.ContainsKey(tempTraceSourceId))
                {
                    this.sources.Add(tempTraceSourceId, tempTaceSource);
                }
            }

            return tempTaceSource;
        }

        /// <summary>
        /// Deactivate the source and stop collecting events.
        /// </summary>
        /// <param name="source">Trace source instance.</param>
        /// <returns>True if successful.</returns>
        public bool Deactivate(ITraceSource source)
        {
            IStatus tempStatus;
            return Deactivate(source, out tempStatus);
        }

        /// <summary>
        /// Deactivate the source and stop collecting events.
        /// </summary>
        /// <param name="source">Trace source instance.</param>
        /// <param name="status">Extended status information returned in case of an error.</param>
        /// <returns>True if successful.</returns>
        public bool Deactivate(ITraceSource source, out IStatus status)
        {
            // This is preset so that an unknown or null source reports a warning. It is
            // overwritten by the TCF result when the source is found.
            status = new Status(42000, StatusSeverity.Warning, "Trace source not found");
            if (source != null && this.sources.ContainsKey(source.Id))
            {
                // The source is removed locally before the remote call. A failed remote
                // deactivation still drops it from TraceSources.
                this.sources.Remove(source.Id);
                return this.traceSession.Deactivate(source.Id, out status);
            }
            return false;
        }

        /// <summary>
        /// Property ot get all trace sources.
        /// </summary>
        public ICollection<ITraceSource> TraceSources
        {
            get
            {
                // This returns a copy, so changes to the returned list do not touch the session's
                // sources.
                return new List<ITraceSource>(this.sources.Values);
            }
        }

        /// <summary>
        /// Property to get supported trace source types.
        /// </summary>
        public ICollection<TraceSourceType> SupportedTraceSourceTypes
        {
            get
            {
                List<TraceSourceType> supported = new List<TraceSourceType>();
                // Each integer is cast to the enum, so values with no named member pass through
                // unchanged.
                foreach (int tempType in this.traceSession.GetSupportedTraceSourceTypes())
                {
                    supported.Add((TraceSourceType)tempType);
                }
                return supported;
            }
        }

        /// <summary>
        /// Return a string representation for a trace session.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This returns an empty string when there is no underlying session.
            return this.traceSession != null ? this.traceSession.GetId() : "";
        }
    }
}
