/*
 * Collects program-counter branch records from a debug target's trace session, merges back-to-back
 * identical branches into one entry with a repeat count, and passes new entries to subscribers.
 * StartCoverage creates a session on the current target, activates a PC trace source, has the
 * coverage tracker build its compiled lines, and starts a background polling task. StopCoverage
 * cancels polling, deactivates and destroys the session, then waits for the task to end. New
 * entries reach listeners through PCTraceDataAvailableEvent, either from the polling loop or when
 * the target halts. The entry list, the pending entry and the read index are changed under _sync
 * by UpdatePCTrace and ClearTrace.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    using Teltarex.VsIde.AvrStudio.Services.TargetService;
    using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using ITargetService = Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService;
    using ITarget = Teltarex.VsIde.AvrStudio.Services.TargetService.ITarget;

    public class CoverageService : ICoverageService
    {
        /// <summary>
        /// Completed entries in arrival order; the startIdx values that callers pass to GetPCTrace
        /// are positions in this list.
        /// </summary>
        private readonly List<PCChangeInfo> _pcTrace = new List<PCChangeInfo>();
        /// <summary>
        /// Entry still being built; a repeat of its branch only increments its RepeatCount, and it
        /// is appended to _pcTrace once a different record arrives or a caller flushes it.
        /// </summary>
        private PCChangeInfo _lastPacket;
        private readonly CoverageTracker _coverageTracker;
        /// <summary>
        /// Set at activation and cleared on failure or deactivation; TargetBreakedEvent ignores
        /// halts while it is false.
        /// </summary>
        private bool _traceSessionActive = false;
        /// <summary>
        /// Created on first read of Instance.
        /// </summary>
        private static CoverageService _instance ;
        /// <summary>
        /// Position in the session's trace data where the next GetTraceData call starts reading;
        /// reset to zero on each activation.
        /// </summary>
        private ulong _startIndex;

        private object _sync = new object();
        private Task _pcScannerTask;
        /// <summary>
        /// Replaced on every StartTracePolling; the polling loop checks it after each 500 ms slice.
        /// </summary>
        internal CancellationTokenSource cancelScanPCTokenSource;
        private IStatusReportService statusService;

        public CoverageService()
        {
            // The tracker is given a reference back to this service.
            this._coverageTracker = new Debugging.CodeCoverage.CoverageTracker(this);
            this.InitializeServices();
        }

        public static ICoverageService Instance
        {
            get { return _instance ?? (_instance = new CoverageService()); }
        }

        internal ITraceService TraceService { get; set; }
        internal ITraceSession TraceSession { get; set; }
        internal ITraceSource TraceSource { get; set; }
        internal ITargetService TargetService { get; set; }

        public bool StartCoverage(Dictionary<string, object> properties)
        {
            // Both calls short-circuit, so activation is attempted only after a session was
            // created, and compiled lines are built only when both steps succeed.
            if ((this.CreateSession()) && (this.ActivateSession(properties)))
            {
                _coverageTracker.BuildCompiledLines();
                return true;
            }
            return false;
        }

        public bool StopCoverage()
        {
            // If deactivation fails, DestroySession is skipped, so the session stays open and the
            // polling task is not awaited.
            return this.DeActivateSession() && this.DestroySession();
        }

        public IEnumerable<PCChangeInfo> GetPCTrace()
        {
            // Index 0 returns the whole list, after any pending entry has been flushed into it.
            return GetPCTrace(0);
        }

        public IEnumerable<PCChangeInfo> GetPCTrace(ulong startIdx)
        {
            return GetPCTrace(startIdx, true);
        }

        public ICoverageTracker GetCoverageTracker()
        {
            return _coverageTracker;
        }

        public void ClearTrace()
        {
            lock (this._sync)
            {
                _lastPacket = null;
                this._pcTrace.Clear();
                _coverageTracker.Clear();
            }
        }

        /// <summary>
        /// Raised on the polling task's thread or on the break-event handler's thread, with _sync
        /// held in both cases.
        /// </summary>
        public event EventHandler<PCTraceDataEventArgs> PCTraceDataAvailableEvent;

        private bool CreateSession()
        {
            var retCode = false;

            // Fetched again here in case the constructor could not find it.
            if (TraceService == null)
            {
                TraceService = ATServiceProvider.TraceService;
            }
            if(this.TraceService != null)
            {
                var targetObj = this.GetDebuggingTarget();
                if (targetObj != null)
                {
                    // The break listener attached here is removed in DestroySession.
                    this.SubscribeToBreakEvent(targetObj);
                    this.TraceSession = this.TraceService.CreateSession(targetObj);
                    retCode = true;
                }
            }

            return retCode;
        }

        private bool ActivateSession(Dictionary<string, object> props)
        {
            // Set before the check, so when TraceSession is null the flag stays true and
            // activation reports success.
            this._traceSessionActive = true;
            if (this.TraceSession != null)
            {
                TraceSession.SetProperties(props);
                IStatus status;
                this.TraceSource = this.TraceSession.Activate(TraceSourceType.Pc, props, out status);
                if (!status.IsOk() || TraceSource == null)
                {
                    // Falls back to a fixed message when the failed status carries none.
                    var errorMsg = string.IsNullOrEmpty(status.Message)
                        ? "TraceView is currently not supported for the selected device."
                        : status.Message;
                    this.OutputDiagnostics("Failed to activate trace source. Error message:" + errorMsg);
                    this._traceSessionActive = false;
                }
            }

            // The read index and the collected data are reset before polling starts; with no
            // session, UpdatePCTrace returns at once and polling finds nothing.
            this._startIndex = 0;
            this.ClearTrace();
            StartTracePolling();
            return this._traceSessionActive;
        }

        private void StartTracePolling()
        {
            this.cancelScanPCTokenSource = new CancellationTokenSource();
            // The token passed to StartNew only prevents the task from starting; once the task is
            // running, it is the loop that checks for cancellation.
            this._pcScannerTask = Task.Factory.StartNew(() => TracePolling(s => Thread.Sleep(s)), cancelScanPCTokenSource.Token);
        }

        /// <summary>
        /// Each pass fetches unread entries under the lock, raises the event if there are listeners
        /// and data, then waits 500 ms after delivering and 5000 ms otherwise. It leaves only by
        /// throwing on cancellation, which WaitForTracePollingToStop expects.
        /// </summary>
        internal virtual void TracePolling(Action<Int16> sleep)
        {
            if (sleep == null)
            {
                throw new ArgumentNullException("sleep");
            }

            while (true)
            {
                short sleepTime;
                lock (this._sync)
                {
                    // The argument is evaluated before UpdatePCTrace appends anything, so only new
                    // entries come back: a list of 10 that gains 3 yields positions 10 to 12.
                    var data = GetPCTrace((ulong)_pcTrace.Count, true);
                    if (PCTraceDataAvailableEvent != null && data.Any())
                    {
                        PCTraceDataAvailableEvent(this, new PCTraceDataEventArgs(data));
                        sleepTime = 500;
                        
                    }
                    else
                    {
                        sleepTime = 5000;
                    }
                }
                // The wait is split into 500 ms slices so cancellation is noticed quickly: 5000 ms
                // gives 10 slices, so a stop takes effect within about 500 ms.
                for (int i = 0; i < sleepTime/500; i++)
                {
                    sleep(500);
                    if (cancelScanPCTokenSource.Token.IsCancellationRequested)
                    {
                        // Throws OperationCanceledException, which ends the task.
                        cancelScanPCTokenSource.Token.ThrowIfCancellationRequested();
                    }
                }
                
            }
        }

        /// <summary>
        /// Refreshes the list first, then returns the entries from startIdx onward as a copy made
        /// by GetRange, so later appends do not change it. A start at or past the end yields an
        /// empty sequence.
        /// </summary>
        internal IEnumerable<PCChangeInfo> GetPCTrace(ulong startIdx, bool includeLast)
        {
            UpdatePCTrace(includeLast);
            var count = (int)startIdx;
            if (count < this._pcTrace.Count)
            {
                var unreadCount = this._pcTrace.Count - count;
                return this._pcTrace.GetRange(count, unreadCount);
            }
            return Enumerable.Empty<PCChangeInfo>();
        }

        private void UpdatePCTrace(bool includeLast)
        {
            var parameters = new Dictionary<string, object>();
            
            if (this.TraceSession == null)
            {
                return;
            }

            lock (this._sync)
            {
                // Reads records from the current index; an empty parameter set is passed.
                var evtRecords = this.TraceSession.GetTraceData(parameters, _startIndex, 0);
                foreach (var evtRecord in evtRecords)
                {
                    switch (evtRecord.Type)
                    {
                        case EventRecordType.NonSequentialPCChange:
                            var npcRecord = evtRecord as INonSeqPCChangeEventRecord;
                            if (npcRecord != null)
                            {
                                // Same source and destination as the pending entry: a loop that
                                // takes the branch 0x100→0xF0 three times in a row becomes one
                                // entry incremented twice.
                                if (_lastPacket != null && _lastPacket.SourceAddress == (ulong)evtRecord.ProgramCounter &&
                                    _lastPacket.DestinationAddress == (ulong)npcRecord.BranchToAddress)
                                {
                                    _lastPacket.RepeatCount++;
                                }
                                else
                                {
                                    if (_lastPacket != null)
                                    {
                                        _pcTrace.Add(_lastPacket);
                                    }
                                    // A different branch flushes the old pending entry and starts
                                    // a new one.
                                    _lastPacket = new PCChangeInfo(evtRecord.ProgramCounter, npcRecord.BranchToAddress, npcRecord.IsExceptionRecord,
                                        (ulong)npcRecord.ExceptionReturn);
                                }
                            }
                            break;
                        // On resume the pending entry is flushed, and an entry with all-zero
                        // fields is started in its place.
                        case EventRecordType.TargetResumed:
                            if (_lastPacket != null)
                            {
                                _pcTrace.Add(_lastPacket);
                            }
                            _lastPacket = new PCChangeInfo(0, 0, false, 0);
                            // continue skips the increment below, so resume and non-tracing
                            // records do not advance _startIndex.
                            continue;
                        case EventRecordType.NonTracing:
                            continue;
                    }
                    // Reached by PC-change records and by any record type not listed above.
                    this._startIndex++;
                }
                // Flushing here lets callers see the newest branch; a later identical branch then
                // starts a new entry instead of being merged.
                if (includeLast && _lastPacket != null)
                {
                    _pcTrace.Add(_lastPacket);
                    _lastPacket = null;
                }
            }
        }

        private bool DeActivateSession()
        {
            // Cleared first so halts arriving during teardown are ignored.
            this._traceSessionActive = false;
            var retCode = true;
            // Polling is started even when activation fails, so it is always cancelled here.
            if (cancelScanPCTokenSource != null)
            {
                cancelScanPCTokenSource.Cancel();
            }
            // With no active source there is nothing to deactivate, and the method returns true; a
            // failing deactivation is reported and returns false.
            if (this.TraceSession != null && this.TraceSource != null)
            {
                IStatus status;
                this.TraceSession.Deactivate(this.TraceSource, out status);

                if (!status.IsOk())
                {
                    this.OutputDiagnostics("Failed to deactivate trace source. Error message:" + status.Message);
                    retCode = false;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Always returns true; a null target simply fails the DebugTarget cast in
        /// UnSubscribeToBreakEvent.
        /// </summary>
        private Boolean DestroySession()
        {
            if (this.TraceService == null)
            {
                this.TraceService = ATServiceProvider.TraceService;
            }
            if (this.TraceSession != null)
            {
                this.TraceService.DestroySession(this.TraceSession);
            }
            var targetObj = this.GetDebuggingTarget();
            this.UnSubscribeToBreakEvent(targetObj);
            // Relies on the cancellation already requested in DeActivateSession; without it the
            // loop never ends and Wait blocks.
            WaitForTracePollingToStop();
            return true;
        }

        private void WaitForTracePollingToStop()
        {
            try
            {
                if (this._pcScannerTask != null)
                {
                    // A cancelled task makes Wait throw AggregateException, which is caught below.
                    this._pcScannerTask.Wait();
                }   
            }catch(AggregateException aex)
            {
                string allErrorMessages = aex.Message + Environment.NewLine;
                // Joins the outer message and each inner message, one per line.
                allErrorMessages = aex.InnerExceptions.Aggregate(allErrorMessages,
                    (current, innerEx) => current + innerEx.Message + Environment.NewLine);
                this.OutputDiagnostics(allErrorMessages);
            }
        }

        private void OutputDiagnostics(string message)
        {
            // Resolved lazily; when no status service exists, the message is dropped.
            if (statusService == null)
            {
                statusService = ATServiceProvider.StatusService;
            }
            if (statusService != null)
            {
                statusService.ReportStatus(new Status(0, StatusSeverity.None, message), "Trace Diagnostics");
            }
        }

        private void InitializeServices()
        {
            // If this lookup fails, TargetService is never requested, so GetDebuggingTarget
            // returns null and CreateSession fails even if a trace service turns up later.
            this.TraceService = ATServiceProvider.TraceService;
            if (this.TraceService == null)
            {
                this.OutputDiagnostics("Failed to find TraceService");
                return;
            }
            this.TargetService = ATServiceProvider.GetService<STargetService, ITargetService>();
            if (this.TargetService == null)
            {
                this.OutputDiagnostics("Unable to get the TargetService");
            }
        }

        /// <summary>
        /// Handles only halts during an active session, pushing entries added since the last
        /// delivery. The lock is re-entrant, so the nested lock in UpdatePCTrace does not block.
        /// </summary>
        private void TargetBreakedEvent(object sender, EventArgs args)
        {
            if (!_traceSessionActive)
            {
                return;   
            }
            if (!(args is DebugTarget.TargetHaltedEventArgs))
            {
                return;   
            }
            lock (this._sync)
            {
                var newItems = GetPCTrace((ulong)_pcTrace.Count);
                if (PCTraceDataAvailableEvent != null && newItems.Any())
                {
                    PCTraceDataAvailableEvent(this, new PCTraceDataEventArgs(newItems));
                }
            }
        }

        protected virtual void SubscribeToBreakEvent(ITarget launchedTarget)
        {
            // Targets that are not a DebugTarget are left without a listener and never trigger
            // TargetBreakedEvent.
            var target = launchedTarget as DebugTarget;
            if (target != null)
            {
                target.AddBreakedListener(this.TargetBreakedEvent);
            }
        }

        protected virtual void UnSubscribeToBreakEvent(ITarget launchedTarget)
        {
            var target = launchedTarget as DebugTarget;
            if (target != null)
            {
                target.RemoveBreakedListener(this.TargetBreakedEvent);
            }
        }

        protected virtual DebugTarget GetDebuggingTarget()
        {
            if (this.TargetService == null)
            {
                return null;
            }
            // Null when no target service was found.
            return this.TargetService.GetCurrentTarget();
        }

        protected virtual void ResumeTarget()
        {
            IStatus status;
            var targetObj = this.GetDebuggingTarget();
            if (targetObj != null)
            {
                targetObj.Resume(0, 0, out status);
            }
        }
    }
}
