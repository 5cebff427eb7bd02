/*
 * Keeps the breakpoint rows of the data breakpoint tool window in step with the data breakpoint
 * service, and provides the window's commands. Service add, remove and change events reach the
 * private handlers through the UI thread wrappers at the end. Each handler that gets past its
 * guards patches Breakpoints and then recomputes which optional columns to show. Every row's
 * PropertyChanged is subscribed, so toggling its Status enables or disables the breakpoint in the
 * service; a row must be unsubscribed before it leaves the list. Debugger mode events drive row
 * highlighting and editability, and each command's availability depends on break mode (read
 * through Dte), the selection or IsEditable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.WhenHit;
using Teltarex.VsIde.AvrStudio.Utils.Command;
using EnvDTE;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	internal partial class DataBreakpointControlViewModel : DataBreakpointViewModelBase
	{
		/// <summary>
		/// Backs SelectedBreakpoint; null means no row is selected, which disables the edit,
		/// remove, toggle, hit count and when-hit commands.
		/// </summary>
		private DataBreakpointInfoViewModel _currentBreakpoint;
		/// <summary>
		/// Rows shown in the window, one per service breakpoint; the service remains the source of
		/// truth, and rows change only in response to its events or a full rebuild.
		/// </summary>
		private ObservableCollection<DataBreakpointInfoViewModel> _breakpoints;
		private readonly IDataBreakpointService _dataBreakpointService;
		private readonly IDataBreakpointDialogService _dataBreakpointDialogService;
		private RelayCommand _newCommand;
		private RelayCommand _editCommand;
		private RelayCommand _enableOrDisableAllBreakpointsCommand;
		private RelayCommand _removeAllBreakpointsCommand;
		private RelayCommand _removeCommand;
		private RelayCommand _hitcountCommand;
		private RelayCommand _whenHitCommand;
		private RelayCommand _enableOrDisableBreakpointCommand;
		/// <summary>
		/// Column visibility flags, recomputed by HideOptionalColumns from the service's current
		/// breakpoints.
		/// </summary>
		private bool _showLocationMask;
		private bool _showDataMask;
		private bool _showByteCount;
		private bool _showCondition;
		/// <summary>
		/// Used by the UI thread wrappers to run service event handlers on the thread that owns the
		/// bound collection.
		/// </summary>
		private readonly IDispatcher _dispatcher;

		#region IDataBreakpointService events

		/// <summary>
		/// Builds a row for each added id by looking it up in the service, appends the rows, then
		/// subscribes only these new rows, so earlier rows keep exactly one subscription each.
		/// </summary>
		private void DataBreakpointServiceOnBreakpointsAdded(object sender, BreakpointsChangedEventArgs bpArgs)
		{
			if (_dataBreakpointService == null)
				return;

			// A null or empty id list is a no-op, so column visibility is not recomputed either.
			if (bpArgs == null || bpArgs.BreakpointIds == null || !bpArgs.BreakpointIds.Any())
				return;

			ObservableCollection<DataBreakpointInfoViewModel> breakpoints = new ObservableCollection<DataBreakpointInfoViewModel>();
			foreach (string id in bpArgs.BreakpointIds)
			{
				IDataBreakpoint bp = _dataBreakpointService.GetDataBreakpoint(id);
				breakpoints.Add(new DataBreakpointInfoViewModel(bp));
			}

			foreach (DataBreakpointInfoViewModel bp in breakpoints)
			{
				Breakpoints.Add(bp);
			}

			RegisterEventHandlers(breakpoints);
			HideOptionalColumns();
		}

		/// <summary>
		/// Matching rows are gathered into a separate list first, because removing from Breakpoints
		/// while enumerating it would throw InvalidOperationException.
		/// </summary>
		private void DataBreakpointServiceOnBreakpointsRemoved(object sender, BreakpointsChangedEventArgs bpArgs)
		{
			if (_dataBreakpointService == null)
				return;

			if (bpArgs == null || bpArgs.BreakpointIds == null || !bpArgs.BreakpointIds.Any())
				return;

			ObservableCollection<DataBreakpointInfoViewModel> removedBreakpoints = new ObservableCollection<DataBreakpointInfoViewModel>();
			foreach (DataBreakpointInfoViewModel bp in Breakpoints)
			{
				if (bpArgs.BreakpointIds.Contains(bp.Id))
				{
					removedBreakpoints.Add(bp);
				}
			}

			// Handlers are detached before removal, so a removed row can no longer push Status
			// changes to the service.
			UnRegisterEventHandlers(removedBreakpoints);

			foreach (DataBreakpointInfoViewModel bp in removedBreakpoints)
			{
				Breakpoints.Remove(bp);
			}

			HideOptionalColumns();
		}

		/// <summary>
		/// Updates existing rows in place instead of replacing them, so bindings and the selected
		/// row keep the same objects; an id missing from the list or from the service is skipped.
		/// </summary>
		private void DataBreakpointServiceOnBreakpointsChanged(object sender, BreakpointsChangedEventArgs bpArgs)
		{
			if (_dataBreakpointService == null)
				return;

			if (bpArgs == null || bpArgs.BreakpointIds == null || !bpArgs.BreakpointIds.Any())
				return;

			foreach (string breakpointId in bpArgs.BreakpointIds)
			{
				DataBreakpointInfoViewModel oldInfo = Breakpoints.FirstOrDefault(bp => bp.Id == breakpointId);
				IDataBreakpoint newInfo = _dataBreakpointService.GetDataBreakpoint(breakpointId);
				if (oldInfo != null && newInfo != null)
					oldInfo.SetProperties(newInfo);
			}

			HideOptionalColumns();
		}
		#endregion

		#region IDebuggerEvents events

		/// <summary>
		/// All highlights are cleared first, so only the row of the breakpoint that caused this
		/// break ends up highlighted.
		/// </summary>
		private void OnDebuggerEnterDataBreakpointBreakMode(object sender, DataBreakpointBreakEventArgs dataBreakpointArgs)
		{
			if (dataBreakpointArgs == null)
			{
				return;
			}

			UnHighlightAll();
			HighlightBreakpoint(dataBreakpointArgs.DataBreakpointInfo.Id);
		}

		/// <summary>
		/// Runs the when-hit action. The trigger message is a format string that
		/// WhenHitMessageParser resolves against the thread that hit the breakpoint, and the result
		/// goes to the Debug pane of the output window. Returns early when the args are null or the
		/// config carries no TriggerInfo.
		/// </summary>
		private void DataBreakpointServiceOnBreakpointTriggered(object sender, DataBreakpointTriggerEventArgs dataBreakpointArgs)
		{
			if (dataBreakpointArgs?.DataBreakpointInfo.Config.TriggerInfo == null)
			{
				return;
			}

			IDebugThread2 thread = dataBreakpointArgs.DebugThread;
			string messageFormat = dataBreakpointArgs.DataBreakpointInfo.Config.TriggerInfo.Message;

			WhenHitMessageParser messageParser = new WhenHitMessageParser(new WhenHitMessageResolver(thread));
			string resolvedMessage = messageParser.GetResolvedMessage(messageFormat);

			// CurrentDispatcher belongs to whichever thread is running this handler, so the output
			// write runs synchronously on that same thread.
			System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
				ATServiceProvider.StatusService.WriteOutputWindow(resolvedMessage, "Debug", StatusSeverity.Error));
		}

		/// <summary>
		/// Entering design mode means debugging has ended, so highlights are cleared and rows
		/// become editable again.
		/// </summary>
		private void OnDebuggerEventsOnEnterDesignMode(dbgEventReason reason)
		{
			UnHighlightAll();
			SetBreakpointsEditableState(true);
		}

		/// <summary>
		/// While the target runs, rows are locked and highlights cleared. Break mode below unlocks
		/// them but leaves highlighting to the data breakpoint break handler.
		/// </summary>
		private void OnDebuggerEventsOnEnterRunMode(dbgEventReason reason)
		{
			UnHighlightAll();
			SetBreakpointsEditableState(false);
		}

		private void OnDebuggerEventsOnEnterBreakMode(dbgEventReason reason, ref dbgExecutionAction executionaction)
		{
			SetBreakpointsEditableState(true);
		}

		/// <summary>
		/// Only the cycle breaking config type lets editability follow the debugger mode; under any
		/// other config type every row keeps its current Editable value.
		/// </summary>
		private void SetBreakpointsEditableState(bool editable)
		{
			if (!AllowEditableStateChange())
				return;

			foreach (DataBreakpointInfoViewModel bp in Breakpoints)
			{
				bp.Editable = editable;
			}
		}
		private static bool AllowEditableStateChange()
		{
			return DataBreakpointConfigSelector.GetConfigType() == DataBreakpointConfigType.CycleBreaking;
		}
		#endregion

		private void UnHighlightAll()
		{
			foreach (DataBreakpointInfoViewModel bp in Breakpoints)
			{
				bp.Highlight = false;
			}
		}

		/// <summary>
		/// An id with no matching row is ignored, so a break on a breakpoint not yet in the list
		/// highlights nothing.
		/// </summary>
		private void HighlightBreakpoint(string id)
		{
			DataBreakpointInfoViewModel bp = _breakpoints.FirstOrDefault(breakpoint => breakpoint.Id == id);
			if (bp != null)
				bp.Highlight = true;
		}

		private DTE Dte { get; set; }

		#region Properties

		/// <summary>
		/// Full rebuild from the service. Handlers are detached from the old rows before the
		/// collection is replaced, so discarded rows stop calling the service. The selection is
		/// cleared because the old row objects are gone.
		/// </summary>
		private void UpdateBreakpoints()
		{
			UnRegisterEventHandlers(Breakpoints);
			Breakpoints = GetDataBreakpointInfoViewModels();
			RegisterEventHandlers(Breakpoints);

			SelectedBreakpoint = null;
			HideOptionalColumns();
		}

		private void RegisterEventHandlers(IEnumerable<DataBreakpointInfoViewModel> breakpoints)
		{
			foreach (DataBreakpointInfoViewModel bp in breakpoints)
			{
				bp.PropertyChanged += DataBreakpointInfoViewModelOnPropertyChanged;
			}
		}

		/// <summary>
		/// Tolerates null so it can run before Breakpoints has ever been assigned.
		/// </summary>
		private void UnRegisterEventHandlers(IEnumerable<DataBreakpointInfoViewModel> breakpoints)
		{
			if (breakpoints == null)
				return;

			foreach (DataBreakpointInfoViewModel bp in breakpoints)
			{
				bp.PropertyChanged -= DataBreakpointInfoViewModelOnPropertyChanged;
			}
		}

		/// <summary>
		/// Only Status changes reach the service: true enables the breakpoint by id and false
		/// disables it. All other row property changes are ignored here.
		/// </summary>
		private void DataBreakpointInfoViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			DataBreakpointInfoViewModel model = sender as DataBreakpointInfoViewModel;
			if (model == null)
				return;

			if (propertyChangedEventArgs.PropertyName == "Status")
			{
				if (model.Status)
					_dataBreakpointService.Enable(model.Id);
				else
					_dataBreakpointService.Disable(model.Id);
			}
		}

		/// <summary>
		/// Returns an empty collection instead of null when the service reports none, so
		/// Breakpoints is non-null after a rebuild.
		/// </summary>
		private ObservableCollection<DataBreakpointInfoViewModel> GetDataBreakpointInfoViewModels()
		{
			ObservableCollection<DataBreakpointInfoViewModel> infoViewModel = new ObservableCollection<DataBreakpointInfoViewModel>();
			IEnumerable<IDataBreakpoint> bps = _dataBreakpointService.DataBreakpoints;
			if (bps == null)
				return infoViewModel;

			foreach (IDataBreakpoint bp in bps)
			{
				infoViewModel.Add(new DataBreakpointInfoViewModel(bp));
			}

			return infoViewModel;
		}

		/// <summary>
		/// The setter swaps the whole collection and notifies bindings; single rows are added or
		/// removed through the collection itself.
		/// </summary>
		public ObservableCollection<DataBreakpointInfoViewModel> Breakpoints
		{
			get { return _breakpoints; }
			set
			{
				_breakpoints = value;
				OnPropertyChanged("Breakpoints");
			}
		}

		public DataBreakpointInfoViewModel SelectedBreakpoint
		{
			get { return _currentBreakpoint; }
			set
			{
				_currentBreakpoint = value;
				OnPropertyChanged("SelectedBreakpoint");
			}
		}

		internal bool IsBreakpointSelected
		{
			get { return SelectedBreakpoint != null; }
		}
		#endregion

		#region New command
		public ICommand NewCommand
		{
			get
			{
				return _newCommand ?? (_newCommand = new RelayCommand(NewBreakpoint, () => CanNew));
			}
		}

		/// <summary>
		/// New breakpoints can be created only while the debugger is in break mode.
		/// </summary>
		private bool CanNew
		{
			get { return IsDebuggerInBreakMode; }
		}

		/// <summary>
		/// A null dialog result means the user cancelled. A successful add does not touch
		/// Breakpoints directly; the row appears when the service raises its added event.
		/// Exceptions from the service are shown to the user instead of propagating.
		/// </summary>
		internal void NewBreakpoint()
		{
			DataBreakpointConfig config = _dataBreakpointDialogService.ShowDataBreakpointDialog();
			if (config != null)
			{
				try
				{
					_dataBreakpointService.AddBreakpoint(config);
				}
				catch (Exception e)
				{
					_dataBreakpointDialogService.ShowMessageBox(e.Message, "Failed to Add Data Breakpoint", MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// False when no DTE is available, which disables every command that needs break mode.
		/// </summary>
		internal bool IsDebuggerInBreakMode
		{
			get { return Dte != null && Dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode; }
		}
		#endregion

		#region Edit command
		public ICommand EditCommand
		{
			get
			{
				return _editCommand ?? (_editCommand = new RelayCommand(EditBreakpoint, () => CanEdit));
			}
		}

		private bool CanEdit
		{
			get { return IsBreakpointSelected && IsDebuggerInBreakMode; }
		}

		/// <summary>
		/// Editing is done as remove-then-add. If adding the new config throws, the old config is
		/// added back so the breakpoint is not lost, and the error is shown.
		/// </summary>
		internal void EditBreakpoint()
		{
			if (!IsBreakpointSelected)
				return;

			IDataBreakpoint oldBp = _dataBreakpointService.GetDataBreakpoint(SelectedBreakpoint.Id);

			DataBreakpointConfig config = _dataBreakpointDialogService.ShowDataBreakpointDialog(oldBp.Config);

			if (config != null)
			{
				_dataBreakpointService.Remove(SelectedBreakpoint.Id);

				try
				{
					_dataBreakpointService.AddBreakpoint(config);
				}
				catch (Exception e)
				{
					_dataBreakpointService.AddBreakpoint(oldBp.Config);
					_dataBreakpointDialogService.ShowMessageBox(e.Message, "Failed to Add Data Breakpoint", MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}
		}
		#endregion

		#region EnableOrDisableAllBreakpoints command
		public ICommand EnableOrDiableAllBreakpointsCommand
		{
			get
			{
				return _enableOrDisableAllBreakpointsCommand ?? (_enableOrDisableAllBreakpointsCommand =
					new RelayCommand(EnableOrDiableAllBreakpoints, () => CanEnableOrDisableAll));
			}
		}

		private bool CanEnableOrDisableAll
		{
			get { return IsEditable; }
		}

		/// <summary>
		/// The direction comes from the first breakpoint alone: if it is enabled, all breakpoints
		/// are disabled, otherwise all are enabled. Example: states on, off, on all become off;
		/// off, on both become on. A null or empty set does nothing.
		/// </summary>
		internal void EnableOrDiableAllBreakpoints()
		{
			IEnumerable<IDataBreakpoint> bps = _dataBreakpointService.DataBreakpoints;
			bool oldState = false;
			if (bps != null && bps.Any())
			{
				oldState = bps.First().Config.Enable;
			}
			else
			{
				return;
			}

			foreach (IDataBreakpoint bp in bps)
			{
				if (oldState)
					_dataBreakpointService.Disable(bp.Id);
				else
					_dataBreakpointService.Enable(bp.Id);
			}
		}
		#endregion

		#region EnableOrDisableBreakpoint command
		public ICommand EnableOrDisableBreakpointCommand
		{
			get
			{
				return _enableOrDisableBreakpointCommand ?? (_enableOrDisableBreakpointCommand =
					new RelayCommand(EnableOrDisableBreakpoint, () => CanEnableOrDisableBreakpoint));
			}
		}

		private bool CanEnableOrDisableBreakpoint
		{
			get { return IsBreakpointSelected && IsEditable; }
		}

		/// <summary>
		/// Flipping Status raises PropertyChanged, which
		/// DataBreakpointInfoViewModelOnPropertyChanged turns into an Enable or Disable call on the
		/// service.
		/// </summary>
		private void EnableOrDisableBreakpoint()
		{
			if (!IsBreakpointSelected)
				return;

			SelectedBreakpoint.Status = !SelectedBreakpoint.Status; // This triggers enable/disable
		}

		#endregion

		#region RemoveAllBreakpoints command
		public ICommand RemoveAllBreakpointsCommand
		{
			get
			{
				return _removeAllBreakpointsCommand ?? (_removeAllBreakpointsCommand =
					new RelayCommand(RemoveAllBreakpoints, () => CanRemoveAll));
			}
		}

		private bool CanRemoveAll
		{
			get { return IsEditable; }
		}

		/// <summary>
		/// Removes only on an explicit Yes; the rows then disappear through the service's removed
		/// event.
		/// </summary>
		internal void RemoveAllBreakpoints()
		{
			MessageBoxResult result = _dataBreakpointDialogService.ShowMessageBox("Remove all data breakpoints?", "Data Breakpoints",
				MessageBoxButton.YesNo, MessageBoxImage.Warning);
			if (result == MessageBoxResult.Yes)
			{
				_dataBreakpointService.RemoveAll();
			}
		}
		#endregion

		#region Remove command
		public ICommand RemoveCommand
		{
			get
			{
				return _removeCommand ?? (_removeCommand = new RelayCommand(RemoveBreakpoint, () => CanRemove));
			}
		}

		private bool CanRemove
		{
			get { return IsBreakpointSelected && IsEditable; }
		}

		internal void RemoveBreakpoint()
		{
			if (!IsBreakpointSelected)
				return;

			_dataBreakpointService.Remove(SelectedBreakpoint.Id);
		}

		#endregion

		#region Hitcount
		public ICommand HitcountCommand
		{
			get
			{
				return _hitcountCommand ?? (_hitcountCommand = new RelayCommand(EditHitCount, () => CanHitCount));
			}
		}

		private bool CanHitCount
		{
			get { return IsBreakpointSelected && IsDebuggerInBreakMode; }
		}

		/// <summary>
		/// currentHitCount is passed by ref so the dialog can return an edited value, which goes to
		/// the service together with the new hit count condition; a null condition means the user
		/// cancelled.
		/// </summary>
		internal void EditHitCount()
		{
			if (!IsBreakpointSelected)
				return;

			IDataBreakpoint bp = _dataBreakpointService.GetDataBreakpoint(SelectedBreakpoint.Id);

			uint currentHitCount = SelectedBreakpoint.CurrentHitCount;
			DataBreakpointHitCountInfo hitCountInfo =
				_dataBreakpointDialogService.ShowDataBreakpointHitCountDialog(bp.Config.HitCountInfo, ref currentHitCount);

			if (hitCountInfo != null)
			{
				try
				{
					_dataBreakpointService.ChangeHitCountCondition(SelectedBreakpoint.Id, hitCountInfo, currentHitCount);
				}
				catch (Exception e)
				{
					_dataBreakpointDialogService.ShowMessageBox(e.Message, "Failed to Add Data Breakpoint", MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}
		}

		#endregion

		#region WhenHit
		public ICommand WhenHitCommand
		{
			get
			{
				return _whenHitCommand ?? (_whenHitCommand = new RelayCommand(EditWhenHit, () => CanWhenHit));
			}
		}

		private bool CanWhenHit
		{
			get { return IsBreakpointSelected && IsDebuggerInBreakMode; }
		}

		/// <summary>
		/// A null dialog result means the user cancelled. Otherwise the new trigger info is stored
		/// in the service, where DataBreakpointServiceOnBreakpointTriggered later reads its
		/// message.
		/// </summary>
		internal void EditWhenHit()
		{
			if (!IsBreakpointSelected)
				return;

			IDataBreakpoint bp = _dataBreakpointService.GetDataBreakpoint(SelectedBreakpoint.Id);

			DataBreakpointTriggerInfo whenHitInfo =
				_dataBreakpointDialogService.ShowDataBreakpointWhenHitDialog(bp.Config.TriggerInfo);

			if (whenHitInfo != null)
			{
				try
				{
					_dataBreakpointService.ChangeWhenHitInformation(SelectedBreakpoint.Id, whenHitInfo);
				}
				catch (Exception e)
				{
					_dataBreakpointDialogService.ShowMessageBox(e.Message, "Failed to Add Data Breakpoint", MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}
		}
		#endregion

		/// <summary>
		/// True for an empty list, because All over no elements returns true; throws if Breakpoints
		/// has never been set.
		/// </summary>
		public bool IsEditable
		{
			get { return Breakpoints.All(bp => bp.Editable); }
		}

		#region Column layout
		/// <summary>
		/// A column is shown when at least one breakpoint in the service sets that field; this
		/// reads the service, not the rows. Example: one breakpoint with a LocationMask and none
		/// with a Condition gives ShowLocationMask true and ShowCondition false.
		/// </summary>
		private void HideOptionalColumns()
		{
			if (_dataBreakpointService == null)
				return;

			IEnumerable<IDataBreakpoint> bps = _dataBreakpointService.DataBreakpoints;
			if (bps == null)
				return;

			ShowLocationMask = bps.Any(bp => bp.Config.LocationMask.HasValue);
			ShowDataMask = bps.Any(bp => bp.Config.DataMask != null);
			ShowByteCount = bps.Any(bp => bp.Config.ByteCount.HasValue);

			ShowCondition = bps.Any(bp => bp.Config.Condition != null);
		}

		/// <summary>
		/// This setter and the three below notify only on an actual change, so repeated
		/// recomputation does not cause redundant layout updates.
		/// </summary>
		public bool ShowLocationMask
		{
			get { return _showLocationMask; }
			set
			{
				if (value == _showLocationMask)
					return;

				_showLocationMask = value;
				OnPropertyChanged("ShowLocationMask");
			}
		}

		public bool ShowDataMask
		{
			get { return _showDataMask; }
			set
			{
				if (value == _showDataMask)
					return;

				_showDataMask = value;
				OnPropertyChanged("ShowDataMask");
			}
		}

		public bool ShowByteCount
		{
			get { return _showByteCount; }
			set
			{
				if (value == _showByteCount)
					return;

				_showByteCount = value;
				OnPropertyChanged("ShowByteCount");
			}
		}

		public bool ShowCondition
		{
			get { return _showCondition; }
			set
			{
				if (value == _showCondition)
					return;

				_showCondition = value;
				OnPropertyChanged("ShowCondition");
			}
		}
		#endregion

		#region on UI thread wrappers
		/// <summary>
		/// Each wrapper runs its handler through _dispatcher, because the handlers change an
		/// ObservableCollection bound to the UI, which must be modified on its owning thread. With
		/// DataBreakpointControlDispatcher this is a synchronous Invoke, so the raising thread
		/// waits until the list is updated.
		/// </summary>
		private void OnBreakpointsChangedOnUiThread(object sender, BreakpointsChangedEventArgs bpArgs)
		{
			_dispatcher.Invoke(delegate { DataBreakpointServiceOnBreakpointsChanged(sender, bpArgs); });
		}

		private void OnBreakpointsRemovedOnUiThread(object sender, BreakpointsChangedEventArgs bpArgs)
		{
			_dispatcher.Invoke(delegate { DataBreakpointServiceOnBreakpointsRemoved(sender, bpArgs); });
		}

		private void OnBreakpointsAddedOnUiThread(object sender, BreakpointsChangedEventArgs bpArgs)
		{
			_dispatcher.Invoke(delegate { DataBreakpointServiceOnBreakpointsAdded(sender, bpArgs); });
		}

		private void OnDataBreakpointBrokenOnUiThread(object sender, DataBreakpointBreakEventArgs bpArgs)
		{
			_dispatcher.Invoke(delegate { OnDebuggerEnterDataBreakpointBreakMode(sender, bpArgs); });
		}

		private void OnDataBreakpointTriggeredOnUiThread(object sender, DataBreakpointTriggerEventArgs bpArgs)
		{
			_dispatcher.Invoke(delegate { DataBreakpointServiceOnBreakpointTriggered(sender, bpArgs); });
		}

		#endregion
	}
}
