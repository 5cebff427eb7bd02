/*
 * Drives a trace tool window: it owns the start, stop, clear, settings, highlight, hit-count,
 * navigation and export commands, and gives one coverage service, code locator and code opener to
 * both a trace-stack tab and a statistics tab. Starting a trace reads settings from a selector,
 * clears old packets, then asks the coverage service to start with a buffer, start address and
 * size taken from those settings. On success it sets IsTraceStarted and announces
 * TraceAction.Start through both the event publisher and TraceStatusChanged; stopping does the
 * same with TraceAction.Stop. The F1 help keyword is rewritten after tab changes and button
 * actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;
using ObvaFen;
using ObvaFen.Services;
using ObvaFen.UI.Wizard;
using Teltarex.VsIde.AVRStudio;
using Teltarex.VsIde.AVRStudio.Shell;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Command;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Implementations;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.View;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceSetting;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceStack;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Utils.CodeNavigation;
using Teltarex.VsIde.AvrStudio.Utils.ObservableLinkedList;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using SDTE=Microsoft.VisualStudio.Shell.Interop.SDTE;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel
{
    /// <summary>
    /// Picks which F1 keyword UpdateUserContext writes: Tab uses the selected tab's help
    /// identifier, Buttons uses one fixed options keyword.
    /// </summary>
    enum UIContext { Tab, Buttons };
    /// <summary>
    /// Control View Model.
    /// </summary>
    internal partial class TraceViewControlVM : INotifyPropertyChanged, ITraceStatusIndicator
    {
        /// <summary>
        /// Lets a failure to read trace settings in OnStartCommand open the settings window, by
        /// calling the owner's private OnSettingsCommand from outside the owner.
        /// </summary>
        private class TraceSettingsRetrieveFailureHandler:ITraceSettingsRetrieveFailureHandler
        {
            private readonly TraceViewControlVM _traceViewControlVm;
            public TraceSettingsRetrieveFailureHandler(TraceViewControlVM traceSettingsViewModel)
            {
                _traceViewControlVm = traceSettingsViewModel;
            }
            public void Handle()
            {
                _traceViewControlVm.OnSettingsCommand();
            }
        }

        /// <summary>
        /// Commands are built first, but their can-execute lambdas only read state when queried, so
        /// they do not need the tab view models yet. InitializeDataContext must run last because it
        /// needs _codeLocator and _codeOpener.
        /// </summary>
        public TraceViewControlVM()
        {
            IsDebuggerInBreakMode = false;
            InitializeUICommands();
            InitializeDTEComponents(ATServiceProvider.GetService<SDTE, DTE>());
            var targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
            _codeLocator = CodeNavigationFactory.CreateCodeLocator(targetService);
            _codeOpener = CodeNavigationFactory.CreateCodeOpener();
            TraceViewEventPublisher = Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceViewEventPublisher.Instance;
            // Deferred: the factory runs on every Start, so each start gets a fresh selector built
            // from the current target service and device reader.
            _lazyTraceSettingsSelector = () => TraceSettingsSelectorFactory.CreateTraceSettingsSelector(targetService, _devicePropertyReader);
            _traceSettingsRetrieveFailureHandler = new TraceSettingsRetrieveFailureHandler(this);
            InitializeDataContext();
        }

        /// <summary>
        /// Takes its collaborators from the caller instead of from the service provider; the
        /// selector lambda hands back the same given instance on every Start.
        /// </summary>
        public TraceViewControlVM(ICodeOpener codeOpener, ICodeLocator codeLocator, 
            IDispatcher dispatcher, ITraceSettingsSelector traceSettingsSelector, ITraceSettingsRetrieveFailureHandler traceSettingsRetrieveFailureHandler)
        {
            IsDebuggerInBreakMode = false;
            InitializeUICommands();
            InitializeDTEComponents(ATServiceProvider.GetService<SDTE, DTE>());
            _codeOpener = codeOpener;
            _codeLocator = codeLocator;
            _lazyTraceSettingsSelector = () => traceSettingsSelector;
            _traceSettingsRetrieveFailureHandler = traceSettingsRetrieveFailureHandler;
            InitializeDataContext();
        }

        #region Commands
        public ICommand StartCommand { get; private set; }

        public ICommand StopCommand { get; private set; }

        public ICommand SettingsCommand { get; private set; }

        public ICommand ClearCommand { get; private set; }

        public ICommand HighlightCommand { get; private set; }

        public ICommand HitCountCommand { get; private set; }

        public ICommand UpCommand { get; private set; }

        public ICommand DownCommand { get; private set; }

        public ICommand CoverageCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        #endregion

        #region ViewModel Properties

        /// <summary>
        /// Holds the trace packet list that TracePackets, Clear, navigation and the
        /// IsTracePacketsAvailable checks all read.
        /// </summary>
        public TraceStackViewModel TraceStackViewModel
        {
            get { return _traceStackViewModel; }
            set
            {
                _traceStackViewModel = value;
                RaisePropertyChanged(nameof(TraceStackViewModel));
            }
        }

        public TraceStatisticsViewModel TraceStatisticsViewModel
        {
            get { return _traceStatisticsViewModel; }
            set {
                _traceStatisticsViewModel = value;
                RaisePropertyChanged(nameof(TraceStatisticsViewModel));
            }
        }

        /// <summary>
        /// Setting this also refreshes the F1 keyword, which uses the type of the new value to
        /// choose between the stack and statistics help identifiers.
        /// </summary>
        public TraceTabBaseViewModel SelectedTabViewModel
        {
            get { return _selectedTabViewModel; }
            set
            {
                _selectedTabViewModel = value;
                RaisePropertyChanged(nameof(SelectedTabViewModel));
                UpdateUserContext(UIContext.Tab);
            }
        }

        /// <summary>
        /// Resolved through TraceStackViewModel on every access, so it points at whatever packet
        /// list the current stack view model holds.
        /// </summary>
        private ObservableLinkedList<TracePacket> TracePackets => TraceStackViewModel.TracePackets;

        public ICoverageService CoverageService { get; internal set; }

        public IVsUserContext Context { get; set; }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<TraceActionEventArgs> TraceStatusChanged;

        /// <summary>
        /// The explicit interface event adds and removes handlers under eventLock, writing to the
        /// same delegate that the public TraceStatusChanged event uses.
        /// </summary>
        event EventHandler<TraceActionEventArgs> ITraceStatusIndicator.TraceStatusChanged
        {
            add
            {
                lock (eventLock)
                {
                    TraceStatusChanged += value;
                }
            }
            remove
            {
                lock (eventLock)
                {
                    TraceStatusChanged -= value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Synchronized locks on this instance, so concurrent lookups run one at a time. Any
        /// exception from the locator is reported as a status warning and gives false instead of
        /// propagating; a null location also gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool IsSourceAvailable(ulong address)
        {
            try
            {
                var codeLocation = _codeLocator.GetCodeLocation(address);
                return codeLocation != null;
            }
            catch (Exception)
            {
                ReportStatus($"Unable to find the source file details: {address}.");
            }
            return false;
        }

        #region Privates

        /// <summary>
        /// helper method
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler into a local first means a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler propertyChangedHandler = PropertyChanged;
            if (propertyChangedHandler != null)
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        private object eventLock = new object();

        /// <summary>
        /// Reads the device name from the startup project; the same reader feeds CanTraceBeEnabled,
        /// the settings selector factory and the settings window view model.
        /// </summary>
        private readonly DevicePropertyReader _devicePropertyReader = new DevicePropertyReader(ProjectUtils.GetDeviceNameFromStartUpProject);

        #endregion

        #region Properties

        internal ITraceViewEventPublisher TraceViewEventPublisher
        {
            get { return _traceViewEventPublisher; }
            set { _traceViewEventPublisher = value; }
        }

        /// <summary>
        /// Raises no notification under its own name; assigning it goes through IsSliderEnabled,
        /// whose setter raises the "IsSliderEnabled" change.
        /// </summary>
        public bool IsTraceStarted
        {
            get { return _isTraceStarted; }
            set
            {
                _isTraceStarted = value;
                IsSliderEnabled = !value;
            }
        }

        /// <summary>
        /// The getter is derived from _isTraceStarted, and the assigned value is ignored: the
        /// setter only raises the change notification.
        /// </summary>
        public bool IsSliderEnabled
        {
            get { return !_isTraceStarted; }
            set
            {
                RaisePropertyChanged("IsSliderEnabled");
            }
        }

        /// <summary>
        /// Assigning the current value returns early, so bindings are not told about a change that
        /// did not happen.
        /// </summary>
        public bool HitCount
        {
            get { return _hitCount; }
            set
            {
                if (value == _hitCount)
                    return;
                _hitCount = value;
                RaisePropertyChanged("HitCount");
            }
        }

        public bool HighlightCode
        {
            get { return _highlightCode; }
            set
            {
                if (value == _highlightCode)
                    return;
                _highlightCode = value;
                RaisePropertyChanged("HighlightCode");
            }
        }

        /// <summary>
        /// The name raised here must match the "IsDebuggerInBreakMode" string that the Start, Up,
        /// Down and Export commands pass to ListenOn.
        /// </summary>
        public bool IsDebuggerInBreakMode
        {
            get { return _isDebuggerInBreakMode; }
            set
            {
                if (value == _isDebuggerInBreakMode)
                    return;
                _isDebuggerInBreakMode = value;
                RaisePropertyChanged("IsDebuggerInBreakMode");
            }
        }

        /// <summary>
        /// Start is offered only when the debugger is in break mode, no trace is running, and a
        /// solution with a loaded project is open.
        /// </summary>
        internal bool StartButtonStatus => IsDebuggerInBreakMode && !IsTraceStarted && SolutionHelper.IsSolutionLoadedAndContainsLoadedProject();
        internal bool IsTracePacketsAvailable => TracePackets.Count > 0;
        #endregion

        #region Private Methods
        private void InitializeUICommands()
        {
            // ListenOn receives the dispatcher of the thread running the constructor, so the view
            // model should be built on the UI thread.
            StartCommand = new DelegateCommand(OnStartCommand, () => StartButtonStatus).ListenOn(this, "IsDebuggerInBreakMode", Dispatcher.CurrentDispatcher);
            StopCommand = new RelayCommand(OnStopCommand, () => IsTraceStarted);
            SettingsCommand = new RelayCommand(OnSettingsCommand);
            ClearCommand = new RelayCommand(OnClearCommand, () => IsTracePacketsAvailable);
            HighlightCommand = new RelayCommand(OnHighlightCommand);
            HitCountCommand = new RelayCommand(OnHitCountCommand);
            UpCommand = new DelegateCommand(() => ExceptionNavigateCommand(Navigate.BeforeCurrent),
                () => IsDebuggerInBreakMode && IsTracePacketsAvailable).ListenOn(this, "IsDebuggerInBreakMode", Dispatcher.CurrentDispatcher);
            DownCommand = new DelegateCommand(() => ExceptionNavigateCommand(Navigate.AfterCurrent),
                () => IsDebuggerInBreakMode && IsTracePacketsAvailable).ListenOn(this, "IsDebuggerInBreakMode", Dispatcher.CurrentDispatcher);
            ExportCommand = new DelegateCommand(OnExportCommand, () => IsDebuggerInBreakMode && IsTracePacketsAvailable).
                ListenOn(this, "IsDebuggerInBreakMode", System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Trace is possible in a loaded solution when the simulator is the tool or the device
        /// supports MTB or NanoTrace. It is virtual, so a subclass can replace the check.
        /// </summary>
        protected virtual bool CanTraceBeEnabled()
        {
            return SolutionHelper.IsSolutionLoadedAndContainsLoadedProject() && 
                   (ProjectUtils.IsSimulatorSelectedInStartUpProject() || _devicePropertyReader.IsMtbSupported() || _devicePropertyReader.IsNanoTraceSupported());
        }

        /// <summary>
        /// Leaving debugging stops any running trace, which publishes Stop, and resets the settings
        /// information shown in the stack tab.
        /// </summary>
        private void _debuggerEvents_OnEnterDesignMode(dbgEventReason Reason)
        {
            IsDebuggerInBreakMode = false;
            OnStopCommand();
            _traceStackViewModel.ResetTraceSettingsInfo();
        }

        private void debuggerEvents_OnEnterBreakMode(dbgEventReason Reason, ref dbgExecutionAction ExecutionAction)
        {
            IsDebuggerInBreakMode = true;
        }

        private void InitializeDataContext()
        {
            // A coverage service set before this call is kept; otherwise the shared singleton is
            // used. Both tabs then get the same service, locator and opener, but each gets its own
            // dispatcher.
            if (CoverageService == null)
                CoverageService = Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage.CoverageService.Instance;
            TraceStackViewModel = new TraceStackViewModel(CoverageService, _codeLocator, _codeOpener, new TraceViewDispatcher(), this);
            TraceStatisticsViewModel = new TraceStatisticsViewModel(CoverageService, _codeLocator, _codeOpener, new TraceViewDispatcher(), this);
            // Assigned last, so the stack tab starts selected; this also calls UpdateUserContext,
            // which does nothing while Context is null.
            SelectedTabViewModel = TraceStackViewModel;
        }

        private void OnStartCommand()
        {
            if (!CanTraceBeEnabled())
            {
                ReportStatus("Operation not supported. Select a device which supports trace (MTB/NanoTrace) or select simulator as Tool");
                return;
            }

            // When the selector or its SelectTraceSettings call fails, nothing has been cleared or
            // started yet.
            var traceSettingsSelector = _lazyTraceSettingsSelector();
            if (traceSettingsSelector == null)
            {
                ReportStatus("Couldn't start trace");
                return;
            }
            Dictionary<TraceSettings, ulong> options;
            try
            {
                options = traceSettingsSelector.SelectTraceSettings();
                var startAddress = options[TraceSettings.StartAddress];
                var traceSize = options[TraceSettings.TraceSize];
                _traceStackViewModel.UpdateTraceSettingsInfo( startAddress, traceSize);
            }
            catch (Exception)
            {
                // Any exception while selecting settings, including a missing StartAddress or
                // TraceSize key, marks the settings info as an error and goes to the failure
                // handler. The default handler opens the settings window.
                _traceStackViewModel.SetErrorTraceSettingsInfo();
                _traceSettingsRetrieveFailureHandler.Handle();
                return;
            }

            // Old packets are cleared before coverage starts, so a new trace never mixes with the
            // last one.
            OnClearCommand();// Clear old packets.
            var option = new Dictionary<string, object>();
            // The buffer is ten times the trace size; for example, a TraceSize of 512 gives a
            // BufferSize of 5120. Convert.ToInt32 throws OverflowException for any value above
            // Int32.MaxValue.
            option.Add("BufferSize", Convert.ToInt32(10ul*options[TraceSettings.TraceSize]));
            option.Add("PCTraceStartingLocation", Convert.ToInt32(options[TraceSettings.StartAddress]));
            option.Add("PCTraceSize", Convert.ToInt32(options[TraceSettings.TraceSize]));
            option.Add("EventRecorder", "WaitableMemoryEventRecorder");

            // If the service refuses to start, IsTraceStarted is set to false and nothing is
            // published, so listeners only ever see Start after a successful start.
            if (!CoverageService.StartCoverage(option))
            {
                IsTraceStarted = false;
                return;
            }
            IsTraceStarted = true;
            TraceViewEventPublisher.PublishTraceActionChangeEvent(TraceAction.Start);
            TraceStatusChanged?.Invoke(this, new TraceActionEventArgs(TraceAction.Start));
            UpdateUserContext(UIContext.Buttons);
        }

        /// <summary>
        /// Reports a warning-level status when a status service is available; with none, the
        /// message is silently dropped.
        /// </summary>
        private static void ReportStatus(string message)
        {
            var statusService = ATServiceProvider.StatusService;
            if (statusService != null)
            {
                var status = new Status(42000, StatusSeverity.Warning, message);
                statusService.ReportStatus(status);
            }
        }

        /// <summary>
        /// Stops and publishes Stop without checking IsTraceStarted, so it also runs when design
        /// mode is entered with no trace active.
        /// </summary>
        void OnStopCommand()
        {
            CoverageService.StopCoverage();
            IsTraceStarted = false;
            TraceViewEventPublisher.PublishTraceActionChangeEvent(TraceAction.Stop);
            TraceStatusChanged?.Invoke(this, new TraceActionEventArgs(TraceAction.Stop));
            UpdateUserContext(UIContext.Buttons);
        }

        /// <summary>
        /// Walks the packet list from the first node. Each non-null result replaces
        /// packetReference, so for Up the last match before the current packet wins, and for Down
        /// the first match after it.
        /// </summary>
        private void ExceptionNavigateCommand(Navigate position)
        {
            TracePacket packetReference = null;
            LinkedListNode<TracePacket> packet = TracePackets.First;
            while (packet != null)
            {
                TracePacket detectedPacket = GetExpectionPacket(position, TraceStackViewModel.SelectedPacket, ref packet);
                if (detectedPacket != null)
                    packetReference = detectedPacket;
            }
            if (packetReference != null)
            {
                // With no valid cell yet, the first row's second column is chosen so there is a
                // cell to select; this indexes Items[0], which relies on the grid having at least
                // one row.
                if ((!TraceStackViewModel.CellInfo.IsValid) && TraceStackViewModel.dataGrid != null)
                    TraceStackViewModel.CellInfo = new System.Windows.Controls.DataGridCellInfo(TraceStackViewModel.dataGrid.Items[0], TraceStackViewModel.dataGrid.Columns[1]);
                TraceStackViewModel.SelectedPacket = packetReference;
                if (TraceStackViewModel.SelectedPacket != null && TraceStackViewModel.SelectedColumn!=null)
                    TraceStackViewModel.dataGrid.ScrollIntoView(TraceStackViewModel.SelectedPacket, TraceStackViewModel.SelectedColumn);
                TraceStackViewModel.SetCellSelectionState(true);
            }
        }

        /// <summary>
        /// Looks at one node per call and moves the node reference forward, or sets it to null to
        /// end the caller's loop. Example for BeforeCurrent with sequence numbers 1 to 5,
        /// exceptions at 2 and 4, and 5 selected: nodes 1 to 4 pass the less-than test, 2 and 4 are
        /// returned along the way, and node 5 ends the walk, so 4 is the result.
        /// </summary>
        private TracePacket GetExpectionPacket(Navigate position, TracePacket currentPacket, ref LinkedListNode<TracePacket> packet)
        {
            TracePacket packetReference = null;
            switch (position)
            {
                case Navigate.BeforeCurrent:
                    {
                        // With nothing selected, Up searches back from the last packet.
                        if (currentPacket == null)
                            currentPacket = TraceStackViewModel.TracePackets.Last.Value;
                        if (packet.Value.SequenceNo < currentPacket.SequenceNo)
                        {
                            if (packet.Value.IsException)
                                packetReference = packet.Value;
                            packet = packet.Next;
                        }
                        else
                            packet = null;
                        break;
                    }

                case Navigate.AfterCurrent:
                    {
                        // With nothing selected, Down searches forward from the first packet.
                        // Example: with 2 selected and exceptions at 2 and 4, nodes 1 to 3 are
                        // skipped and 4 is returned, which ends the walk.
                        if (currentPacket == null)
                            currentPacket = TraceStackViewModel.TracePackets.First.Value;
                        if (packet.Value.SequenceNo > currentPacket.SequenceNo && packet.Value.IsException)
                        {
                            packetReference = packet.Value;
                            packet = null;
                        }
                        else
                            packet = packet.Next;
                        break;
                    }
            }
            return packetReference;
        }

        private void OnSettingsCommand()
        {
            // The simulator check comes before CanTraceBeEnabled, so with the simulator chosen the
            // settings window never opens.
            if (ProjectUtils.IsSimulatorSelectedInStartUpProject())
            {
                ReportStatus("No additional configuration requried for Simulator trace.");
                return;
            }
            if (!CanTraceBeEnabled())
            {
                ReportStatus("Select a device which supports trace (MTB/NanoTrace).");
                return;
            }
            try
            {
                // Any exception while creating, initialising or showing the window becomes a
                // status warning; the F1 keyword is still reset afterwards.
                var traceSettingsVM = TraceSettingsViewModel.Create(_devicePropertyReader);
                traceSettingsVM.Init();
                var _traceSettingsWindow = new TraceSettingsView
                {
                    DataContext = traceSettingsVM
                };
                _traceSettingsWindow.ShowModal();
            }
            catch (Exception)
            {
                ReportStatus("Couldn't open Trace Settings window");
            }
            UpdateUserContext(UIContext.Buttons);
        }

        private void OnClearCommand()
        {
            // The local packet list is cleared even when no coverage service is set; the service's
            // trace is cleared only if one exists.
            TracePackets.Clear();
            if (CoverageService != null)
                CoverageService.ClearTrace();         
        }

        private void OnHitCountCommand()
        {
            TraceViewEventPublisher.PublishHitCountChangeEvent(HitCount);
        }

        private void OnHighlightCommand()
        {
            // Highlighting is published only where trace can be enabled; otherwise a warning is
            // shown and the F1 keyword is left as it was.
            if (!(CanTraceBeEnabled()))
            {
               ReportStatus("Trace not supported");
               return;
            }
            //Publish to event Aggregator.
            TraceViewEventPublisher.PublishHighlightChangeEvent(HighlightCode);
            UpdateUserContext(UIContext.Buttons);
        }

        private void OnExportCommand()
        {
            // Exports the statistics tab's top-level entries, passing the DTE object along with
            // them.
            new ExportCoverage(TraceStatisticsViewModel.StatisticsDataModel.Datas, _dte).ShowModal();
            UpdateUserContext(UIContext.Buttons);
        }

        private void UpdateUserContext(UIContext uiContext)
        {
            if (Context != null)
            {
                switch (uiContext)
                {
                    case UIContext.Buttons:
                        // Existing attributes are removed before the new one is added, so the
                        // context holds exactly one F1 keyword.
                        Context.RemoveAttribute(null, null);
                        Context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", "Teltarex.VsIde.AvrStudio.Debugging.TraceView.Options");
                        break;
                    case UIContext.Tab:
                        Context.RemoveAttribute(null, null);
                        if (SelectedTabViewModel is TraceStackViewModel)
                            Context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", TraceStackViewModel.GetHelpIdentifier());
                        else
                            Context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", TraceStatisticsViewModel.GetHelpIdentifier());
                        break;
                }
            }
        }

        /// <summary>
        /// Only leaves break mode; unlike _debuggerEvents_OnEnterDesignMode, it neither stops the
        /// trace nor resets the settings info.
        /// </summary>
        void debuggerEvents_OnEnterDesignMode(dbgEventReason reason)
        {
            IsDebuggerInBreakMode = false;
        }

        /// <summary>
        /// Every build, whatever its scope or action, clears the collected packets and the coverage
        /// service's trace.
        /// </summary>
        void _buildEvents_OnBuildDone(vsBuildScope scope, vsBuildAction action)
        {
            OnClearCommand();
        }
        #endregion
        #region DTE
        private DTE _dte;
        private EnvDTE.Events _events;
        private EnvDTE.DebuggerEvents _debuggerEvents;
        private EnvDTE.BuildEvents _buildEvents;
        private EnvDTE.SolutionEvents _solutionEvents;
        private bool _isTraceStarted;
        private bool _isDebuggerInBreakMode;
        private readonly ICodeOpener _codeOpener;
        private bool _highlightCode;
        private bool _hitCount;
        private ITraceViewEventPublisher _traceViewEventPublisher;
        private readonly ICodeLocator _codeLocator;
        private readonly Func<ITraceSettingsSelector> _lazyTraceSettingsSelector;
        private readonly ITraceSettingsRetrieveFailureHandler _traceSettingsRetrieveFailureHandler;
        private TraceStackViewModel _traceStackViewModel;
        private TraceStatisticsViewModel _traceStatisticsViewModel;
        private TraceTabBaseViewModel _selectedTabViewModel;
        #endregion
    }
}
