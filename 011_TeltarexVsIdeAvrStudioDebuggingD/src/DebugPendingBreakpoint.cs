using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Microsoft.VisualStudio.Debugger.Interop;

using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.Breakpoints;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// Manages a breakpoint that has yet to be bound to the code. There is one of these for every IDebugBreakpointRequest2 that the debugger receives.
    /// Most of the real work is in the breakpoint resolver that does the actual binding. A bound pending breakpoint is a breakpoint
    /// that has been bound to code and successfully resolved.
    /// </summary>
    public class DebugPendingBreakpoint : IDebugPendingBreakpoint2
    {
        private DebugTarget m_target;
        private readonly DebugEngine m_debugEngine;
        private readonly IDebugBreakpointRequest2 m_request;
        private readonly List<IDebugErrorBreakpoint2> m_errorBreakpoints;
        private readonly List<IDebugBoundBreakpoint2> m_boundBreakpoints;
        private enum_PENDING_BP_STATE m_state;
        private bool m_isVirtualized;
        private string m_id;
        private readonly BP_REQUEST_INFO[] m_requestInfo;
        private readonly enum_BP_LOCATION_TYPE[] m_locationType;

        private static readonly List<enum_BP_LOCATION_TYPE> s_supportedLocationTypes = new List<enum_BP_LOCATION_TYPE>()
        {
            enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE,
            enum_BP_LOCATION_TYPE.BPLT_CODE_FUNC_OFFSET,
            enum_BP_LOCATION_TYPE.BPLT_CODE_CONTEXT,
            enum_BP_LOCATION_TYPE.BPLT_CODE_ADDRESS,
            enum_BP_LOCATION_TYPE.BPLT_DATA_STRING
        };
        public DebugPendingBreakpoint(IDebugBreakpointRequest2 request, DebugTarget target, DebugEngine engine)
        {
            m_target = target;
            m_debugEngine = engine;
            // A new pending breakpoint starts in PBPS_NONE, and the resolver copies this state in
            // CreateResolver, so the starting state is what a first bind sees.
            m_state = enum_PENDING_BP_STATE.PBPS_NONE;

            m_isVirtualized = false;

            // The id is the current process id followed by a generated number, for example process
            // 4120 and number 7 give "41207". ReallyBind replaces it with the resolver's id after
            // a successful bind.
            m_id = String.Format("{0}{1}", Process.GetCurrentProcess().Id, DebugBpIdGenerator.GenerateId());

            m_errorBreakpoints = new List<IDebugErrorBreakpoint2>();
            m_boundBreakpoints = new List<IDebugBoundBreakpoint2>();

            m_request = request;
            // With a null request the location type and request info arrays stay null, so any
            // later call that reads m_locationType[0] will throw.
            if (m_request != null)
            {
                m_locationType = new[] { enum_BP_LOCATION_TYPE.BPLT_NONE };
                m_request.GetLocationType(m_locationType);
                m_requestInfo = new[] { new BP_REQUEST_INFO() };
                m_request.GetRequestInfo(enum_BPREQI_FIELDS.BPREQI_ALLFIELDS, m_requestInfo);
                // An unsupported location type is only traced here; the error breakpoint is
                // reported later by CanBind or by ReallyBind when no resolver is created.
                if (!(s_supportedLocationTypes.Contains(m_locationType[0])))
                {
                    Trace.WriteLine("**IDebugPendingBreakpoint2 - Request for unsupported breakpoint type");
                }
            }

         }
        private DebugBreakpointResolver CreateResolver()
        {
            // The resolver takes a snapshot of the current state, id and request info, so these
            // must be up to date before this call.
            DebugBreakpointResolver resolver = DebugBreakpointResolver.CreateResolver(m_locationType[0], this, m_debugEngine, m_target);
            if (resolver != null)
            {
                resolver.State = m_state;
                resolver.BreakpointID = m_id;
                resolver.BpRequestInfo = m_requestInfo[0];
            }
            return resolver;
        }

        /// <summary>
        /// This function attempts to bind a breakpoint that is not yet bound.
        /// This function is usually called by the SDM (usually, in response to an event such as modules being
        /// loaded or the process starting), to give the DE a chance to bind the breakpoints.
        /// Be aware that if you return an error HRESULT from this method, the breakpoint UI will show this breakpoint as an unbound breakpoint.
        /// </summary>
        /// <returns>HRESULT is returned. If it succeeds, it should return S_OK;
        /// otherwise, return an error result.</returns>
        public int ReallyBind()
        {
            // Before the debug session starts there is no process context to bind against. The
            // breakpoint is queued and bound again when the launch completes, and S_OK keeps the
            // UI from showing it as unbound.
            // A deleted breakpoint that is still queued for launch is not bound again.
            if (m_state == enum_PENDING_BP_STATE.PBPS_DELETED)
            {
                return Constants.S_OK;
            }
            if (m_target.ProcessesContextid == null)
            {
                // Notify the debug engine that we need to set this breakpoint when we launch the executable.
                // Once we will have launched, we will invoke the ReallyBind() method again.
                m_debugEngine.bpsSetWhileLaunching.Add(this);
                return Constants.S_OK;
            }

            // Temporarily enable an isolated temporary PC breakpoint (i.e.: 'Run to cursor')
            bool wasDisabled = false;

            // A disabled address breakpoint is enabled just long enough to resolve, so that the
            // resolver sees PBPS_ENABLED and actually sets it.
            if ((m_locationType[0] == enum_BP_LOCATION_TYPE.BPLT_CODE_ADDRESS)
                && (m_state == enum_PENDING_BP_STATE.PBPS_DISABLED))
            {
                ((IDebugPendingBreakpoint2)this).Enable(1);

                // Remembered so the breakpoint can be returned to disabled once the bind has
                // succeeded.
                wasDisabled = true;
            }

            DebugBreakpointResolver resolver = CreateResolver();
            if (resolver == null)
            {
                CreateErrorBreakpoint(Resources.BreakpointErrorUnsupportedRequest);
                // S_FALSE rather than an error HRESULT; the failure is reported through the error
                // breakpoint event instead.
                return Constants.S_FALSE;
            }


            DebugBoundBreakpoint b = resolver.Resolve();
            if (b != null)
            {
                m_boundBreakpoints.Add(b);
                // The state is set to enabled before the optional Enable(0) below, so a
                // temporarily enabled breakpoint ends up disabled again.
                m_state = enum_PENDING_BP_STATE.PBPS_ENABLED;
                // The resolver may assign its own id while binding, and later trace output and
                // Delete use this id.
                m_id = resolver.BreakpointID;

                if (wasDisabled)
                {
                    ((IDebugPendingBreakpoint2)this).Enable(0);
                }

                // The bound event lists every bound breakpoint collected so far, not just the one
                // that was added now.
                m_debugEngine.SendDebugEvent(new DebugBreakpointBoundEvent(m_debugEngine, null, null, GetEnumBoundBreakpoints(), this));
                return Constants.S_OK;
            }

            string message = Resources.BreakpointErrorAddFailed;

            // AVR8 targets get their own message when the bind fails; the comparison ignores case
            // and a null architecture falls back to the general message.
            if ((m_target.Device.Architecture != null) && m_target.Device.Architecture.ToLower().StartsWith("avr8"))
            {
                message = Resources.BreakpointAVR8Error;
            }

            CreateErrorBreakpoint(message);
            return Constants.S_FALSE;
        }

        /// <summary>
        /// Binds a breakpoint to code.
        /// This function is usually called by the SDM (usually, in response to an event such as modules being
        /// loaded or the process starting), to give the DE a chance to bind the breakpoints.
        /// Be aware that if you return an error HRESULT from this method, the breakpoint UI will show this breakpoint as an unbound breakpoint.
        /// </summary>
        /// <returns>HRESULT is returned. If it succeeds, it should return S_OK;
        /// otherwise, return an error result.</returns>
        int IDebugPendingBreakpoint2.Bind()
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.Bind()");
            return ReallyBind();
        }
        #region Bind

        private void CreateErrorBreakpoint(string errorMessage)
        {
            IDebugErrorBreakpointResolution2 resolution = GetErrorBreakpointResolution(
                enum_BP_TYPE.BPT_CODE,
                errorMessage,
                enum_BP_ERROR_TYPE.BPET_GENERAL_WARNING);


            DebugErrorBreakpoint error = new DebugErrorBreakpoint(this, resolution);
            m_errorBreakpoints.Add(error);

            m_debugEngine.SendDebugEvent(new DebugBreakpointErrorEvent(m_debugEngine, null, null, error));
            // After an error the pending breakpoint is shown as disabled; a later successful bind
            // sets it back to enabled.
            m_state = enum_PENDING_BP_STATE.PBPS_DISABLED;
        }
        #endregion
        /// <summary>
        /// Determines whether this pending breakpoint can be bound to code.
        /// </summary>
        /// <param name="ppErrorEnum">Returns an enumeration of the errors that prevented the bind.</param>
        /// <returns>
        /// Returns S_OK if the breakpoint can be bound, S_FALSE if binding
        /// is not possible.
        /// </returns>
        int IDebugPendingBreakpoint2.CanBind(out IEnumDebugErrorBreakpoints2 ppErrorEnum)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.CanBind()");

            // Only the location type is checked here; whether a resolver can really bind is
            // decided in ReallyBind.
            if (s_supportedLocationTypes.Contains(m_locationType[0]))
            {
                ppErrorEnum = null;
                return Constants.S_OK;
            }

            IDebugErrorBreakpointResolution2 resolution = GetErrorBreakpointResolution(
                enum_BP_TYPE.BPT_CODE,
                Resources.BreakpointErrorUnsupportedRequest,
                enum_BP_ERROR_TYPE.BPET_GENERAL_WARNING);

            DebugErrorBreakpoint error = new DebugErrorBreakpoint(this, resolution);
            m_errorBreakpoints.Add(error);

            m_debugEngine.SendDebugEvent(new DebugBreakpointErrorEvent(m_debugEngine, null, null, error));

            // The enumeration holds every error recorded so far, including ones from earlier
            // binds.
            ppErrorEnum = GetEnumErrorBreakpoints();
            return Constants.S_FALSE;
        }

        /// <summary>
        /// Deletes the pending breakpoint and any breakpoints already bound.
        /// </summary>
        int IDebugPendingBreakpoint2.Delete()
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.Delete(), bp: " + m_id);

            bool is_temporary = true;
            // When the process is to be terminated on return, the bound breakpoints are left as
            // they are and only the pending state changes.
            if (!m_target.TerminateProcessOnReturn)
            {
                foreach (IDebugBoundBreakpoint2 bbp in m_boundBreakpoints)
                {
                    if (is_temporary)
                    {
                        bbp.Delete();
                    }
                    else
                    {
                        bbp.Enable(0);
                    }
                }
            }
            // Since is_temporary is always true, this always ends in PBPS_DELETED and the bound
            // breakpoints are deleted rather than disabled.
            m_state = is_temporary ? enum_PENDING_BP_STATE.PBPS_DELETED : enum_PENDING_BP_STATE.PBPS_DISABLED;
            return Constants.S_OK;
        }

        /// <summary>
        /// Enables or disables the pending breakpoint.
        /// </summary>
        /// <param name="fEnable">Enables the pending breakpoint if set to TRUE, or
        /// disables the pending breakpoint if set to FALSE.</param>
        /// <returns>S_OK if successful; otherwise returns an error code.</returns>
        int IDebugPendingBreakpoint2.Enable(int fEnable)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.Enable(" + ((fEnable!=0)?"true":"false") + "), bp: " + m_id);
        
            // The state is stored before the bound breakpoints are updated, so a later bind picks
            // up the new state even when nothing is bound yet.
            m_state = fEnable != 0 ? enum_PENDING_BP_STATE.PBPS_ENABLED : enum_PENDING_BP_STATE.PBPS_DISABLED;
            foreach (IDebugBoundBreakpoint2 boundBreakpoint in m_boundBreakpoints)
            {
                boundBreakpoint.Enable(fEnable);
            }
            return Constants.S_OK;
        }

        /// <summary>
        /// Enumerates the breakpoints that are bound from this pending breakpoint.
        /// </summary>
        /// <param name="ppEnum">Returns an enumerator that contains the bound breakpoints.</param>
        /// <returns>Returns S_OK if successful, or an error code otherwise.</returns>
        int IDebugPendingBreakpoint2.EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.EnumBoundBreakpoints()");
            ppEnum = GetEnumBoundBreakpoints();
            // With no bound breakpoints the enumerator is null and S_FALSE is returned.
            if (ppEnum == null) { return Constants.S_FALSE; }
            return Constants.S_OK;
        }

        private DebugBoundBreakpointsEnum GetEnumBoundBreakpoints()
        {
            // Returns null rather than an empty enumerator; callers take null to mean there is
            // nothing to list.
            if (m_boundBreakpoints.Count == 0) { return null; }
            IDebugBoundBreakpoint2[] boundBreakpointsArray = new IDebugBoundBreakpoint2[m_boundBreakpoints.Count];
            int i = 0;
            foreach (IDebugBoundBreakpoint2 boundBreakpoint in m_boundBreakpoints)
            {
                boundBreakpointsArray[i++] = boundBreakpoint;
            }
            return new DebugBoundBreakpointsEnum(boundBreakpointsArray);
        }

        /// <summary>
        /// Enumerates the error breakpoints that resulted from this pending breakpoint.
        /// </summary>
        /// <param name="bpErrorType">Restricts the returned errors to those in the BP_ERROR_TYPE enumeration. </param>
        /// <param name="ppEnum">Returns an enumerator that contains the error breakpoints. </param>
        /// <returns>S_OK if successful; otherwise returns an error code.</returns>
        int IDebugPendingBreakpoint2.EnumErrorBreakpoints(enum_BP_ERROR_TYPE bpErrorType, out IEnumDebugErrorBreakpoints2 ppEnum)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.EnumErrorBreakpoints()");
            ppEnum = GetEnumErrorBreakpoints();
            if (ppEnum == null) { return Constants.S_FALSE; }
            return Constants.S_OK;
        }

        private DebugErrorBreakpointsEnum GetEnumErrorBreakpoints()
        {
            if (m_errorBreakpoints.Count == 0) { return null; }
            IDebugErrorBreakpoint2[] errorBreakpointsArray = new IDebugErrorBreakpoint2[m_errorBreakpoints.Count];
            int i = 0;
            foreach (IDebugErrorBreakpoint2 errorBreakpoint in m_errorBreakpoints)
            {
                errorBreakpointsArray[i++] = errorBreakpoint;
            }
            return new DebugErrorBreakpointsEnum(errorBreakpointsArray);
        }

        /// <summary>
        /// Gets the breakpoint request that was used to create this pending breakpoint.
        /// </summary>
        /// <param name="ppBpRequest">Returns the breakpoint request that was used to create this pending breakpoint.</param>
        /// <returns>S_OK if successful; otherwise returns an error code.</returns>
        int IDebugPendingBreakpoint2.GetBreakpointRequest(out IDebugBreakpointRequest2 ppBpRequest)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.GetBreakpointRequest()");
            ppBpRequest = m_request;
            return Constants.S_OK;
        }

        /// <summary>
        /// Gets the state of the pending breakpoint.
        /// </summary>
        /// <param name="pState">Returns the state of the pending breakpoint, along with a value that
        /// indicates how much information from the PENDING_BP_STATE_INFO
        /// structure is filled in.</param>
        /// <returns>S_OK if successful; otherwise returns an error code.</returns>
        int IDebugPendingBreakpoint2.GetState(PENDING_BP_STATE_INFO[] pState)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.GetState()");
            if (pState == null)
            {
                pState = new[] { new PENDING_BP_STATE_INFO() };
            }
            pState[0].state = m_state;
            pState[0].Flags = enum_PENDING_BP_STATE_FLAGS.PSF_NONE;
            return Constants.S_OK;
        }

        /// <summary>
        /// Sets a breakpoint condition. This modifies the breakpoint condition, for example, when the breakpoint properties are changed.
        /// </summary>
        /// <param name="bpCondition">The new condition.</param>
        /// <returns>Returns S_OK if all conditions are set, or S_FALSE if at least
        /// one breakpoint fails to set the condition.</returns>
        int IDebugPendingBreakpoint2.SetCondition(BP_CONDITION bpCondition)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.SetCondition()");

            int ret = Constants.S_OK;
            foreach (IDebugBoundBreakpoint2 boundBreakpoint in m_boundBreakpoints)
            {
                // Every bound breakpoint is still tried after a failure; one failure is enough to
                // make the result S_FALSE.
                if (boundBreakpoint.SetCondition(bpCondition) != Constants.S_OK) { ret =  Constants.S_FALSE; }
            }
            return ret;
        }

        /// <summary>
        /// Sets a pass count on the pending breakpoint. This modifies the breakpoint pass count.
        /// </summary>
        /// <param name="bpPassCount">The new pass count.</param>
        /// <returns>S_OK if all pass counts are set, or S_FALSE if at least one
        /// breakpoint fails to set the pass count.</returns>
        int IDebugPendingBreakpoint2.SetPassCount(BP_PASSCOUNT bpPassCount)
        {
            Trace.WriteLine("**IDebugPendingBreakpoint2.SetPassCount()");
            int ret = Constants.S_OK;
            foreach (IDebugBoundBreakpoint2 boundBreakpoint in m_boundBreakpoints)
            {
                if (boundBreakpoint.SetPassCount(bpPassCount) != Constants.S_OK) { ret = Constants.S_FALSE; }
            }
            return ret;
        }

        /// <summary>
        /// Enables or disables a pending breakpoint when its process is no longer running on the debuggee machine.
        /// </summary>
        /// <param name="fVirtualize">Enables the virtualization of a pending breakpoint when non-zero, or disables it when 0.</param>
        /// <returns>S_OK if successful; otherwise returns an error code.</returns>
        int IDebugPendingBreakpoint2.Virtualize(int fVirtualize)
        {
            m_isVirtualized = fVirtualize != 0;
            return Constants.S_OK;
        }

        private IDebugErrorBreakpointResolution2 GetErrorBreakpointResolution(enum_BP_TYPE breakpointType, string message, enum_BP_ERROR_TYPE errorType)
        {
            BP_RESOLUTION_LOCATION bpResLocation = new BP_RESOLUTION_LOCATION
            {
                bpType = (uint)breakpointType
            };
            // The error resolution has no program or thread, only the breakpoint type, the message
            // and the error type.
            return new DebugErrorBreakpointResolution(
                breakpointType,
                bpResLocation,
                null,
                null,
                message,
                errorType);
        }
    }
}
