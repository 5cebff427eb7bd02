/*
 * Represents one debugged executable as a debugger process that owns a single DebugProgram node.
 * Attaching through IDebugProcessEx2 sets the attached flag, raises an Attaching event and calls
 * LaunchAsynch(true). LaunchAsynch subscribes ResetBreakPoints to the target's ResetBp event and
 * queues Launcher on the thread pool. Launcher prepares the port's target and launches the
 * executable. If the launch fails, the program node is terminated. A successful suspended launch
 * posts FinishLaunch to the main-thread dispatcher, which marks the process running and raises
 * Started. Process ids, names and info fields are derived from the executable's FileInfo and a
 * per-instance counter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils.Internal;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Debugger.Interop.UnmanagedPDM;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	public class DebugProcess: IDebugProcess2, IDebugProcessEx2
	{
		/// <summary>
		/// Shared base for the events raised through the port; it reports no attributes.
		/// </summary>
		internal class DebugPortEvent : IDebugEvent2
		{
			public int GetAttributes(out uint pdwAttrib)
			{
				Trace.WriteLine("**DebugPortEvent.GetAttributes()");
				pdwAttrib = 0;
				return NativeMethods.S_OK;
			}
		}

		internal class DebugPortEventProcessCreate : DebugPortEvent, IDebugProcessCreateEvent2
		{
			// this is the IID of the unmanaged IDebugProcessCreateEvent2
			private Guid iid = new Guid("bac3780f-04da-4726-901c-ba6a4633e1ca");
		}

		/// <summary>
		/// AddImplicitProgramNodes pairs an instance of this class with a GUID built from the same
		/// string as this field.
		/// </summary>
		internal class DebugPortEventProgramCreate : DebugPortEvent, IDebugProgramCreateEvent2
		{
			// this is the IID of the unmanaged IDebugProgramCreateEvent2
			private Guid iid = new Guid("96cd11ee-ecd4-4e89-957e-b5d496fc4139");
		}
		

		private readonly DebugPort m_port;
		public readonly FileInfo m_executableFile;
		private readonly DateTime m_timeCreated;
		private readonly Guid m_processId;
		private string m_sessionName;
		private readonly DebugProgram[] m_programNodes;
		/// <summary>
		/// Static counter shared by all instances; each constructor takes the next value (0, 1, 2,
		/// …), and that value serves as the trace tag, the reported process id and the target's
		/// debuggedProcessId.
		/// </summary>
		private static int debugInstanceNo = 0;
		private int instanceNo = 0;
		/// <summary>
		/// 1 while attached, 0 otherwise; set only by the IDebugProcessEx2 Attach and Detach
		/// methods.
		/// </summary>
		public int m_isAttached = 0;
		private bool m_isRunning= false;
		/// <summary>
		/// Static and increased on every GetInfo call that asks for a session id, so successive
		/// queries get 0, 1, 2 and so on.
		/// </summary>
		private static uint nSessionId;
		private DebugTarget launchTarget;
		
		public bool TestMode { get; set; }
		
		public  DebugPort Port
		{
			get { return m_port; }
		}

		public bool IsRunning
		{
			get { return m_isRunning; }
			set { m_isRunning = value; }
		}
		
		public DebugProcess(DebugPort port, string executableFile)
		{
			instanceNo = debugInstanceNo++;
			Trace.WriteLine("**DebugProcess" + instanceNo + ".DebugProcess()");
			m_port = port;
			m_executableFile = new FileInfo(executableFile);
			m_timeCreated = DateTime.Now;
			m_processId = Guid.NewGuid();
			m_sessionName = "AVR Debugging";
			m_isAttached = 0;
			m_isRunning = false;
			// Exactly one program node is created; the myProgram property reads and writes index 0
			// of this array.
			m_programNodes = new[] {new DebugProgram(this, m_executableFile)};
		}

		~DebugProcess()
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".~DebugProcess()");	
		}	
		
#region IDebugProcess2 Members
		int IDebugProcess2.Attach(IDebugEventCallback2 pCallback, Guid[] rgguidSpecificEngines, uint celtSpecificEngines, int[] rghrEngineAttach)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".Attach() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		int IDebugProcess2.CanDetach()
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".CanDetach() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		int IDebugProcess2.CauseBreak()
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".CauseBreak() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		int IDebugProcess2.Detach()
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".Detach() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		int IDebugProcess2.EnumPrograms(out IEnumDebugPrograms2 ppEnum)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".EnumPrograms()");	
			ppEnum = new DebugProgramEnum(m_programNodes);
			return NativeMethods.S_OK;
		}
		
		int IDebugProcess2.EnumThreads(out IEnumDebugThreads2 ppEnum)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".EnumThreads() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		int IDebugProcess2.GetAttachedSessionName(out string pbstrSessionName)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".GetAttachedSessionName()");
			pbstrSessionName = m_sessionName;
			return NativeMethods.S_OK;
		}

		int IDebugProcess2.GetInfo(enum_PROCESS_INFO_FIELDS Fields, PROCESS_INFO[] pProcessInfo)
		{
			// Only the requested fields are filled, and Fields is echoed back unchanged;
			// pProcessInfo must have an element 0.
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_FILE_NAME))
			{
				pProcessInfo[0].bstrFileName = m_executableFile.ToString();
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_BASE_NAME))
			{
				pProcessInfo[0].bstrBaseName = m_executableFile.Name;
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_TITLE)) 
			{
				pProcessInfo[0].bstrTitle = "(" + Resources.ProcessTitle + ") - " + m_executableFile.Name;
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_PROCESS_ID))
			{
				pProcessInfo[0].ProcessId.ProcessIdType = 0;
				pProcessInfo[0].ProcessId.dwProcessId = (uint)instanceNo;
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_SESSION_ID))
			{
				pProcessInfo[0].dwSessionId = nSessionId++;
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_ATTACHED_SESSION_NAME))
			{
				pProcessInfo[0].bstrAttachedSessionName = m_sessionName;
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_CREATION_TIME))
			{
				// The 64-bit file time is split in two: 0x01D0000012345678 gives high 0x01D00000
				// and low 0x12345678.
				long creationTime = m_timeCreated.ToFileTimeUtc();
				pProcessInfo[0].CreationTime.dwHighDateTime = (uint)(creationTime >> 32);
				pProcessInfo[0].CreationTime.dwLowDateTime = (uint)(creationTime & 0xffffffff);
			}
			
			if (Fields.HasFlag(enum_PROCESS_INFO_FIELDS.PIF_FLAGS))
			{
				pProcessInfo[0].Flags = 0;
				if (m_isAttached == 1)
				{
					pProcessInfo[0].Flags |= enum_PROCESS_INFO_FLAGS.PIFLAG_DEBUGGER_ATTACHED;
				}
				// Reads the port's current target, so that target must exist whenever flags are
				// requested.
				if (m_port.Target.targetIsStopped)
				{
					pProcessInfo[0].Flags |= enum_PROCESS_INFO_FLAGS.PIFLAG_PROCESS_STOPPED;
				}
				if (m_isRunning)
				{
					pProcessInfo[0].Flags |= enum_PROCESS_INFO_FLAGS.PIFLAG_PROCESS_RUNNING;
				}
			}
			
			pProcessInfo[0].Fields = Fields;
			return NativeMethods.S_OK;
		}
		
		int IDebugProcess2.GetName(enum_GETNAME_TYPE gnType, out string pbstrName)
		{
			switch (gnType)
			{
				// GN_NAME and GN_BASENAME both give only the file name, GN_FILENAME gives the
				// path, and any other kind throws.
				case enum_GETNAME_TYPE.GN_NAME:
					pbstrName = m_executableFile.Name;
					break;
				case enum_GETNAME_TYPE.GN_FILENAME:
					pbstrName = m_executableFile.ToString();
					break;
				case enum_GETNAME_TYPE.GN_BASENAME:
					pbstrName = m_executableFile.Name;
					break;
				case enum_GETNAME_TYPE.GN_TITLE:
					pbstrName = m_executableFile.Name + " debugging";
					break;
				default:
					Trace.WriteLine("**DebugProcess" + instanceNo + ".GetName() throw exception for " + gnType);
					throw new NotImplementedException();
			}
			return NativeMethods.S_OK;
		}
		
		int IDebugProcess2.GetPhysicalProcessId(AD_PROCESS_ID[] pProcessId)
		{
			pProcessId[0].ProcessIdType = 0;
			// Same value as the PIF_PROCESS_ID field in GetInfo, so both views agree.
			pProcessId[0].dwProcessId = (uint)instanceNo;
			return NativeMethods.S_OK;
		}
		
		int IDebugProcess2.GetPort(out IDebugPort2 ppPort)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".GetPort()");
			ppPort = m_port;
			return NativeMethods.S_OK;
		}
		
		int IDebugProcess2.GetProcessId(out Guid pguidProcessId)
		{
			pguidProcessId = m_processId;
			return NativeMethods.S_OK;
		}
		
		int IDebugProcess2.GetServer(out IDebugCoreServer2 ppServer)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".GetServer() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		int IDebugProcess2.Terminate()
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + ".Terminate() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
#endregion

#region IDebugProcessEx2 Members
		int IDebugProcessEx2.AddImplicitProgramNodes(ref Guid guidLaunchingEngine, Guid[] rgguidSpecificEngines, uint celtSpecificEngines)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + "Ex2.AddImplicitProgramNodes()");
			 // Only an attached process announces its program node, sending the supplier's server,
			 // the port, this process and the program through the port's event connection point.
			 if (m_isAttached == 1)
			 {
			 	Guid EventGuid = new Guid("96cd11ee-ecd4-4e89-957e-b5d496fc4139");
				m_port.PortEventsCP.Event(m_port.PortSupplier.Server, m_port, this, myProgram, new DebugPortEventProgramCreate(), ref EventGuid);
			 }
			return NativeMethods.S_OK;
		}
#endregion
		
		private void Launcher(object param)
		{
			// Runs on a thread-pool thread; the parameter is the one-element array packed by
			// LaunchAsynch, holding the suspended flag.
			object[] localP = param as object[];
			bool suspended = (bool)localP[0];
			
			IStatus status;
			// The pack path stays empty when the pack service or its device manager is absent.
			string packDir = string.Empty;
			if (ATServiceProvider.PackService != null && ATServiceProvider.PackService.DeviceManager != null)
			{
				packDir = ATServiceProvider.PackService.DeviceManager.GetPackPath(m_port.Target.Device.Name);
			}
			
			launchTarget = m_port.Target;
			launchTarget.debuggedProcessId = instanceNo;
			this.Port.Target.AddressOfEntryPoint = 0x1FFFFFFFFUL;
		
			// The static flag is consumed by one launch only: that launch becomes an attach and
			// the flag is cleared.
			if (PythonScript.nextLaunchIsAnAttach)
			{
				launchTarget.SetIsAttaching();
				PythonScript.nextLaunchIsAnAttach = false;
			}	
			
			// Listeners are registered before launching so that events from a suspended start
			// reach the program.
			if (suspended)
			{
				myProgram.RegisterEventListeners();
			}
			
			// A launch counts as failed if the call returns false or the status is null or not OK;
			// the dialog is shown only when a status exists.
			if (!launchTarget.LaunchSuspended(m_executableFile.FullName, packDir, suspended, suspended, out status, false, false)
				|| (status == null || !status.IsOk()))
			{
				if (status != null)
				{
					DebugPort.DisplayLaunchFailDialog(status);
				}
				
				myProgram.ReallyTerminateAfterLaunchFinished();
				launchTarget = null;
				return;
			}
			// A successful launch that was not suspended is not kept for debugging: the port's
			// target is deleted and no Started event is raised.
			if (!suspended)
			{
				launchTarget = null;
				Port.DelDebugTarget();
				return;
			}
			// BeginInvoke does not wait, so the running flag and the Started event are set later
			// on the dispatcher's thread.
			TargetService.MainThreadDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => FinishLaunch(null)));
			return;
		}
		
		
		private DebugProgram myProgram
		{
			set
			{
				m_programNodes[0] = value;
			}
			get
			{
				return m_programNodes[0];
			}
		}
		
		private void FinishLaunch(object ignoreMe) // Gets called when User-Code starts Execution
		{
			m_isRunning = true;
			ISupportsRaisingStudioEvents raiser = ATServiceProvider.EventsService as ISupportsRaisingStudioEvents;
			if(raiser!= null)
			{
				raiser.RaiseDebugActionChanged(new DebugEventArgs(string.Empty, DebugAction.Started));
			}
		}
		
		private void ResetBreakPoints()
		{
			// Called when the target raises ResetBp; it binds the breakpoints recorded during the
			// launch, then the data breakpoints.
			DebugEngine aDebugEngine = myProgram.DebugEngine;
			
			if (aDebugEngine.bpsSetWhileLaunching != null)
			{
				// Locks on the engine so the pending list is not bound and cleared by two threads
				// at once.
				lock (aDebugEngine)
				{
					DebugTarget capturedTarget = m_port.Target;
					
					foreach (DebugPendingBreakpoint aDPBP in aDebugEngine.bpsSetWhileLaunching)
					{
						// Returning early leaves the pending list non-null, so the breakpoints not
						// yet bound remain recorded.
						if ((capturedTarget == null) || capturedTarget.TerminateProcessOnReturn)
						{
							// if target is disconnected while breakpoints are still being set
							return;
						}
						
						aDPBP.ReallyBind();
					}
					
					aDebugEngine.bpsSetWhileLaunching = null;
					if ((capturedTarget == null) || capturedTarget.TerminateProcessOnReturn)
					{
						// if target is disconnected while breakpoints are still being set
						return;
					}
					
					DebugProcess.BindDataBreakpoints();
				}
			}
		}
		
		private static void BindDataBreakpoints()
		{
			ATServiceProvider.DataBreakpointService.BindAll();
		}
		
		public void LaunchAsynch(bool suspended)
		{
			// Each call adds another subscription to ResetBp.
			m_port.Target.ResetBp += ResetBreakPoints;
			
			ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Launcher), new Object[1] { suspended });
		}
		
		int IDebugProcessEx2.Attach(IDebugSession2 pSession)
		{
			Trace.WriteLine("**DebugProcess" + instanceNo + "Ex2.Attach()");
			m_isAttached = 1;
			ISupportsRaisingStudioEvents raiser = ATServiceProvider.EventsService as ISupportsRaisingStudioEvents;
			if(raiser!= null)
			{
				raiser.RaiseDebugActionChanged(new DebugEventArgs(string.Empty, DebugAction.Attaching));
			}
			LaunchAsynch(true);
			return NativeMethods.S_OK;
		}
		public void TerminateProcess()
		{
			foreach (DebugProgram aProgram in m_programNodes)
			{
				// Only programs that have both an engine and an event callback are terminated.
				if (aProgram.DebugEngine !=null && aProgram.EventCallBack != null)
					aProgram.Terminate();
			}
		}

		int IDebugProcessEx2.Detach(IDebugSession2 pSession)
		{
			
			Trace.WriteLine("**DebugProcess" + instanceNo + ".Detach()");
			// Only the flag is cleared, so later AddImplicitProgramNodes calls send no event.
			m_isAttached = 0;
			return NativeMethods.S_OK;
		}
	}
}
