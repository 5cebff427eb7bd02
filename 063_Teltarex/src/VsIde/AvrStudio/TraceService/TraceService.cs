using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.Breakpoints;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.RunControl;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
	/// <summary>
	/// IDE-side trace service component.
	/// </summary>
	public class TraceService : IRunControlListener, ITraceService, STraceService
	{
		/// <summary>
		/// Each session handed out is mapped to the target and TCF session needed to tear it down.
		/// TraceSession does not override Equals, so keys match by reference. The dictionary has no
		/// locking.
		/// </summary>
		private readonly Dictionary<TraceSession, TraceSessionSetupInfo> sessions;

		/// <summary>
		/// Constructor for TraceService
		/// </summary>
		public TraceService()
		{
			this.sessions = new Dictionary<TraceSession, TraceSessionSetupInfo>();
		}

		/// <summary>
		/// Create a new trace session on the target.
		/// </summary>
		/// <param name="traceTarget">Target to create a session on.</param>
		/// <returns>The new session object.</returns>
		public ITraceSession CreateSession(ITarget2 traceTarget)
		{
			// Only an ITarget with a trace proxy can host a session. Anything else returns null
			// instead of throwing.
			ITarget target = traceTarget as ITarget;
			if (target != null && target.TraceProxy != null)
			{
				ITcfTraceSession tcfSession = target.TraceProxy.CreateSession(target.DeviceContextId);
				if (tcfSession != null)
				{
					TraceSession session = new TraceSession(tcfSession);
					// The session is registered before it is returned so that DestroySession can
					// find it later.
					this.sessions.Add(session, new TraceSessionSetupInfo(target, tcfSession));
					return session;
				}
			}
			// Null is the only failure signal, so callers must check for it.
			return null;
		}

		/// <summary>
		/// Destroy a previously created trace session.
		/// </summary>
		/// <param name="traceSession">Trace session to destroy.</param>
		public void DestroySession(ITraceSession traceSession)
		{
			// Sessions not created by this service, or already destroyed, are ignored.
			TraceSession sessionObj = traceSession as TraceSession;
			if (sessionObj != null && this.sessions.ContainsKey(sessionObj))
			{
				TraceSessionSetupInfo sessionInfo = this.sessions[sessionObj];
				if (sessionInfo != null && sessionInfo.Target != null && sessionInfo.Target.TraceProxy != null)
				{
					// The remote session is destroyed before the local entry is removed. If this
					// call throws, the entry stays. If the proxy is missing, the entry is still
					// removed.
					sessionInfo.Target.TraceProxy.DestroySession(sessionInfo.TcfTraceSession);
				}
				this.sessions.Remove(sessionObj);
			}
		}

		/// <summary>
		/// Property to get sessions
		/// </summary>
		public ICollection<ITraceSession> Sessions
		{
			get
			{
				// This returns a copy, so callers can iterate while sessions are created or
				// destroyed, and later changes do not show up in it.
				return (from k in new Dictionary<TraceSession, TraceSessionSetupInfo>(this.sessions) select k.Key).Cast<ITraceSession>().ToList();
			}
		}

		/// <summary>
		/// Inner class to represent trace session setup info
		/// </summary>
		internal class TraceSessionSetupInfo
		{
			internal ITarget Target;
			internal ITcfTraceSession TcfTraceSession;

			/// <summary>
			/// Constructor for TraceSessionSetupInfo
			/// </summary>
			/// <param name="target"></param>
			/// <param name="tcfSession"></param>
			internal TraceSessionSetupInfo(ITarget target, ITcfTraceSession tcfSession)
			{
				this.Target = target;
				this.TcfTraceSession = tcfSession;
			}
		}

		/// <summary>
		/// Called when a context has been removed.
		/// </summary>
		/// <param name="contextIds">List of id of context removed.</param>
		public void ContextRemoved(List<object> contextIds)
		{
		}

		/// <summary>
		/// Called when a context has been added.
		/// </summary>
		/// <param name="contexts">List of context added.</param>
		public void ContextAdded(List<IRunControlContext> contexts)
		{
		}

		/// <summary>
		/// Called when a context has been changed.
		/// </summary>
		/// <param name="contexts">List of contexts changed.</param>
		public void ContextChanged(List<IRunControlContext> contexts)
		{
		}

		/// <summary>
		/// Called when a context has been suspended.
		/// </summary>
		/// <param name="context">context id</param>
		/// <param name="pc"></param>
		/// <param name="reason"></param>
		/// <param name="parms"></param>
		public void ContextSuspended(string context, ulong pc, string reason, Dictionary<string, object> parms)
		{
		}

		/// <summary>
		/// Called when a context has been started.
		/// </summary>
		/// <param name="context">context id</param>
		public void ContextResumed(string context)
		{
		}

		/// <summary>
		/// Called when a context has been suspended.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="pc"></param>
		/// <param name="reason"></param>
		/// <param name="parms"></param>
		/// <param name="suspendedIds"></param>
		public void ContainerSuspended(string context, string pc, string reason, Dictionary<string, object> parms, List<string> suspendedIds)
		{
		}

		/// <summary>
		/// Called when a context has been started.
		/// </summary>
		/// <param name="contextIds"></param>
		public void ContainerResumed(List<string> contextIds)
		{
		}

		/// <summary>
		/// Called when an exception occurs on a context.
		/// </summary>
		/// <param name="context">context id</param>
		/// <param name="msg">exception message</param>
		public void ContextException(string context, string msg)
		{
		}
	}
}
