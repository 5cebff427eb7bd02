/*
 * Answers Visual Studio's queries about where a bound breakpoint was resolved, returning the type,
 * location, program and thread given to its constructor. The location struct is handed out as is,
 * so a COM pointer in its unionmember1 remains the owner's to release; DebugBoundBreakpoint.Delete
 * does that.
 */
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DebugBreakpointResolution : IDebugBreakpointResolution2
    {
        private readonly enum_BP_TYPE m_type;
        private readonly BP_RESOLUTION_LOCATION m_location;
        private readonly IDebugProgram2 m_program;
        private readonly IDebugThread2 m_thread;
        /// <summary>
        /// Built on the first GetResolutionInfo call and reused afterwards.
        /// </summary>
        private BP_RESOLUTION_INFO[] m_info;

        public DebugBreakpointResolution(enum_BP_TYPE type, BP_RESOLUTION_LOCATION location, IDebugProgram2 program,
            IDebugThread2 thread)
        {
            m_type = type;
            m_location = location;
            m_program = program;
            m_thread = thread;
        }

        int IDebugBreakpointResolution2.GetBreakpointType(enum_BP_TYPE[] pBpType)
        {
            Trace.WriteLine("**IDebugBreakpointResolution2.GetBreakpointType()");
            pBpType[0] = m_type;
            return Constants.S_OK;
        }

        int IDebugBreakpointResolution2.GetResolutionInfo(enum_BPRESI_FIELDS enumBpresiFields,
            BP_RESOLUTION_INFO[] pBpResolutionInfo)
        {
            Trace.WriteLine("**IDebugBreakpointResolution2.GetResolutionInfo()");
            // The field mask of the first call decides what the cached info holds, and later calls
            // get that same struct whatever mask they pass. A first call without
            // BPRESI_BPRESLOCATION therefore leaves the location unset for good.
            if (m_info == null)
            {
                m_info = new[] { new BP_RESOLUTION_INFO() };

                m_info[0].dwFields = enum_BPRESI_FIELDS.BPRESI_NONE;

                if ((enumBpresiFields & enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION) != 0)
                {
                    m_info[0].bpResLocation = m_location;
                    m_info[0].dwFields |= enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION;
                }

                // Program and thread are reported only when present; the BpResolutionHelper
                // methods pass null for both, so their resolutions report only a location.
                if ((enumBpresiFields & enum_BPRESI_FIELDS.BPRESI_PROGRAM) != 0 && m_program != null)
                {
                    m_info[0].pProgram = m_program;
                    m_info[0].dwFields |= enum_BPRESI_FIELDS.BPRESI_PROGRAM;
                }

                if ((enumBpresiFields & enum_BPRESI_FIELDS.BPRESI_THREAD) != 0 && m_thread != null)
                {
                    m_info[0].pThread = m_thread;
                    m_info[0].dwFields |= enum_BPRESI_FIELDS.BPRESI_THREAD;
                }
            }

            // Only element 0 of the caller's array is written.
            pBpResolutionInfo[0] = m_info[0];
            return Constants.S_OK;
        }
    }
}
