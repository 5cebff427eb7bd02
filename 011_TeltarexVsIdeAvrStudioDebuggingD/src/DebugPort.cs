/*
 * Presents one debug target to the Visual Studio debugger as a port that exposes at most one
 * process. The constructor takes the target's name as the port name, assigns a fresh GUID, keeps
 * the target's script interface and creates the port-event connection point. The debugger then
 * drives the process through this port: LaunchSuspended creates the DebugProcess held in
 * m_process, ResumeProcess starts it unless it is already attached, and TerminateProcess ends the
 * session and deletes the target. Subscribers reach port events through FindConnectionPoint, which
 * hands out the nested connection point that relays each Event call to every registered sink.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Diagnostics;
using Microsoft.VisualStudio.OLE.Interop;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.Utilities;
using ObvaFen.Services;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// Abstraction of a Port.  A port is a physical location where you connect
    /// to in order to get at a process.  A good example of a port is the serial,
    /// or COM, port on your computer.  You could choose to communicate with an
    /// external process (potentially on a remote machine) by selecting a serial
    /// port to communicate over.  An engine packages up the details of what a port
    /// is in real terms, and provides abstract access to the engines installed
    /// on top of ports.  The debugger displays Ports by showing what engines it has
    /// shared to the user in the Attach Dialog.
    /// </summary>
    public class DebugPort : IDebugPort2, IDebugPortEx2, IDebugPortNotify2, IDebugDefaultPort2, IConnectionPointContainer
    {
        #region Nested classes
        /// <summary>
        /// Keeps the sinks registered for IDebugPortEvents2 in a list, and each sink's cookie is
        /// its 1-based index in that list. For example, three Advise calls return cookies 1, 2 and
        /// 3. Unadvise(2) clears index 1 but keeps the list length, so a fourth Advise still
        /// returns cookie 4 and cookie 3 still points at the third sink.
        /// </summary>
        internal class DebugPortEvents2ConnectionPoint : IConnectionPoint
        {
            /// <summary>
            /// The port that created this connection point, handed back by
            /// GetConnectionPointContainer.
            /// </summary>
            private IConnectionPointContainer container;
            /// <summary>
            /// Slot order matches cookie order, and a slot holds null once its sink has been
            /// unadvised.
            /// </summary>
            private List<IDebugPortEvents2> sinks = new List<IDebugPortEvents2>();

            public DebugPortEvents2ConnectionPoint(IConnectionPointContainer container)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.DebugPortEvents2ConnectionPoint()");
                this.container = container;
            }

            #region IConnectionPoint Members

            /// <summary>
            /// Passes every argument unchanged, including riidEvent by reference, to each live sink
            /// in the order the sinks were advised.
            /// </summary>
            public void Event(IDebugCoreServer2 pServer, IDebugPort2 pPort, IDebugProcess2 pProcess,
                              IDebugProgram2 pProgram, IDebugEvent2 pEvent, ref Guid riidEvent)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.Event()");
                foreach (IDebugPortEvents2 sink in sinks)
                {
                    // Skips the slots that Unadvise has cleared.
                    if ((null != sink))
                    {
                        sink.Event(pServer, pPort, pProcess, pProgram, pEvent, ref riidEvent);
                    }
                }
            }

            /// <summary>
            /// Accepts only objects that implement IDebugPortEvents2. Any other object, or null,
            /// throws ArgumentException and no cookie is issued.
            /// </summary>
            public void Advise(object pUnkSink, out uint pdwCookie)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.Advise()");
                IDebugPortEvents2 sink = pUnkSink as IDebugPortEvents2;
                if (null != sink)
                {
                    sinks.Add(sink);
                    // The new count equals the 1-based position of the sink just added, and
                    // Unadvise relies on that.
                    pdwCookie = (uint)(sinks.Count);
                }
                else
                {
                    throw new System.ArgumentException();
                }
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.EnumConnections()");
                throw new System.NotImplementedException();
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.GetConnectionInterface()");
                // This is the same GUID that FindConnectionPoint on the container matches against.
                pIID = typeof(IDebugPortEvents2).GUID;
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.GetConnectionPointContainer()");
                ppCPC = container;
            }

            public void Unadvise(uint dwCookie)
            {
                Trace.WriteLine("**DebugPortEvents2ConnectionPoint.Unadvise()");
                // A cookie of 0 or a cookie past the list length is ignored without error, and
                // unadvising the same cookie twice only writes null again.
                if (0 < dwCookie && dwCookie <= sinks.Count)
                {
                    // The slot is set to null instead of being removed, so the indices behind
                    // later cookies do not shift.
                    sinks[(int)dwCookie - 1] = null;
                }
            }

            #endregion
        }
        #endregion

         /// <summary>
         /// Created once in the constructor, so the connection point lives as long as the port
         /// does.
         /// </summary>
         internal DebugPortEvents2ConnectionPoint PortEventsCP { get; private set; }

        private readonly string m_portName;
        /// <summary>
        /// Generated per instance, so two ports built for the same target still report different
        /// IDs.
        /// </summary>
        private readonly Guid m_portId;
        public DebugTarget Target
        {
            get
            {
                return m_target;
            }
        }
        /// <summary>
        /// Stays null until LaunchSuspended runs. EnumProcesses checks for that, but ResumeProcess
        /// and TerminateProcess read m_isAttached from it directly.
        /// </summary>
        private DebugProcess m_process;
        /// <summary>
        /// Asks the target's KnownTool to delete the target and then clears the field. A second
        /// call returns at once because the field is already null.
        /// </summary>
        public void DelDebugTarget()
        {
            if (m_target == null)
            {
                return;
            }
            Target.KnownTool.DeleteDebugTarget(m_target);
            m_target = null;
        }
        private DebugTarget m_target;
        public DebugPortSupplier PortSupplier;
        public DebuggerInterface scriptInterface;

        /// <summary>
        /// The target is dereferenced at once, so it must not be null. The port name is copied from
        /// it here and does not follow later changes to the target's name.
        /// </summary>
        public DebugPort(DebugPortSupplier portSupplier, DebugTarget target)
        {
            Trace.WriteLine("**DebugPort.DebugPort()");
            PortSupplier = portSupplier;
            m_portName = target.Name;
            m_portId = Guid.NewGuid();
            m_target = target;
            scriptInterface = target.ScriptInterface;
            target.FlushProxies();
            PortEventsCP = new DebugPortEvents2ConnectionPoint(this);
        }

        ~DebugPort()
        {
            Trace.WriteLine("**DebugPort.~DebugPort()");
        }

        #region Port Methods

        #region IDebugPort2 Members

        //---------------------------------------------------------------------------
        // IDebugPort2::EnumProcesses
        //
        // This method gets the list of processes exposed by a port.
        //
        // Processes can be represented by the IDebugProcess2 or IDebugDefaultPort2
        // interfaces.  IDebugDefaultPort2 allows for basic implementation as it can enumerate
        // the components in the process.  This is useful if your debugger doesn't care
        // about the processes running on a system.
        //---------------------------------------------------------------------------
        int IDebugPort2.EnumProcesses(out IEnumDebugProcesses2 ppEnum)
        {
            Trace.WriteLine("**DebugPort.EnumProcesses()");
            // When no process has been launched on this port yet, this returns S_FALSE with a null
            // enumerator instead of an empty list.
            if (m_process == null)
            {
                ppEnum = null;
                return VSConstants.S_FALSE;
            }
            // The enumerator always wraps exactly one entry, the process created by
            // LaunchSuspended.
            IDebugProcess2[] rgelt = new IDebugProcess2[1];
            rgelt[0] = m_process;
            ppEnum = new DebugProcessEnum(rgelt);
            return VSConstants.S_OK;
        }

        //---------------------------------------------------------------------------
        // This method returns an ID that uniquely identifies a port.
        //---------------------------------------------------------------------------
        int IDebugPort2.GetPortId(out Guid pguidPort)
        {
            // Returns the GUID fixed at construction, so every call on this port gives the same
            // value.
            pguidPort = m_portId;
            return VSConstants.S_OK;
        }

        //---------------------------------------------------------------------------
        // This method is the oposite of IDebugPortSupplier::GetPort. Given a port,
        // it returns the name of the port.  This is most commonly used with the
        // attach UI.
        //---------------------------------------------------------------------------
        int IDebugPort2.GetPortName(out string pbstrName)
        {
            Trace.WriteLine("**DebugPort.GetPortName()");
            pbstrName = m_portName;
            return VSConstants.S_OK;
        }

        //---------------------------------------------------------------------------
        // This method gets the port request object used to create this port.  The
        // port request object describes the target for the port.
        //---------------------------------------------------------------------------
        int IDebugPort2.GetPortRequest(out IDebugPortRequest2 ppRequest)
        {
            Trace.WriteLine("**IDebugPort2.GetPortRequest() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        //---------------------------------------------------------------------------
        // Return the port supplier - basically a factory for ports
        //---------------------------------------------------------------------------
        int IDebugPort2.GetPortSupplier(out IDebugPortSupplier2 ppSupplier)
        {
            Trace.WriteLine("**IDebugPort2.GetPortSupplier()");
            // Returns the supplier passed to the constructor and reports S_OK even when it is
            // null. In that case only the trace line below records it.
            ppSupplier = PortSupplier;
            if (PortSupplier == null)
            {
                Trace.WriteLine("**IDebugPort2.GetPortSupplier() - WARNING, port supplier = null");
            }
            return VSConstants.S_OK;
        }

        //---------------------------------------------------------------------------
        // This method is the opposite of IDebugPortSupplier::GetProcess.  Given a
        // process on a port, it returns the process ID.
        //---------------------------------------------------------------------------
        int IDebugPort2.GetProcess(AD_PROCESS_ID ProcessId, out IDebugProcess2 ppProcess)
        {
            Trace.WriteLine("**IDebugPort2.GetProcess() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        #endregion

        #region IDebugPortEx2 Members

        int IDebugPortEx2.CanTerminateProcess(IDebugProcess2 pPortProcess)
        {
            Trace.WriteLine("**IDebugPortEx2.CanTerminateProcess()");
            // Reports S_OK for any process argument without inspecting it.
            return VSConstants.S_OK;
        }

        int IDebugPortEx2.GetPortProcessId(out uint pdwProcessId)
        {
            Trace.WriteLine("**IDebugPortEx2.GetPortProcessId() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugPortEx2.GetProgram(IDebugProgramNode2 pProgramNode, out IDebugProgram2 ppProgram)
        {
            Trace.WriteLine("**IDebugPortEx2.GetProgram() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugPortEx2.LaunchSuspended(string pszExe, string pszArgs, string pszDir, string bstrEnv,
                                          uint hStdInput, uint hStdOutput, uint hStdError,
                                          out IDebugProcess2 ppPortProcess)
        {
            Trace.WriteLine("**IDebugPortEx2.LaunchSuspended()");
            // Builds the DebugProcess from this port and the executable path. The same object is
            // stored in m_process and returned, and it replaces any process launched earlier on
            // this port.
            ppPortProcess = m_process = new DebugProcess(this, pszExe);
            return VSConstants.S_OK;
        }

        int IDebugPortEx2.ResumeProcess(IDebugProcess2 pPortProcess)
        {
            Trace.WriteLine("**IDebugPortEx2.ResumeProcess()");
            // An m_isAttached value of 0 starts the process asynchronously with false. Any other
            // value leaves the process as it is, and S_OK is returned either way.
            if (m_process.m_isAttached == 0)
            {
                m_process.LaunchAsynch(false);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Joins the general and device-error resource messages with a newline, sets the dialog
        /// title, and reports the status through the status service so the user sees it
        /// interactively.
        /// </summary>
        public static void DisplayLaunchFailDialog(IStatus launchFailedStatus)
        {
            launchFailedStatus.UserMessage = Resources.LaunchFailedMessageGeneral + "\n" + Resources.LaunchFailedMessageDeviceError;
            launchFailedStatus.InteractiveMessageTitle = Resources.LaunchFailedMessageTitle;
            ATServiceProvider.StatusService.ReportStatusInteractive(launchFailedStatus);
        }

        int IDebugPortEx2.TerminateProcess(IDebugProcess2 pPortProcess)
        {
            // When m_isAttached is 1, this path ends the target's debug session, marks the passed
            // process as not running and deletes the target. The cast on the next line requires
            // pPortProcess to be a DebugProcess.
            if (m_process.m_isAttached == 1)
            {
                m_target.TerminateDebugSession();
                ((DebugProcess)pPortProcess).IsRunning = false;
                // After this call m_target is null, so Target returns null and a later
                // DelDebugTarget does nothing.
                DelDebugTarget();
                Trace.WriteLine("**IDebugPortEx2.TerminateProcess()- ok");
                return VSConstants.S_OK;
            }

            // A process that is not attached still has its target deleted, but the method reports
            // S_FALSE instead of S_OK.
            DelDebugTarget();
            Trace.WriteLine("**IDebugPortEx2.TerminateProcess()- false");
            return VSConstants.S_FALSE;
        }

        #endregion

        #region IDebugPortNotify2 Members

        int IDebugPortNotify2.AddProgramNode(IDebugProgramNode2 pProgramNode)
        {
            Trace.WriteLine("**IDebugPortNotify2.AddProgramNode() - NOT IMPLEMENTED");
            // The program node is not stored, and S_FALSE is returned.
            return VSConstants.S_FALSE;
        }

        int IDebugPortNotify2.RemoveProgramNode(IDebugProgramNode2 pProgramNode)
        {
            Trace.WriteLine("**IDebugPortNotify2.RemoveProgramNode() - NOT IMPLEMENTED");
            // Nothing is removed here either, and S_FALSE is returned.
            return VSConstants.S_FALSE;
        }

        #endregion

        #region IDebugDefaultPort2 Members

        int IDebugDefaultPort2.EnumProcesses(out IEnumDebugProcesses2 ppEnum)
        {
            Trace.WriteLine("**IDebugDefaultPort2.EnumProcesses()  - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.GetPortId(out Guid pguidPort)
        {
            Trace.WriteLine("**IDebugDefaultPort2.GetPortId() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.GetPortName(out string pbstrName)
        {
            // Reads the target's current name, while IDebugPort2.GetPortName returns the copy
            // taken at construction. This also dereferences m_target, which DelDebugTarget sets to
            // null.
            pbstrName = m_target.Name;
            return VSConstants.S_OK;
        }

        int IDebugDefaultPort2.GetPortNotify(out IDebugPortNotify2 ppPortNotify)
        {
            Trace.WriteLine("**IDebugDefaultPort2.GetPortNotify() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.GetPortRequest(out IDebugPortRequest2 ppRequest)
        {
            Trace.WriteLine("**IDebugDefaultPort2.GetPortRequest() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.GetPortSupplier(out IDebugPortSupplier2 ppSupplier)
        {
            Trace.WriteLine("**IDebugDefaultPort2.GetPortSupplier() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.GetProcess(AD_PROCESS_ID ProcessId, out IDebugProcess2 ppProcess)
        {
            Trace.WriteLine("**IDebugDefaultPort2.GetProcess() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.GetServer(out IDebugCoreServer3 ppServer)
        {
            Trace.WriteLine("**IDebugDefaultPort2.GetServer() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        int IDebugDefaultPort2.QueryIsLocal()
        {
            Trace.WriteLine("**IDebugDefaultPort2.QueryIsLocal() - NOT IMPLEMENTED");
            throw new System.NotImplementedException();
        }

        #endregion

        #endregion

        #region IConnectionPointContainer Members

        void IConnectionPointContainer.EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            Trace.WriteLine("**DebugPort.EnumConnectionPoints()");
            throw new System.NotImplementedException();
        }

        void IConnectionPointContainer.FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            Trace.WriteLine("**DebugPort.FindConnectionPoint()");
            ppCP = null;

            // Only IDebugPortEvents2 is served. For any other interface ID, ppCP has already been
            // set to null and NotImplementedException is thrown.
            if (riid == typeof(IDebugPortEvents2).GUID)
            {
                ppCP = PortEventsCP;
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }
        #endregion
    }
}
