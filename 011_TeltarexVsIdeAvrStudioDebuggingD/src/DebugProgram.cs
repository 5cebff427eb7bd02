/*
 * Implements the Visual Studio debug program object for one embedded target, reached through
 * m_process.Port.Target, with exactly one thread and one module. Run-control requests from the
 * debugger (Continue, Step, CauseBreak, Stop, Terminate) are forwarded to that target.
 * RegisterEventListeners must run first so that the target's halt and running notifications reach
 * TargetBreakedEvent and TargetRunningEvent. TargetBreakedEvent then decides which debug event to
 * send through m_eventCallback: load and entry point, breakpoint, data breakpoint, stop-complete
 * or plain break. The pending-break flag, the stop and swallowed-continue counters, the
 * entry-point detector, and the target's NextResumeBehaviour and targetIsStopped are shared
 * between the request methods and the event handlers. These shared values carry the run-control
 * state from one call or event to the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows;
using System.Collections.Generic;

using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using ObvaFen.Services;
using ObvaFen;
using SystemStates = Teltarex.AVRStudio.Internal.SystemStates;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.DataBreakpointService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Utils.Internal;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// Every enumerator and every debug event sent by this class uses index 0 of m_threads and
    /// m_modules, the single thread and module created in the constructor.
    /// </summary>
    public class DebugProgram : IDebugProgram2, IDebugEngineProgram2
    {
        /// <summary>
        /// Set only by the constructor. All run control, listener registration and teardown go
        /// through its Port.Target.
        /// </summary>
        DebugProcess m_process;
        DebugEngine m_engine;
        /// <summary>
        /// The constructor leaves this null; it is assigned through EventCallBack, and every Send
        /// call in this class passes it.
        /// </summary>
        IDebugEventCallback2 m_eventCallback;
        FileInfo m_executableFile;
        public DebugThread[] m_threads;
        public DebugModule[] m_modules;
        /// <summary>
        /// Set by CauseBreak when a break is requested before the process is running.
        /// HandleFirstSuspendEventOnLaunch and Continue read it, and Continue clears it after
        /// sending a Break event instead of resuming.
        /// </summary>
        public bool m_breakDuringLaunch;
        /// <summary>
        /// A new GUID per instance, returned unchanged by GetProgramId.
        /// </summary>
        Guid m_programId;

        public DebugProcess Process
        {
            get
            {
                return m_process;
            }
        }

        public DebugEngine DebugEngine
        {
            get
            {
                return m_engine;
            }
            set
            {
                m_engine = value;
            }
        }

        public IDebugEventCallback2 EventCallBack
        {
            get
            {
                return m_eventCallback;
            }
            set
            {
                m_eventCallback = value;
            }
        }
        /// <summary>
        /// Compared with each 32-bit halted PC in TargetBreakedEvent to spot the stop at the entry
        /// point. Setting bit 32 (OR 0x100000000) keeps the low address bits but stops any match,
        /// and IgnoreBreakpointEvent clears that bit again. Values such as 0x1FFFFFFFF or
        /// 0x200000000 can never equal a 32-bit PC.
        /// </summary>
        public UInt64 m_detectAddressOfEntryPointOneshot;

        /// <summary>
        /// Created in RegisterEventListeners from a debughooks.py path; deregistered and set to
        /// null in UnregisterEventListeners.
        /// </summary>
        PythonScript.OldPythonDebugHooks projectDebugHooks;

        /// <summary>
        /// Incremented by each constructor call. instanceNo keeps the value before the increment,
        /// so the first program is number 0; within this class the number appears only in trace
        /// messages.
        /// </summary>
        static int debugInstanceNo = 0;
        public int instanceNo;

        /// <summary>
        /// True until the first halt after construction, which TargetBreakedEvent routes to
        /// HandleFirstSuspendEvent before clearing it.
        /// </summary>
        bool m_bVeryFirstEvent = true;

        public DebugProcess GetProcess()
        {
            return this.m_process;
        }


        /// <summary>
        /// Resets both source-changed flags, so the warning in CheckForChangedSource can appear
        /// once in this session. If the process, its port or its target is null, it returns early
        /// and leaves the process, executable, id, thread and module fields unset.
        /// </summary>
        public DebugProgram(DebugProcess process, FileInfo executableFile)
        {
            instanceNo = debugInstanceNo++;

            Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugProgram()");

            SystemStates.CodeEditorStates.DebugSourceCodeModifiedWariningMessageShown = false;
            SystemStates.CodeEditorStates.SourceCodeChangedDuringDebug = false;

            if (process == null || process.Port == null || process.Port.Target == null)
            {
                Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugProgram() called with invalid parameters");
                return;
            }

            m_process = process;
            m_executableFile = executableFile;

            m_programId = Guid.NewGuid();
            m_eventCallback = null;

            m_threads = new DebugThread[1];
            // The thread id is 0 and its name comes from the executable's file name, e.g. "Main
            // thread (app.elf)" for app.elf.
            m_threads[0] = new DebugThread(this, "Main thread (" + m_executableFile.Name + ")", 0);

            m_modules = new DebugModule[1];
            m_modules[0] = new DebugModule(this, m_executableFile);

            m_breakDuringLaunch = false;

        }

        /// <summary>
        /// Accepts the request with S_OK and does nothing beyond tracing; the same holds for the
        /// expression-evaluation watch below.
        /// </summary>
        int IDebugEngineProgram2.WatchForThreadStep(IDebugProgram2 pOriginatingProgram, uint dwTid, int fWatch, uint dwFrame)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugEngineProgram2.WatchForThreadStep()");
            return VSConstants.S_OK;
        }

        int IDebugEngineProgram2.WatchForExpressionEvaluationOnThread(IDebugProgram2 pOriginatingProgram, uint dwTid, uint dwEvalFlags, IDebugEventCallback2 pExprCallback, int fWatch)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugEngineProgram2.WatchForExpressionEvaluationOnThread()");
            return VSConstants.S_OK;
        }

        ~DebugProgram()
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".~DebugProgram()");
        }

        /// <summary>
        /// Returns S_OK without storing pCallback; events go to the callback assigned through
        /// EventCallBack.
        /// </summary>
        int IDebugProgram2.Attach(IDebugEventCallback2 pCallback)
        {
            Trace.WriteLine("**IDebugProgram2.Attach() - NOT IMPLEMENTED NEVER CALLED");
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Always allows detaching, and Detach tears the session down through Terminate.
        /// </summary>
        int IDebugProgram2.CanDetach()
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Stop returns this value on every path instead of S_OK.
        /// </summary>
        public const int S_ASYNC_STOP = 0x40B02;
        /// <summary>
        /// Counts Continue calls that were swallowed because a break was still pending. Each later
        /// halt uses up one count in TargetBreakedEvent by calling Continue again, so the target
        /// does not stay stopped after the user already continued. Stop decrements it, and an
        /// entry-point halt resets it to 0.
        /// </summary>
        private int mContinueIssuedWhilePendingBreak = 0;
        /// <summary>
        /// Counts Stop calls since the last halt. A nonzero value makes the next ordinary halt send
        /// DebugStopComplete and reset the count to 0.
        /// </summary>
        private int mStopIssued = 0;
        /// <summary>
        /// Set when the user chooses to stop debugging in CheckForChangedSource. Continue and Step
        /// then return S_OK without touching the target.
        /// </summary>
        private bool m_terminatedOnSourceChange = false;

        /// <summary>
        /// True from a break, stop or teardown request until a halt is handled. While it is set,
        /// Continue is swallowed, the halt reason becomes "Suspended", and IgnoreBreakpointEvent
        /// does not consult the hooks.
        /// </summary>
        private bool m_bBreakRequested = false;

        /// <summary>
        /// A second Stop while a break is pending only counts itself and returns. The first Stop
        /// sets the pending flag and cancels one swallowed Continue, if any. It asks the target to
        /// break only when the target is running and its next resume behaviour is neither Go nor
        /// BreakDuringLaunch; otherwise only the pending flag is set.
        /// </summary>
        int IDebugEngineProgram2.Stop()
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugEngineProgram.Stop()");

            mStopIssued++;

            if (m_bBreakRequested == true)
            {
                Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugEngineProgram.Stop() return since break already requested " + this.mContinueIssuedWhilePendingBreak);
                return S_ASYNC_STOP;
            }
            m_bBreakRequested = true;
            if (this.mContinueIssuedWhilePendingBreak > 0)
            {
                Trace.WriteLine("**DebugProgram" + instanceNo + ".DebugEngineProgram.Stop().DecrementingmContinueIssuedWhilePendingBreak " + this.mContinueIssuedWhilePendingBreak);
                this.mContinueIssuedWhilePendingBreak--;
            }

            if (m_process.IsRunning &&
            m_process.Port.Target.NextResumeBehaviour != DebugTarget.ResumeBehaviour.Go &&
            m_process.Port.Target.NextResumeBehaviour != DebugTarget.ResumeBehaviour.BreakDuringLaunch)
            {
                ((IDebugProgram2)this).CauseBreak();
            }
            return S_ASYNC_STOP;
        }

        int IDebugProgram2.CauseBreak()
        {
            // An already stopped target needs no interrupt, so both the pending flag and the stop
            // counter are cleared and S_OK is returned.
            if (m_process.Port.Target.targetIsStopped)
            {
                m_bBreakRequested = false;
                mStopIssued = 0;
                Trace.WriteLine("**DebugProgram" + instanceNo + ".CauseBreak() - no-op since target is already stopped");
                return VSConstants.S_OK;
            }

            Trace.WriteLine("**DebugProgram" + instanceNo + ".CauseBreak() ");

            m_bBreakRequested = true;

            // Before the process runs there is nothing to suspend. The request is recorded in
            // m_breakDuringLaunch and acted on by HandleFirstSuspendEventOnLaunch and Continue.
            if (!m_process.IsRunning)
            {
                m_breakDuringLaunch = true;
                return VSConstants.S_OK;
            }

            IStatus error;
            // A successful suspend leaves m_bBreakRequested set; the halt that follows clears it
            // in TargetBreakedEvent.
            if (m_process.Port.Target.Suspend(out error))
            {
                return VSConstants.S_OK;
            }
            else if (error != null && !error.Message.Contains("Already suspended"))
            {
                // Failures other than "Already suspended" are shown through the status service. An
                // "Already suspended" failure is only traced, and S_FALSE is returned either way.
                ATServiceProvider.StatusService.ReportStatus(error);
                return VSConstants.S_FALSE;
            }

            if (error != null)
            {
                Trace.WriteLine(error.ToString());
            }

            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Runs the source-changed check first, since the user may end the session from that
        /// dialog; in that case nothing is resumed.
        /// </summary>
        public int Continue(IDebugThread2 pThread)
        {
			CheckForChangedSource();
            if (m_terminatedOnSourceChange)
                return VSConstants.S_OK;
            // Marks the target as running before any branch, including the swallowed one.
            // TargetRunningEvent relies on this flag to tell this resume apart.
            m_process.Port.Target.targetIsStopped = false;
            // A Continue that arrives while a break is pending is not forwarded. It drops the
            // request and counts itself, so that TargetBreakedEvent resumes automatically when the
            // pending halt arrives.
            if (m_bBreakRequested)
            {
                mStopIssued = 0;
                m_bBreakRequested = false;
                mContinueIssuedWhilePendingBreak++;
                Trace.WriteLine("**DebugProgram" + instanceNo + ".Continue() skipped because of pending break was not fulfilled.");
                return VSConstants.S_OK;
            }

            // m_bBreakRequested is always false here, because the true case returned above. The
            // text is only a tag passed along with SDM_Continue.
            string msg = "**DebugProgram" + instanceNo + ".Continue " + this.mContinueIssuedWhilePendingBreak.ToString() + " " + this.m_bBreakRequested.ToString();

            // On a break requested before launch, or when the target has no entry point
            // (BreakDuringLaunch), the target is not resumed. Instead a Break or EntryPoint event
            // is sent, and later resumes use Resume.
            if (m_breakDuringLaunch == true || m_process.Port.Target.NextResumeBehaviour == DebugTarget.ResumeBehaviour.BreakDuringLaunch)
            {
                m_process.Port.Target.NextResumeBehaviour = DebugTarget.ResumeBehaviour.Resume;

                if (m_breakDuringLaunch)
                {
                    new DebugEventBreak(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
                }
                else
                {
                    new DebugEventEntryPoint(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
                }
                m_breakDuringLaunch = false;
                return VSConstants.S_OK;
            }

            IStatus error;
            // On failure, a returned error is reported interactively; S_FALSE is returned whether
            // or not an error came back.
            if (m_process.Port.Target.SDM_Continue(msg, out error))
            {
                return VSConstants.S_OK;
            }
            else if (error != null)
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(error);
            }

            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Detaching is handled exactly like terminating the session.
        /// </summary>
        int IDebugProgram2.Detach()
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".Detach() called");
            return Terminate();
        }

        /// <summary>
        /// Maps a document position to code contexts. When an object file is being debugged, the
        /// source path is first swapped for the mapped path. If the range or the file name cannot
        /// be read, or no line matches, an empty enumerator is returned with S_OK.
        /// </summary>
        int IDebugProgram2.EnumCodeContexts(IDebugDocumentPosition2 pDocPos, out IEnumDebugCodeContexts2 ppEnum)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".EnumCodeContexts()");

            string srcFilePath;
            TEXT_POSITION[] startPos = new TEXT_POSITION[1];
            TEXT_POSITION[] endPos = new TEXT_POSITION[1];

            bool gotRange = pDocPos.GetRange(startPos, endPos) == VSConstants.S_OK;
            bool gotFileName = pDocPos.GetFileName(out srcFilePath) == VSConstants.S_OK;

            string objSourceFilePath;
            if (gotFileName && ObjectFileDebugContext.IsDebuggingObjectFile && ObjectFileDebugContext.TryGetObjectSourceFilePath(srcFilePath, out objSourceFilePath))
            {
                srcFilePath = objSourceFilePath;
            }

            if (gotRange && gotFileName)
            {
                // search downwards from the given position
                IDebugCodeContext2[] cc = null;
                for (int line = 1; line < 7; line++)
                {
                    List<CodeLocation> addrs;
                    ((Target)Process.Port.Target).LineNumbersProxy.MapSourceCodeToAddresses(Process.Port.Target.ProcessesContextid, srcFilePath, (int)startPos[0].dwLine + line, (int)startPos[0].dwColumn, out addrs);
                    if (addrs != null && addrs.Count > 0)
                    {
                        cc = new IDebugCodeContext2[addrs.Count];

                        for (int i = 0; i < addrs.Count; i++)
                        {
                            // Each mapped address becomes its own code context, so a line with
                            // several addresses yields several contexts.
                            cc[i] = new DebugCodeContext((Target)Process.Port.Target, addrs[i].SAddr, "prog", 0, 0x20000);
                        }

                        break;
                    }
                }

                if (cc != null)
                {
                    ppEnum = new DebugCodeContextEnum(cc);
                    return VSConstants.S_OK;
                }
            }

            IDebugCodeContext2[] emptyArray = new IDebugCodeContext2[0];
            ppEnum = new DebugCodeContextEnum(emptyArray);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Offers no code paths. The safety context is the main thread's current PC.
        /// </summary>
        int IDebugProgram2.EnumCodePaths(string pszHint, IDebugCodeContext2 pStart, IDebugStackFrame2 pFrame, int fSource, out IEnumCodePaths2 ppEnum, out IDebugCodeContext2 ppSafety)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".EnumCodePaths()");

            CODE_PATH[] emptyArray = new CODE_PATH[0];
            ppSafety = new DebugCodeContext((Target)m_process.Port.Target, m_threads[0].GetPc(), "prog", 0, 0x20000);
            ppEnum = new DebugCodePathEnum(emptyArray);

            return VSConstants.S_OK;
        }

        int IDebugProgram2.EnumModules(out IEnumDebugModules2 ppEnum)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".EnumModules()");

            // Enumerates the single module created in the constructor; EnumThreads does the same
            // for the single thread.
            ppEnum = new DebugModuleEnum(m_modules);
            return VSConstants.S_OK;
        }

        int IDebugProgram2.EnumThreads(out IEnumDebugThreads2 ppEnum)
        {
            ppEnum = new DebugThreadEnum(m_threads);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Behaves exactly like Continue(null), including the source-changed check and the
        /// pending-break handling.
        /// </summary>
        public int Execute()
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".Execute()");
            return Continue(null);
        }

        /// <summary>
        /// Shows the modified-source warning at most once per session, and only after sources
        /// changed. The shown flag is set even when no dialog service is available.
        /// </summary>
        private void CheckForChangedSource()
        {
            if (!SystemStates.CodeEditorStates.DebugSourceCodeModifiedWariningMessageShown && SystemStates.CodeEditorStates.SourceCodeChangedDuringDebug)
            {
                var service = ATServiceProvider.DialogService;
                if (service != null)
                {
                    var options = new object[] { "Continue", "Stop debugging", "Restart (recompile)" };
                    object result = service.ShowDialog(null, Resources.DebugWariningSourceCodeModified, Branding.ProductName, options, DialogIcon.Warning);
                    // The result is compared with == on object, which compares references, so the
                    // dialog must return one of these same option objects. "Stop debugging"
                    // terminates and flags the program so that Continue and Step do nothing.
                    // "Restart" ends all debugging through the DTE object and starts debugging
                    // again. Any other result continues.
                    if (result == options[1])
                    {
                        m_terminatedOnSourceChange = true;
                        Terminate();
                    }
                    else if (result == options[2])
                    {
                        ((_DTE)PythonScript.dte).Debugger.TerminateAll();
                        ((_DTE)PythonScript.dte).ExecuteCommand("Debug.Start", "");
                    }
                }
                SystemStates.CodeEditorStates.DebugSourceCodeModifiedWariningMessageShown = true;
            }
        }

        int IDebugProgram2.GetDebugProperty(out IDebugProperty2 ppProperty)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".GetDebugProperty() - NOT IMPLEMENTED");
            ppProperty = null;
            // Not supported; ppProperty stays null and E_NOTIMPL is returned, as in GetENCUpdate
            // and WriteDump.
            return VSConstants.E_NOTIMPL;
        }

        int IDebugProgram2.GetDisassemblyStream(enum_DISASSEMBLY_STREAM_SCOPE dwScope, IDebugCodeContext2 pCodeContext, out IDebugDisassemblyStream2 ppDisassemblyStream)
        {
            DebugDisassemblyStream disassembly = new DebugDisassemblyStream(m_process.Port.Target);
            // The cast requires pCodeContext to be a DebugCodeContext from this engine; dwScope is
            // not used.
            disassembly.SetContext((DebugCodeContext)pCodeContext);
            ppDisassemblyStream = disassembly;
            return VSConstants.S_OK;
        }

        int IDebugProgram2.GetENCUpdate(out object ppUpdate)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".GetENCUpdate() - NOT IMPLEMENTED");
            ppUpdate = null;
            return VSConstants.E_NOTIMPL;
        }

        int IDebugProgram2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
        {
            pbstrEngine = "AVR Debugger";
            pguidEngine = new Guid("B5F6AD76-C394-40cf-A5A3-9815CEAA7C59"); //Engine guid value should match to registry value
            return VSConstants.S_OK;
        }

        int IDebugProgram2.GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".GetMemoryBytes()");

            // Each call builds a new memory context on the "data" space and wraps it; nothing is
            // kept between calls.
            DebugMemoryContext memoryContext = new DebugMemoryContext(m_process.Port.Target, 0, "data", 0, 0xffffffff);
            ppMemoryBytes = new DebugMemoryBytes(m_process.Port.Target, memoryContext);
            return VSConstants.S_OK;
        }


        int IDebugProgram2.GetName(out string pbstrName)
        {
            // The executable's file name without its directory; the same name appears in the main
            // thread's name.
            pbstrName = m_executableFile.Name;
            return VSConstants.S_OK;
        }

        int IDebugProgram2.GetProcess(out IDebugProcess2 ppProcess)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".GetProcess()");

            ppProcess = m_process;
            return VSConstants.S_OK;
        }

        int IDebugProgram2.GetProgramId(out Guid pguidProgramId)
        {
            pguidProgramId = m_programId;
            return VSConstants.S_OK;
        }

        int IDebugProgram2.Step(IDebugThread2 pThread, enum_STEPKIND stepKind, enum_STEPUNIT stepUnit)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".Step(kind:" + stepKind + ", unit:" + stepUnit + ").");
            CheckForChangedSource();
            if (m_terminatedOnSourceChange)
                return VSConstants.S_OK;
            // Source changes are checked as in Continue before the step kind and unit are
            // translated and sent to the target. A failed step is reported interactively and
            // returns S_FALSE.
            int stepMode = TranslateStepMode(stepKind, stepUnit);
            if (m_process.Port.Target.SDM_Step(stepMode, out IStatus error))
            {
                return VSConstants.S_OK;
            }
            else
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(error);
            }

            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Starts from the single-instruction mode. Into, over and backwards pick their instruction
        /// variant only for the STEP_INSTRUCTION unit, and any other unit picks the source-line
        /// variant; for example, STEP_OVER with STEP_LINE gives StepOverSourceLine. STEP_OUT
        /// ignores the unit. An unknown kind is reported as an error but still returns the
        /// instruction default, so Step sends it anyway.
        /// </summary>
        static int TranslateStepMode(enum_STEPKIND stepKind, enum_STEPUNIT stepUnit)
        {
            int stepMode = (int)DebugTarget.StepMode.StepInstruction;
            switch (stepKind)
            {
                case enum_STEPKIND.STEP_INTO:
                    if (stepUnit == enum_STEPUNIT.STEP_INSTRUCTION)
                    {
                        stepMode = (int)DebugTarget.StepMode.StepInstruction;
                    }
                    else
                    {
                        stepMode = (int)DebugTarget.StepMode.StepSourceLine;
                    }

                    break;

                case enum_STEPKIND.STEP_OUT:
                    stepMode = (int)DebugTarget.StepMode.StepOut;
                    break;

                case enum_STEPKIND.STEP_OVER:
                    if (stepUnit == enum_STEPUNIT.STEP_INSTRUCTION)
                    {
                        stepMode = (int)DebugTarget.StepMode.StepOverInstruction;
                    }
                    else
                    {
                        stepMode = (int)DebugTarget.StepMode.StepOverSourceLine;
                    }

                    break;

                case enum_STEPKIND.STEP_BACKWARDS:
                     if (stepUnit == enum_STEPUNIT.STEP_INSTRUCTION)
                    {
                        stepMode = (int)DebugTarget.StepMode.StepReverseOverInstruction;
                    }
                    else
                    {
                        stepMode = (int)DebugTarget.StepMode.StepReverseOverSourceLine;
                    }

                    break;

                default:
                    ATServiceProvider.StatusService.ReportStatus(new Status(22013, StatusSeverity.Error, "Requested unsupported step mode " + stepKind));
                    break;
            }

            return stepMode;
        }

        /// <summary>
        /// While the target is still launching, teardown is handed to the target to run when launch
        /// completes; otherwise it happens now. Returns 0 (S_OK) in both cases.
        /// </summary>
        public int Terminate()
        {
            if (m_process.Port.Target.IsLaunching)
                m_process.Port.Target.TerminateDebugSessionAfterLaunch(); //session will terminate after launch finishes
            else
                ReallyTerminateAfterLaunchFinished();
            return 0;
        }

        public int ReallyTerminateAfterLaunchFinished()
        {
            if (this.DebugEngine != null)
            {
                // Holding the engine's lock during teardown excludes any other code that locks the
                // same engine object. Without an engine, teardown runs unlocked.
                lock (this.DebugEngine)
                {
                    return _ReallyTerminateAfterLaunchFinished();
                }
            }
            else
            {
                return _ReallyTerminateAfterLaunchFinished();
            }
        }
        /// <summary>
        /// Teardown order: raise Terminating, flush the expression cache, send ProgramDestroy if
        /// there is an engine, and remove the listeners. Only then end the session, drop the port's
        /// target and raise Terminated.
        /// </summary>
        public int _ReallyTerminateAfterLaunchFinished()
        {

            ISupportsRaisingStudioEvents eventService = ATServiceProvider.EventsService as ISupportsRaisingStudioEvents;
            if (eventService != null)
            {
                eventService.RaiseDebugActionChanged(new DebugEventArgs(string.Empty, DebugAction.Terminating));
            }

            // Marks a break as pending, so a late Continue is swallowed and any halt is reported
            // as "Suspended".
            m_bBreakRequested = true;

            Trace.WriteLine("**DebugProgram" + instanceNo + ".Terminate()");

            ((Target)m_process.Port.Target).ExpressionsProxy.Flush();

            if (m_engine != null)
            {
                new DebugEventProgramDestroy(m_engine, this).Send(m_eventCallback);
            }

            // Listeners come off before TerminateDebugSession, so the target's handlers no longer
            // point at this program while the session ends.
            UnregisterEventListeners(m_process.Port.Target);
            m_process.Port.Target.TerminateDebugSession();
            m_process.Port.DelDebugTarget();

            if (eventService != null)
            {
                eventService.RaiseDebugActionChanged(new DebugEventArgs(string.Empty, DebugAction.Terminated));
            }

            return 0;
        }

        int IDebugProgram2.WriteDump(enum_DUMPTYPE DUMPTYPE, string pszDumpUrl)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".WriteDump() - NOT IMPLEMENTED");
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Set by RegisterEventListeners. UnregisterEventListeners removes listeners and hooks only
        /// when it is true.
        /// </summary>
        bool mHandlersRegistered = false;
        /// <summary>
        /// Adds the halt and running listeners under the target's lock and loads the project hooks.
        /// The hooks file next to the executable is used if it exists; otherwise the
        /// parent-directory path is passed whether or not a file is there. For example, an
        /// executable in out\Debug gives out\Debug\debughooks.py or out\Debug\..\debughooks.py.
        /// </summary>
        public void RegisterEventListeners()
        {
            Trace.WriteLine("***DebugProgram.RegisterListeners.");

            lock (m_process.Port.Target)
            {
                mHandlersRegistered = true;

                m_process.Port.Target.AddBreakedListener(TargetBreakedEvent);
                m_process.Port.Target.AddRunningListener(TargetRunningEvent);

                // register the project's own debugging hooks
                string hooksPath = null;
                string sourceDir = Path.GetDirectoryName(m_executableFile.FullName);
                if (File.Exists(sourceDir + "\\debughooks.py"))
                {
                    // file in the directory of the executable
                    hooksPath = sourceDir + "\\debughooks.py";
                }
                else
                {
                    // file one directory up from the executable
                    hooksPath = sourceDir + "\\..\\debughooks.py";
                }

                projectDebugHooks = new PythonScript.OldPythonDebugHooks(m_process.Port.Target, hooksPath);
            }

        }

        public void UnregisterEventListeners(DebugTarget target)
        {
            Trace.WriteLine("***DebugProgram.UnregisterListeners.");
            // A null target is ignored. Otherwise the work is done under the same target lock that
            // RegisterEventListeners takes.
            if (target == null) return;

            lock (target)
            {
                if (mHandlersRegistered)
                {
                    target.RemoveBreakedListener(TargetBreakedEvent);
                    target.RemoveRunningListener(TargetRunningEvent);

                    if (projectDebugHooks != null)
                    {
                        projectDebugHooks.Deregister();
                        projectDebugHooks = null;
                    }
                }

            }
        }

        // report the breakpoint triggers found in bpEnumDictionary; returns true if a report was sent
        private bool ReportBreakpointEvent(Dictionary<string, IEnumDebugBoundBreakpoints2> bpEnumDictionary, uint adr)
        {
            // Collects, per breakpoint id, the bound breakpoints that pass the veto and count
            // checks. They are merged into a single event below.
            Dictionary<string, IDebugBoundBreakpoint2[]> bpDictionary = new Dictionary<string, IDebugBoundBreakpoint2[]>();

            uint foundCount = 0;
            bool allBpsIgnored = true;

            foreach (var pair in bpEnumDictionary)
            {
                string breakpointId = pair.Key;
                IEnumDebugBoundBreakpoints2 bpEnum = pair.Value;

                uint enumCount;
                bpEnum.GetCount(out enumCount);

                uint cnt;
                // The enumerator's count is checked against a fresh count from the engine. An id
                // is used only when both agree and are nonzero; a mismatch is only traced.
                m_engine.GetBoundBreakpoints(breakpointId).GetCount(out cnt);

                // A vetoed id has already resumed the target inside IgnoreBreakpointEvent and is
                // skipped.
                if (IgnoreBreakpointEvent(breakpointId, adr))
                    continue;  // try next breakpoint in dictionary

                allBpsIgnored = false;

                if (enumCount > 0 && cnt == enumCount)
                {

                    // FindMatchingBoundBreakpoints already read this same enumerator to its end,
                    // so it must be reset before reading again.
                    bpEnum.Reset();
                    IDebugBoundBreakpoint2[] bp = new IDebugBoundBreakpoint2[enumCount];
                    uint found = 0;
                    bpEnum.Next(enumCount, bp, ref found);
                    for (int i = 0; i < enumCount; i++)
                    {
                        IDebugBoundBreakpoint2 x = bp[i];
                        System.Diagnostics.Trace.WriteLine("ReportBreakpointEvent, breakpointId = " + breakpointId + " bp = " + x);
                    }
                    bpDictionary.Add(breakpointId, bp);
                    foundCount += enumCount;
                }
                else
                {
                    if (cnt != enumCount)
                        System.Diagnostics.Trace.WriteLine("ReportBreakpointEvent, breakpointId = " + breakpointId + " countFromDbgEngine != count");
                }
            }

            // When every id was vetoed, no event is sent and the caller gets false.
            if (allBpsIgnored) return false;

            // When ids passed the veto but none passed the count check, a plain Break event is
            // sent instead of a breakpoint event.
            if (foundCount == 0)
            {
                new DebugEventBreak(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
            }
            else
            {
                // Merges all ids into one array of foundCount entries. For example, an id with 2
                // bound breakpoints and another with 1 give a 3-entry array, filled id by id.
                IDebugBoundBreakpoint2[] bp = new IDebugBoundBreakpoint2[foundCount];
                uint idx = 0;
                foreach (var bpEnumPair in bpDictionary)
                {
                    string enumKey = bpEnumPair.Key;
                    IDebugBoundBreakpoint2[] bpEnum = bpEnumPair.Value;

                    uint count = 0;
                    m_engine.GetBoundBreakpoints(enumKey).GetCount(out count);
                    for (int i = 0; i < count; i++)
                    {
                        bp[idx++] = bpEnum[i];
                    }
                }
                new DebugBreakpointEvent(m_engine, m_process, this, m_threads[0], new DebugBoundBreakpointsEnum(bp)).Send(m_eventCallback);
            }

            global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new Status(22013, StatusSeverity.Information, "Suspend event received on a known breakpoint at: 0x" + adr.ToString("X")));

            // The halt has been reported, so any pending break counts as fulfilled.
            m_bBreakRequested = false;

            // Waits on the target for earlier breaks to be processed before the hooks are told
            // about this one.
            m_process.Port.Target.WaitForSDMToProcessEarlierBreaks();

            // Hooks are told about every id in the input dictionary, including ids skipped above.
            foreach (var bpEnumPair in bpEnumDictionary)
            {
                m_process.Port.Target.GetDebugHooks().ForEach(x => x.HasProcessedBreakpoint(adr, bpEnumPair.Key));
            }

            return true;
        }

        // Attempt to report a watchpoint event.  Watchpoints have their own report path because the
        // data breakpoint service has to be involved, but run mode breakpoints don't and typically
        // reside in a dictionary within the engine for easy access, so the two breakpoint types are
        // not a great match.
        private bool ReportDataBreakpointEvent(IDataBreakpoint bp, string bpId, UInt32 adr)
        {
            // A veto from the hooks has already resumed the target, so nothing is reported.
            if (IgnoreBreakpointEvent(bpId, adr))
                return false;

            IDataBreakpointService breakpointService = ATServiceProvider.DataBreakpointService;

            if (breakpointService != null)
            {
                IDataBreakPointEventsTrigger serviceEvents = breakpointService as IDataBreakPointEventsTrigger;
                if (serviceEvents != null)
                {
                    // First notify the data breakpoint service that a trigger has occured to allow it to fire off an action.
                    if (bp.Config.TriggerInfo != null && bp.Config.TriggerInfo.IsEnabled)
                    {
                        // The service is told about the trigger before any break event, so its
                        // action runs first.
                        serviceEvents.OnEnterDataBreakpointTrigger(bp, m_threads[0]);

                        // skip reporting break event if trigger has the correct settings - allows the service to take over stepping operation
                        if (bp.Config.TriggerInfo.ContinueExecution && !m_bBreakRequested)
                        {
                            ((Target)m_process.Port.Target).ExpressionsProxy.Flush(); //since we're going into break-mode, flush expressioncache so current status is queried
                            IStatus error;
                            // The target is resumed directly and false is returned. No break event
                            // is sent and m_bBreakRequested is left unchanged.
                            m_process.Port.Target.Resume(0, 0, out error);
                            return false; // skip reporting the watchpoint event to the Studio VS debugging service
                        }
                    }

                    // Tells the service the program is entering break mode; a plain Break event
                    // follows, not a breakpoint event.
                    serviceEvents.OnEnterDataBreakpointBreakMode(bp);
                }
            }

            new DebugEventBreak(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);

            global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new Status(22013, StatusSeverity.Information, "Suspend event received on a known breakpoint at: 0x" + adr.ToString("X")));

            m_bBreakRequested = false;
            // Hooks are told this data breakpoint was processed only when a break was actually
            // reported.
            m_process.Port.Target.GetDebugHooks().ForEach(x => x.HasProcessedBreakpoint(adr, bpId));

            return true;
        }

        /// <summary>
        /// Hooks may veto only when no user break is pending. The lambda ORs the results, and
        /// because || short-circuits, hooks after the first one that returns false are not asked. A
        /// veto clears bit 32 of the entry-point detector (e.g. 0x100000120 becomes 0x120), resumes
        /// the target with the "IgnBp" tag and returns true.
        /// </summary>
        private bool IgnoreBreakpointEvent(string bpId, UInt32 adr)
        {
            bool denyBP = false;
            if (!m_bBreakRequested)
            {
                m_process.Port.Target.GetDebugHooks().ForEach(x => denyBP = (denyBP || x.ShouldProcessBreakpoint(adr, bpId) == false));
            }

            if (denyBP)
            {
                m_detectAddressOfEntryPointOneshot &= ~0x100000000u;
                IStatus error;
                m_process.Port.Target.SDM_Continue("IgnBp", out error);
                return true;
            }


            return false;
        }

        /// <summary>
        /// Code breakpoints are tried before data breakpoints. True means a match was found, even
        /// when the report itself was then vetoed or skipped. ContextStateData must be a
        /// Dictionary&lt;string, object&gt; or null for the casts to succeed.
        /// </summary>
        private bool ReportBreakpointIfAny(DebugTarget.TargetHaltedEventArgs haltedArgs, UInt32 haltedPC)
        {
            Dictionary<string, IEnumDebugBoundBreakpoints2> bpEnumDictionary = FindMatchingBoundBreakpoints((Dictionary<string, object>)haltedArgs.ContextStateData);

            if (bpEnumDictionary != null)
            {
                ReportBreakpointEvent(bpEnumDictionary, haltedPC);
                return true;
            }

            IDataBreakpoint watchpoint = FindMatchingBoundDataBreakpoints((Dictionary<string, object>)haltedArgs.ContextStateData);

            if (watchpoint != null)
            {
                ReportDataBreakpointEvent(watchpoint, watchpoint.Id ?? "", haltedPC);
                return true;
            }

            return false;
        }

        private void TargetBreakedEvent(object sender,
            EventArgs args)
        {

            // Assumes the event arguments are halted-target arguments; their PC and reason drive
            // everything below.
            var haltedArgs = args as DebugTarget.TargetHaltedEventArgs;

            // update thread context here
            UInt32 haltedPC = haltedArgs.PC;
            string reason = haltedArgs.Reason;

            // The PC is stored on the main thread first, so frames and contexts built afterwards
            // see the new location.
            m_threads[0].SetPc(haltedPC);

            // A pending break turns the reason into "Suspended", which keeps it out of the
            // breakpoint branch below; OnHalt still gets the original reason.
            if (m_bBreakRequested)
            {
                reason = "Suspended";
            }

            // The earlier stopped state decides near the end whether a Break event is sent or a
            // step is issued.
            var prevTargetStoppedState = m_process.Port.Target.targetIsStopped;
            m_process.Port.Target.targetIsStopped = true;
            m_bBreakRequested = false;

            m_process.Port.Target.GetDebugHooks().ForEach(x => x.OnHalt((ulong)haltedArgs.PC, haltedArgs.Reason));

            // The first halt sends the launch or attach events. If a breakpoint matched there,
            // later resumes use Resume and the entry-point detector is disarmed, so the entry
            // point is not reported again. The checks below are skipped for this halt.
            if (m_bVeryFirstEvent)
            {
                m_bVeryFirstEvent = false;
                HandleFirstSuspendEvent();

                if (ReportBreakpointIfAny(haltedArgs, haltedPC))
                {
                    m_process.Port.Target.NextResumeBehaviour = DebugTarget.ResumeBehaviour.Resume;
                    m_detectAddressOfEntryPointOneshot |= 0x100000000u;
                }
                return;
            }

            // A halt after one or more Stop calls completes them with a single DebugStopComplete.
            if (mStopIssued > 0)
            {
                mStopIssued = 0;
                new DebugStopComplete(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
            }

            // Reaching StopAtAddress while running with Go completes that run, so later resumes
            // use Resume.
            if (m_process.Port.Target.NextResumeBehaviour == DebugTarget.ResumeBehaviour.Go && haltedPC == m_process.Port.Target.StopAtAddress)
            {
                m_process.Port.Target.NextResumeBehaviour = DebugTarget.ResumeBehaviour.Resume;
            }

            // Entry-point match: the detector becomes 0x200000000, above any 32-bit PC, so this
            // branch fires once. A breakpoint at the entry point is reported instead of the
            // EntryPoint event, and swallowed Continue calls are forgotten.
            if (haltedPC == m_detectAddressOfEntryPointOneshot)
            {
                global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new Status(22013, StatusSeverity.Information, "Target suspended at address of entry point: 0x" + haltedPC.ToString("X") + " reason: " + haltedArgs.Reason));

                m_detectAddressOfEntryPointOneshot = 0x200000000;

                if (!ReportBreakpointIfAny(haltedArgs, haltedPC))
                    new DebugEventEntryPoint(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);

                mContinueIssuedWhilePendingBreak = 0;
                return;
            }

            // Uses up one swallowed Continue by resuming again. This goes through Continue,
            // including its source-changed check.
            if (mContinueIssuedWhilePendingBreak > 0)
            {
                mContinueIssuedWhilePendingBreak--;
                Trace.WriteLine("**DebugProgram" + instanceNo + ".TargetBreakedEvent->continuing-on-break " + this.mContinueIssuedWhilePendingBreak);
                this.Continue(null);
                return;
            }
            else
            {
                // Disarms the entry-point detector for later halts while keeping its low address
                // bits.
                m_detectAddressOfEntryPointOneshot |= 0x100000000u;

                // Only halts with the reason Breakpoint or Watchpoint look for a match. An
                // unmatched one produces a warning and then falls through to the plain-break
                // handling.
                if (reason == "Breakpoint" || reason == "Watchpoint")
                {
                    if (ReportBreakpointIfAny(haltedArgs, haltedPC))
                    {
                        return;
                    }
                    else
                    {
                        global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new Status(22013, StatusSeverity.Warning, "Unknown breakpoint hit at: 0x" + haltedPC.ToString("X")));
                    }

                }

                // Without the DTE object, no break event is sent for this halt.
                if (PythonScript.dte == null)
                {
                    return;
                }
                else
                {
                    // A target that was running before this halt gets a status message and a Break
                    // event. If the halt data holds a return value, a return-value event follows.
                    if (!prevTargetStoppedState)
                    {
                        global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new Status(22013, StatusSeverity.Information, "Target is suspended at: 0x" + haltedPC.ToString("X") + " reason: " + haltedArgs.Reason));
                        new DebugEventBreak(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);

                        // THIS PLACE where the debug event is sent.
                        if (((Dictionary<string, object>)haltedArgs.ContextStateData).ContainsKey("return-value"))
                            this.DebugReturnValueEvent((Dictionary<string, object>)haltedArgs.ContextStateData).Send(m_eventCallback);
                    }
                    else
                    {
                        // The target was already marked stopped when this halt arrived. The next
                        // resume is set to GoBreak and a step is started through the DTE before
                        // the Break event is sent.
                        m_process.Port.Target.NextResumeBehaviour = DebugTarget.ResumeBehaviour.GoBreak;
                        Trace.WriteLine("**DebugProgram" + instanceNo + ".TargetBreakedEvent->doing a step");
                        ((_DTE)PythonScript.dte).Debugger.StepInto(false);
                        new DebugEventBreak(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a read-only property for the returned value. For example, result-var "x" with
        /// return-value "5" gives the name "Returned (x):", the full name "x" and the value "5".
        /// The full-name flag is added only when result-var is a non-empty string, and a non-string
        /// return value becomes empty.
        /// </summary>
        private DebugReturnValueEvent DebugReturnValueEvent(Dictionary<string, object> haltedParams)
        {
            var resultVar = (haltedParams.ContainsKey("result-var")) ? string.Format("Returned ({0}):", haltedParams["result-var"]) : "Returned:";
            var resultVarString = (haltedParams.ContainsKey("result-var") ? haltedParams["result-var"] as string : null) ?? string.Empty;
            var returnValueString = (haltedParams["return-value"] as string) ?? string.Empty;

            var propInfos = new DEBUG_PROPERTY_INFO()
            {
                bstrFullName = resultVarString,
                bstrName = resultVar,
                bstrValue = returnValueString,
                dwAttrib = enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_READONLY,
                dwFields = enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP,
            };

            if (!string.IsNullOrEmpty(resultVarString))
            {
                propInfos.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
            }

            var prop = new DebugProperty(propInfos, m_threads[0].GetTargetObject());
            return new DebugReturnValueEvent(m_engine, m_process, this, m_threads[0], prop);
        }

        /// <summary>
        /// Attaching and launching set up entry-point detection differently; the first halt is
        /// handed to one of the two.
        /// </summary>
        private void HandleFirstSuspendEvent()
        {
            if (m_process.Port.Target.IsAttaching())
            {
                HandleFirstSuspendEventOnAttach();
            }
            else
            {
                HandleFirstSuspendEventOnLaunch();
            }
        }

        private void HandleFirstSuspendEventOnAttach()
        {
            var tgt = m_process.Port.Target;
            // 0x1FFFFFFFF, i.e. (1 << 33) - 1, is larger than any 32-bit PC. Neither the
            // entry-point check nor the Go/StopAtAddress check in TargetBreakedEvent can match it.
            m_detectAddressOfEntryPointOneshot = tgt.StopAtAddress = ((((ulong)1) << 33) - 1);
            tgt.NextResumeBehaviour = DebugTarget.ResumeBehaviour.Resume; //Is needed to make sure that we wont try to do step/resume based on last suspended application
            new DebugEventModuleLoad(m_engine, m_process, this, m_modules[0], "", 1).Send(m_eventCallback);
            new DebugEventEntryPoint(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
        }

        /// <summary>
        /// The target runs with Go to its entry point, which is stored as both StopAtAddress and
        /// the detector value.
        /// </summary>
        private void HandleFirstSuspendEventOnLaunch()
        {
            var tgt = m_process.Port.Target;
            tgt.AddressOfEntryPoint = tgt.GetEntryPointAddress();
            m_detectAddressOfEntryPointOneshot = tgt.StopAtAddress = tgt.AddressOfEntryPoint;
            tgt.NextResumeBehaviour = DebugTarget.ResumeBehaviour.Go;
            // When the target reports 0x1FFFFFFFF, the same value attach uses, both addresses
            // become 0 and the behaviour becomes BreakDuringLaunch. Continue then sends EntryPoint
            // instead of resuming.
            if (tgt.AddressOfEntryPoint == ((((ulong)1) << 33) - 1))
            {
                m_detectAddressOfEntryPointOneshot = tgt.AddressOfEntryPoint = 0;
                tgt.NextResumeBehaviour = DebugTarget.ResumeBehaviour.BreakDuringLaunch;
            }

            // When a break was requested before launch, the load and thread-create events are sent
            // here and the method returns, so they are sent once either way.
            if (m_breakDuringLaunch || tgt.NextResumeBehaviour == DebugTarget.ResumeBehaviour.BreakDuringLaunch)
            {
                new DebugEventModuleLoad(m_engine, m_process, this, m_modules[0], "", 1).Send(m_eventCallback);
                new DebugEventLoadComplete(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
                new DebugEventThreadCreate(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
                return;
            }
            new DebugEventModuleLoad(m_engine, m_process, this, m_modules[0], "", 1).Send(m_eventCallback);
            new DebugEventLoadComplete(m_engine, m_process, this, m_threads[0]).Send(m_eventCallback);
            // EventCallBack returns m_eventCallback, so this sends to the same callback as the
            // other events.
            new DebugEventThreadCreate(m_engine, m_process, this, m_threads[0]).Send(EventCallBack);
        }

        /// <summary>
        /// Prefers "BreakpointsHit" over "BreakpointID"; each listed id is turned into a string
        /// with ToString, e.g. [3, 7] becomes ["3", "7"]. A "BreakpointID" value is added as a
        /// string, or as null when it is not one. Null data, or data with neither key, returns
        /// null.
        /// </summary>
        private List<string> FindBreakpointsFromContextStateData(Dictionary<string, object> contextStateData)
        {
            if (contextStateData == null) return null;

            List<string> bpIds = new List<string>();

            var breakpointIdIsPresent = contextStateData.ContainsKey("BreakpointID");
            if (contextStateData.ContainsKey("BreakpointsHit"))
            {
                var breakpointIDsHit = contextStateData["BreakpointsHit"] as List<object>;
                var strBreakpointIDsHit = breakpointIDsHit?.Select(id => id.ToString()).ToList();
                foreach (var strBreakpointIDHit in strBreakpointIDsHit)
                {
                    bpIds.Add(strBreakpointIDHit);
                }
            }
            else if (breakpointIdIsPresent)
            {
                string bpId = contextStateData["BreakpointID"] as string;
                bpIds.Add(bpId);
            }
            else
            {
                return null;
            }

            return bpIds;
        }

        /// <summary>
        /// Collects the engine's enumerator for each id. Each enumerator is read once to count it,
        /// and the same enumerator is kept in the result. A repeated id overwrites its earlier
        /// entry. Returns null when there is no engine or the total count is 0.
        /// </summary>
        private Dictionary<string, IEnumDebugBoundBreakpoints2> FindMatchingBoundBreakpoints(Dictionary<string, object> contextStateData)
        {
            List<string> bpIds = FindBreakpointsFromContextStateData(contextStateData);

            if (bpIds == null || bpIds.Count < 1) return null;

            if (m_engine != null)
            {
                var bpEnumDictionary = new Dictionary<string, IEnumDebugBoundBreakpoints2>();
                uint foundCount = 0;
                foreach (string bpId in bpIds)
                {
                    IEnumDebugBoundBreakpoints2 bpEnum = m_engine.GetBoundBreakpoints(bpId);

                    uint cnt;
                    bpEnum.GetCount(out cnt);
                    bpEnum.Reset();
                    IDebugBoundBreakpoint2[] bp = new IDebugBoundBreakpoint2[cnt];
                    uint found = 0;
                    bpEnum.Next(cnt, bp, ref found);
                    foundCount += cnt;

                    bpEnumDictionary[bpId] =  bpEnum;
                }
                if (foundCount > 0)
                {
                    return bpEnumDictionary;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first id is looked up. The data breakpoint is returned only when it is Enabled
        /// or Pending.
        /// </summary>
        private IDataBreakpoint FindMatchingBoundDataBreakpoints(Dictionary<string, object> contextStateData)
        {
            List<string> bpIds = FindBreakpointsFromContextStateData(contextStateData);

            if (bpIds == null || bpIds.Count < 1) return null;

            IDataBreakpointService breakpointService = ATServiceProvider.DataBreakpointService;
            if (breakpointService != null)
            {
                IDataBreakpoint watchpoint = breakpointService.GetDataBreakpoint(bpIds[0]);

                if (watchpoint != null)
                {
                    if (watchpoint.State == DataBreakpointState.Enabled || watchpoint.State == DataBreakpointState.Pending)
                    {
                        return watchpoint;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Hooks always hear about the resume. Continue clears targetIsStopped before resuming, so
        /// the branch below runs only when the target starts running while still marked stopped. In
        /// that case the flag is cleared and the debugger is told to Go through the DTE object.
        /// </summary>
        private void TargetRunningEvent(object sender, EventArgs args)
        {
            Trace.WriteLine("**DebugProgram" + instanceNo + ".TargetRunningEvent");
            m_process.Port.Target.GetDebugHooks().ForEach(x => x.OnResume());

            if (m_process.Port.Target.targetIsStopped)
            {
                m_process.Port.Target.targetIsStopped = false;

                // We change resume behaviour from Go to GoBreak, because this gives us an opportunity
                // to step over possible breakpoints at current PC
                // This is done to prevent being stuck at a breakpoint trigger forever.
                Trace.WriteLine("**DebugProgram" + instanceNo + ".TargetRunning->doing a go");
                m_process.Port.Target.NextResumeBehaviour = DebugTarget.ResumeBehaviour.GoBreak;
                ((_DTE)PythonScript.dte).Debugger.Go(false);
            }
        }
    }
}
