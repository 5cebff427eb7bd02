/*
 * Reports a breakpoint that could not be bound. DebugErrorBreakpoint pairs the pending breakpoint
 * with an error resolution, and DebugErrorBreakpointResolution holds the breakpoint type,
 * location, program, thread, message and error type, handing them back through the debugger
 * interfaces. Every value is set once, in the constructors.
 */
using Teltarex.VsIde.AvrStudio.Services.Utilities;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DebugErrorBreakpoint : IDebugErrorBreakpoint2
    {
        private readonly IDebugPendingBreakpoint2 m_pendingBreakpoint;
        private readonly IDebugErrorBreakpointResolution2 m_resolution;

        public DebugErrorBreakpoint(IDebugPendingBreakpoint2 pendingBreakpoint, IDebugErrorBreakpointResolution2 resolution)
        {
            m_pendingBreakpoint = pendingBreakpoint;
            m_resolution = resolution;
        }

        /// <summary>
        /// Both getters return exactly what the constructor received, null included.
        /// </summary>
        int IDebugErrorBreakpoint2.GetBreakpointResolution(out IDebugErrorBreakpointResolution2 ppErrorResolution)
        {
            Trace.WriteLine("**IDebugErrorBreakpoint2.GetBreakpointResolution()");
            ppErrorResolution = m_resolution;
            return VSConstants.S_OK;
        }

        int IDebugErrorBreakpoint2.GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
        {
            ppPendingBreakpoint = m_pendingBreakpoint;
            return VSConstants.S_OK;
        }
    }

    public class DebugErrorBreakpointResolution : IDebugErrorBreakpointResolution2
    {
        private readonly enum_BP_TYPE m_breakpointType;
        private readonly BP_RESOLUTION_LOCATION m_location;
        private readonly IDebugProgram2 m_program;
        private readonly IDebugThread2 m_thread;
        private readonly String m_message;
        private readonly enum_BP_ERROR_TYPE m_errorType;

        private BP_ERROR_RESOLUTION_INFO[] m_info;

        public DebugErrorBreakpointResolution(enum_BP_TYPE breakpointType, BP_RESOLUTION_LOCATION location, IDebugProgram2 program, IDebugThread2 thread, String message, enum_BP_ERROR_TYPE errorType)
        {
            m_breakpointType = breakpointType;
            m_location = location;
            m_program = program;
            m_thread = thread;
            m_message = message;
            m_errorType = errorType;
        }

        /// <summary>
        /// Writes only pBpType[0], so the caller's array must hold at least one element.
        /// </summary>
        int IDebugErrorBreakpointResolution2.GetBreakpointType(enum_BP_TYPE[] pBpType)
        {
            Trace.WriteLine("**IDebugErrorBreakpointResolution2.GetBreakpointType()");
            pBpType[0] = m_breakpointType;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Builds the info on the first call from that call's dwFields and keeps it. Later calls
        /// return the same struct whatever fields they ask for, so a field left out the first time
        /// stays missing.
        /// </summary>
        int IDebugErrorBreakpointResolution2.GetResolutionInfo(enum_BPERESI_FIELDS dwFields, BP_ERROR_RESOLUTION_INFO[] pErrorResolutionInfo)
        {
            Trace.WriteLine("**IDebugErrorBreakpointResolution2.GetResolutionInfo()");
            if (m_info == null)
            {
                m_info = new BP_ERROR_RESOLUTION_INFO[1];
                // Starts with no fields set, so the flags end up listing exactly the fields that
                // were both requested and filled below.
                m_info[0].dwFields = 0;

                if ((dwFields & enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION) != 0)
                {
                    m_info[0].bpResLocation = m_location;
                    m_info[0].dwFields |= enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION;
                }
                if ((dwFields & enum_BPERESI_FIELDS.BPERESI_PROGRAM) != 0)
                {
                    m_info[0].pProgram = m_program;
                    m_info[0].dwFields |= enum_BPERESI_FIELDS.BPERESI_PROGRAM;
                }
                if ((dwFields & enum_BPERESI_FIELDS.BPERESI_THREAD) != 0)
                {
                    m_info[0].pThread = m_thread;
                    m_info[0].dwFields |= enum_BPERESI_FIELDS.BPERESI_THREAD;
                }
                if ((dwFields & enum_BPERESI_FIELDS.BPERESI_MSG) != 0)
                {
                    m_info[0].bstrMessage = m_message;
                    m_info[0].dwFields |= enum_BPERESI_FIELDS.BPERESI_MSG;
                }
                if ((dwFields & enum_BPERESI_FIELDS.BPERESI_TYPE) != 0)
                {
                    m_info[0].dwType = m_errorType;
                    m_info[0].dwFields |= enum_BPERESI_FIELDS.BPERESI_TYPE;
                }
            }
            // Copies the kept struct into the first element of the caller's array, which must hold
            // at least one element.
            pErrorResolutionInfo[0] = m_info[0];
            return VSConstants.S_OK;
        }
    }

}
