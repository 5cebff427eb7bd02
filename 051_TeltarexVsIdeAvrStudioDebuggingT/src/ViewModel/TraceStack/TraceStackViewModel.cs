/*
 * Fills the trace stack tab with program-counter jumps reported by the coverage service while a
 * trace runs. Each batch arrives through an event and is turned into numbered TracePacket rows off
 * the UI thread. Each row is then appended on the dispatcher to a linked list capped at
 * NoOfRecords, dropping the oldest row. The last packet queued is remembered, so a batch starting
 * with the same jump increases that row's repeat count instead of adding a new row. The class also
 * tracks the selected packet, column and cell to open code, and holds trace-buffer settings for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Utils.CodeNavigation;
using Teltarex.VsIde.AvrStudio.Utils.ObservableLinkedList;
using ObvaFen.UI.Wizard;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceStack
{
    public class TraceStackViewModel : TraceTabBaseViewModel
    {
        #region Constructor

        public TraceStackViewModel(ICoverageService coverageService, ICodeLocator codeLocator, ICodeOpener codeOpener, IDispatcher dispatcher, ITraceStatusIndicator statusIndicator) : base(statusIndicator)
        {
            _coverageService = coverageService;
            _codeLocator = codeLocator;
            _dispatcher = dispatcher;
            _codeOpener = codeOpener;
            InitTraceSettingsInfo();
            // A cleared list has no last row, so the next batch's first jump is not merged into a
            // row that was removed.
            _tracePackets.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    _lastQueuedPacket = null;
            };
            // Double click passes true, so an address with no code location is still handed to the
            // code opener.
            DoubleClickCommand = new RelayCommand(() => OpenCodeCommand(true)); //double click event expect open source file if available
        }

        #endregion 

        #region Dependency Properties

        /// <summary>
        /// Command executed on double click to open the code of the selected cell.
        /// </summary>
        public ICommand DoubleClickCommand { get; set; }

        /// <summary>
        /// This command navigates to the selected cell
        /// </summary>
        public ICommand CellNavigateCommand { get; set; }

        // Using a DependencyProperty as the backing store for DataGrid.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataGridProperty =
            DependencyProperty.RegisterAttached("DataGrid", typeof(DataGrid), typeof(TraceStackViewModel),
            new FrameworkPropertyMetadata(OnDataGridChanged));

        public static void SetDataGrid(DependencyObject element, DataGrid? value)
        {
            element.SetValue(DataGridProperty, value);
        }

        public static DataGrid? GetDataGrid(DependencyObject element)
        {
            return (DataGrid?)element.GetValue(DataGridProperty);
        }

        #endregion // DependencyProperties

        #region Defaults and Setter

        /// <summary>
        /// Static, so it is shared by every instance. It holds the element the attached property
        /// was set on, or null when that element is not a DataGrid.
        /// </summary>
        public static DataGrid? dataGrid = null;

        // Invoked when the DataGrid property is changed.
        public static void OnDataGridChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            dataGrid = obj as DataGrid;
        }

        public ObservableLinkedList<TracePacket> TracePackets
        {
            get
            {
                return _tracePackets;
            }
        }

        #endregion // Defaults and Setter

        #region TraceTabBaseViewModel implementation

        public override string GetHelpIdentifier()
        {
            return "Teltarex.VsIde.AvrStudio.Debugging.TraceView.Stack";
        }

        #endregion // TraceTabBaseViewModel implementation

        #region IDevTools implementation

        /// <summary>
        /// Row cap checked on each add: when the list already holds at least this many rows, the
        /// oldest is removed before the new one is appended.
        /// </summary>
        private uint _noOfRecords = 20000;

        /// <summary>
        /// The no Of Records of Considered for viewing.
        /// </summary>
        public uint NoOfRecords
        {
            get
            {
                return _noOfRecords;
            }
            set
            {
                _noOfRecords = value;
                RaisePropertyChanged("NoOfRecords");
            }
        }

        

        private TracePacket? _selectedPacket;

        public TracePacket? SelectedPacket
        {
            get
            {
                return _selectedPacket;
            }
            set
            {
                // Deselects the cell currently in CellInfo before announcing the new packet.
                _selectedPacket = value;
                SetCellSelectionState(false);
                RaisePropertyChanged("SelectedPacket");
            }
        }

        public Dictionary<TraceSettings, ulong?> TraceSettingInfo { get; private set; }

        private DataGridCellInfo _cellInfo;

        public DataGridCellInfo CellInfo
        {
            get
            {
                return _cellInfo;
            }
            set
            {
                // A cell without a column deselects the current cell and keeps the previous
                // CellInfo.
                if (value.Column == null)
                {
                    SetCellSelectionState(false);
                    return;
                }
                _cellInfo = value;
                RaisePropertyChanged("CellInfo");
            }
        }

        private DataGridColumn? _selectedColumn = null;

        public DataGridColumn? SelectedColumn
        {
            get
            {
                return _selectedColumn;
            }
            set
            {
                _selectedColumn = value;
                RaisePropertyChanged("SelectedColumn");
            }
        }

        private ulong _selectedIndex;

        public ulong SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        protected override void NotifyTraceStart()
        {
            _coverageService.PCTraceDataAvailableEvent += OnPCTraceDataReceived;
            // Restarts sequence numbers so the first row of a new trace is 1. Existing rows are
            // not cleared here.
            _packetCount = 0;
        }

        protected override void NotifyTraceStop()
        {
            // Only unsubscribes, so rows already queued on the dispatcher are still added.
            _coverageService.PCTraceDataAvailableEvent -= OnPCTraceDataReceived;
        }

        internal void OpenCodeLocation(ulong address, CodeLocation codeLocation)
        {
            try
            {
                _codeOpener.OpenCode(Tuple.Create<ulong, CodeLocation?>(address, codeLocation));
            }
            catch (Exception)
            {
                IStatusReportService? statusService = ATServiceProvider.StatusService;
                if (statusService != null)
                {
                    // The address is shown as lower-case hex, for example 0x1a2.
                    string messageText = string.Format("Unable to open the source file corresponding to address: 0x{0:x}.",
                                                       address);
                    IStatus status = new Status(42000,
                                                StatusSeverity.Error, messageText);
                    statusService.ReportStatus(status);
                }
            }
        }

        /// <summary>
        /// Updates the shared dictionary in place and raises one change for the whole dictionary.
        /// The nulls written by SetErrorTraceSettingsInfo stay distinct from the zeros written by
        /// the reset and init paths.
        /// </summary>
        public void UpdateTraceSettingsInfo(ulong startAddress, ulong traceSize)
        {
            TraceSettingInfo[TraceSettings.StartAddress] = startAddress;
            TraceSettingInfo[TraceSettings.TraceSize] = traceSize;
            RaisePropertyChanged("TraceSettingInfo");
        }

        public void SetErrorTraceSettingsInfo()
        {
            TraceSettingInfo[TraceSettings.StartAddress] = null;
            TraceSettingInfo[TraceSettings.TraceSize] = null;
            RaisePropertyChanged("TraceSettingInfo");
        }

        public void ResetTraceSettingsInfo()
        {
            UpdateTraceSettingsInfo(0, 0);
        }

        private void InitTraceSettingsInfo()
        {
            // Both keys exist from construction, so the update methods can assign by key.
            TraceSettingInfo = new Dictionary<TraceSettings, ulong?>
            {
                {TraceSettings.StartAddress, 0},
                {TraceSettings.TraceSize, 0}
            };
            RaisePropertyChanged("TraceSettingInfo");
        }

        public void SetCellSelectionState(bool select)
        {
            DataGridHelper helper = new DataGridHelper();
            // The helper resolves the grid cell for CellInfo, and when no cell is found nothing is
            // selected or focused.
            var cell = helper.GetCell(CellInfo);

            if (cell != null)
            {
                cell.IsSelected = select;
                if (select)
                {
                    cell.Focus();
                }
            }
        }

        private void OnPCTraceDataReceived(object sender, PCTraceDataEventArgs e)
        {
            // Runs on whatever thread raises the event. Rows are built here, and only the list
            // changes go through the dispatcher.
            IEnumerable<PCChangeInfo>? locs = e.TraceData;
            if (locs == null)
                return;

            // Must run before the loop, because it compares against the last packet queued by the
            // previous batch before this batch overwrites it.
            bool handledFirstPacket = HandleFirstPacket(locs);
            bool first = true;

            foreach (var pc in locs)
            {
                if (first == true)
                {
                    first = false;
                    if (handledFirstPacket)
                    {
                        continue;
                    }
                }
                _packetCount++; // Duplicate records will be considered as seperate lines
                CodeLocation? src = _codeLocator.GetCodeLocation(pc.SourceAddress);
                CodeLocation? dest = _codeLocator.GetCodeLocation(pc.DestinationAddress);
                // A repeat count of 0 or 1 shows as no count, while a count of 3 stays 3.
                uint? repeatCount = pc.RepeatCount <= 1 ? null : (uint?)pc.RepeatCount;
                TracePacket packet = new TracePacket(_packetCount, pc.SourceAddress, src,
                                                        pc.DestinationAddress, dest,
                                                        repeatCount, pc.IsException);
                // Set before the row reaches the UI, so the next batch merges into this packet
                // even while it is still queued on the dispatcher.
                _lastQueuedPacket = packet;

                _dispatcher.BeginInvoke(() =>
                {
                    if (_tracePackets.Count >= _noOfRecords)
                        _tracePackets.RemoveFirst();
                    _tracePackets.AddLast(packet); //data get added in chronologically order
                });
            }
        }

        private bool HandleFirstPacket(IEnumerable<PCChangeInfo> locs)
        {
            // Copied to a local so the dispatcher callback updates this packet even if a Reset
            // clears the field before the callback runs.
            TracePacket? lastPacketInUI = _lastQueuedPacket;
            PCChangeInfo firstLocPacketInCurrentLot = locs.First();

            //we should not add first packet to the list as its already added
            if (
                ( //if the last packet is new packet
                    lastPacketInUI == null ||
                    lastPacketInUI.Source == null ||
                    lastPacketInUI.Destination == null) ||
                lastPacketInUI.Source.Address !=
                firstLocPacketInCurrentLot.SourceAddress ||
                lastPacketInUI.Destination.Address !=
                firstLocPacketInCurrentLot.DestinationAddress)
                return false;
            else
            {
                // A merge needs equal source and destination addresses. The count update runs on
                // the dispatcher: a row with no count is first set to 1 for its own jump, then the
                // new entry's count is added, so a null row merged with an entry of 4 becomes 5.
                _dispatcher.BeginInvoke(() =>
                {
                    if (lastPacketInUI.RepeatCount == null)
                        lastPacketInUI.RepeatCount = 1;

                    lastPacketInUI.RepeatCount += firstLocPacketInCurrentLot.RepeatCount;
                });
                // True tells the caller to skip the batch's first entry, which was merged into the
                // existing row.
                return true;
            }
        }

        public void OpenCodeCommand(bool openDisassemblyIfNoSource)
        {
            TracePacket? packet = SelectedPacket;
            if (packet != null && SelectedColumn != null)
            {
                CodeLocationInfo? codeInfo = null;
                // The column header selects which side of the jump to open, and any other column
                // opens nothing.
                if (Equals(SelectedColumn.Header, "Source"))
                {
                    codeInfo = packet.Source;
                }
                else if (Equals(SelectedColumn.Header, "Destination"))
                {
                    codeInfo = packet.Destination;
                }

                if (codeInfo != null )
                {
                    // Without the fallback flag, a side with no code location is not opened.
                    if (!openDisassemblyIfNoSource && codeInfo.CodeLocation == null)
                        return;

                    OpenCodeLocation(codeInfo.Address, codeInfo.CodeLocation);
                    // Selects and focuses the cell after the open attempt, including after a
                    // reported failure.
                    SetCellSelectionState(true);
                }
            }
        }

        #endregion // IDevTools implementation

        #region Fields
        /// <summary>
        /// In this class the list is only added to and trimmed inside dispatcher callbacks.
        /// </summary>
        private readonly ObservableLinkedList<TracePacket> _tracePackets = new ObservableLinkedList<TracePacket>();
        private ICoverageService? _coverageService;
        private ICodeLocator? _codeLocator;
        /// <summary>
        /// Incremented for each new row, including rows carrying a repeat count, and reset when a
        /// trace starts.
        /// </summary>
        private ulong _packetCount;
        private TracePacket? _lastQueuedPacket;

        private readonly IDispatcher _dispatcher;
        private ICodeOpener? _codeOpener;

        #endregion

        } // TraceStackViewModel class
} // Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceStack namespace
