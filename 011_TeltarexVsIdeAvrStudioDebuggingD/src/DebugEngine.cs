/*
 * Implements the Visual Studio debug engine for a single program. Attach takes the first program
 * the debugger passes, stores it with the event callback, and announces the engine and then the
 * program through that callback. Pending breakpoints are created against the target of the
 * attached program's process port, or against the target service's current target while no process
 * exists. Bound breakpoints are kept in a list that is locked on every add, remove and id lookup.
 * Exception settings are not implemented, and most of the other calls return success without using
 * their input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// The debug engine that the debugger creates for a session: it attaches to the program that the port
    /// supplier launched, makes pending breakpoints and keeps the bound ones, and sends the engine's events.
    /// </summary>
    [ComVisible(true)]
    [Guid(GuidsList.GuidAVRDebugEngine)]
    public class DebugEngine : IDebugEngine2
    {
        /// <summary>
        /// Breakpoints set before the program has a process context; bound when the launch resets breakpoints.
        /// </summary>
        public List<DebugPendingBreakpoint> bpsSetWhileLaunching = new List<DebugPendingBreakpoint>();

        /// <summary>
        /// Every access in this class locks on the list itself, so adds, removes and id lookups do
        /// not interleave.
        /// </summary>
        private readonly List<DebugBoundBreakpoint> m_boundBreakpoints = new List<DebugBoundBreakpoint>();
        /// <summary>
        /// The single attached program; null before Attach and again after DestroyProgram is called
        /// for it.
        /// </summary>
        private DebugProgram m_program;
        /// <summary>
        /// Set by Attach; until then SendDebugEvent drops every event.
        /// </summary>
        private IDebugEventCallback2 m_callback;

        /// <summary>
        /// Duplicates are not checked: adding the same breakpoint twice keeps two entries, and
        /// RemoveBoundBreakpoint then removes only the first one.
        /// </summary>
        public void AddBoundBreakpoint(DebugBoundBreakpoint breakpoint)
        {
            lock (m_boundBreakpoints)
                m_boundBreakpoints.Add(breakpoint);
        }

        public void RemoveBoundBreakpoint(DebugBoundBreakpoint breakpoint)
        {
            lock (m_boundBreakpoints)
                m_boundBreakpoints.Remove(breakpoint);
        }

        /// <summary>
        /// The bound breakpoints that the target knows by the given id.
        /// </summary>
        public IEnumDebugBoundBreakpoints2 GetBoundBreakpoints(string breakpointId)
        {
            // The matches are copied into an array under the lock, so the returned enumerator does
            // not see later adds or removes; an unknown id gives an empty enumerator.
            lock (m_boundBreakpoints)
                return new DebugBoundBreakpointsEnum(m_boundBreakpoints.Where(b => b.GetId() == breakpointId).ToArray<IDebugBoundBreakpoint2>());
        }

        public void SendDebugEvent(DebugEvent debugEvent)
        {
            // Before Attach there is no callback, so the event is dropped without an error.
            if (m_callback != null)
                debugEvent.Send(m_callback);
        }

        /// <summary>
        /// Prefers the target reached through the attached program's process and port. Before a
        /// process exists it falls back to the target service's current target, and it is null when
        /// that service is unavailable.
        /// </summary>
        private DebugTarget Target
        {
            get
            {
                if (m_program != null && m_program.Process != null)
                    return m_program.Process.Port.Target;
                ITargetService service = ATServiceProvider.GetService<STargetService, ITargetService>();
                return service == null ? null : service.GetCurrentTarget();
            }
        }

        #region IDebugEngine2

        public int EnumPrograms(out IEnumDebugPrograms2 ppEnum)
        {
            // Holds zero or one program: an empty array before Attach or after DestroyProgram.
            ppEnum = new DebugProgramEnum(m_program == null ? new IDebugProgram2[0] : new IDebugProgram2[] { m_program });
            return Constants.S_OK;
        }

        /// <summary>
        /// Takes the program of the launched process and tells the debugger about the engine and the program.
        /// </summary>
        public int Attach(IDebugProgram2[] rgpPrograms, IDebugProgramNode2[] rgpProgramNodes, uint celtPrograms, IDebugEventCallback2 pCallback, enum_ATTACH_REASON dwReason)
        {
            Trace.WriteLine("**DebugEngine.Attach()");
            // Only the first program is used, and only if it is this engine's DebugProgram type. A
            // celtPrograms of 0, or any other program type, makes Attach fail with E_FAIL.
            var program = (celtPrograms > 0 ? rgpPrograms[0] : null) as DebugProgram;
            if (program == null)
                return Constants.E_FAIL;
            // Program and callback are stored before any event is sent, so SendDebugEvent and the
            // program use the same callback from here on.
            m_program = program;
            m_callback = pCallback;
            program.DebugEngine = this;
            program.EventCallBack = pCallback;
            // These events are sent straight through pCallback in this order: the engine's create
            // event, then the program's.
            new DebugEventEngineCreate(this).Send(pCallback);
            new DebugEventProgramCreate(this, program).Send(pCallback);
            return Constants.S_OK;
        }

        public int CreatePendingBreakpoint(IDebugBreakpointRequest2 pBPRequest, out IDebugPendingBreakpoint2 ppPendingBP)
        {
            // Target may be null when neither a process nor the target service is available; the
            // pending breakpoint receives it as it is.
            ppPendingBP = new DebugPendingBreakpoint(pBPRequest, Target, this);
            return Constants.S_OK;
        }

        public int SetException(EXCEPTION_INFO[] pException)
        {
            // None of the three exception calls is supported; each returns E_NOTIMPL.
            return Constants.E_NOTIMPL;
        }

        public int RemoveSetException(EXCEPTION_INFO[] pException)
        {
            return Constants.E_NOTIMPL;
        }

        public int RemoveAllSetExceptions(ref Guid guidType)
        {
            return Constants.E_NOTIMPL;
        }

        public int GetEngineId(out Guid pguidEngine)
        {
            // Built from the same constant as the class's Guid attribute, so the two always agree.
            pguidEngine = new Guid(GuidsList.GuidAVRDebugEngine);
            return Constants.S_OK;
        }

        public int DestroyProgram(IDebugProgram2 pProgram)
        {
            // Only the attached program is forgotten; any other program is ignored, and S_OK is
            // still returned.
            if (pProgram == m_program)
                m_program = null;
            return Constants.S_OK;
        }

        public int ContinueFromSynchronousEvent(IDebugEvent2 pEvent)
        {
            return Constants.S_OK;
        }

        public int SetLocale(ushort wLangID)
        {
            return Constants.S_OK;
        }

        public int SetRegistryRoot(string pszRegistryRoot)
        {
            return Constants.S_OK;
        }

        public int SetMetric(string pszMetric, object varValue)
        {
            return Constants.S_OK;
        }

        public int CauseBreak()
        {
            // With no program there is nothing to break, so the call returns S_FALSE; otherwise it
            // is passed to the program through its IDebugProgram2 interface.
            return m_program == null ? Constants.S_FALSE : ((IDebugProgram2)m_program).CauseBreak();
        }

        #endregion
    }
}
