using System;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Eldalor.DevStore.Diagnostics
{
    /// <summary>
    /// Decides tracing with a delegate that sees only the cache, source, event type and id.
    /// </summary>
    internal class DelegateTraceFilter : TraceFilter
	{
		Func<TraceEventCache, string, TraceEventType, int, bool> predicate;

		public DelegateTraceFilter(Func<TraceEventCache, string, TraceEventType, int, bool> predicate)
		{
            Guard.NotNull(() => predicate, predicate);

			this.predicate = predicate;
		}

		/// <summary>
		/// When overridden in a derived class, determines whether tracing the specified event is enabled.
		/// </summary>
		/// <returns>
		/// true to trace the event; otherwise, false.
		/// </returns>
		public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1, object[] data)
		{
			// Message text, arguments and data play no part in the decision.
			return this.predicate(cache, source, eventType, id);
		}
	}
}
