/*
 * A WPF dialog that connects the shared static ProgrammingLogic to a chosen tool, device and
 * interface, and then shows the pages that fit that combination. The three combo selections each
 * funnel into TargetSelectionChanged. It compares them with selectedCombination, the last applied
 * triple, and blanks the page frame until they match again. Apply runs the tool-binding task, and
 * UpdateConnectedDeviceAndToolInUI then selects the device and interface, rebuilds the page list
 * and records the new applied triple. Callbacks for log text, progress, voltage and signature are
 * marshalled onto the dispatcher before they touch controls. The last tool, device, interface and
 * log visibility, plus stored tool-to-device/interface pairs, are loaded from the registry at
 * construction and written back on close.
 */
using TargetCommands = Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using Teltarex.Programming;
using Teltarex.Programming.DialogPages;
using Teltarex.Programming.Tasks;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils;
using EnvDTE;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using MessageBox = System.Windows.MessageBox;
using DialogButton = ObvaFen.Services.DialogButton;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	public partial class ProgrammingDialog : DialogWindow, IProgrammingDialog
	{
		#region Members
		/// <summary>
		/// Value names under the "Programming" registry module. RegistryToolDeviceCombination gets
		/// a suffix of 1..N for each stored pair, and RegistryNumberofToolDeviceCombinations holds
		/// N.
		/// </summary>
		private const string RegistryModuleName = "Programming";
		private const string RegistryShowLogWindow = "ShowLogWindow";
		private const string RegistryLastTarget = "LastTarget";
		private const string RegistryLastDevice = "LastDevice";
		private const string RegistryLastInterface = "LastInterface";
		private const string RegistryToolDeviceCombination = "ToolDeviceCombination";
		private const string RegistryNumberofToolDeviceCombinations = "NumberofToolDeviceCombinations";

		/// <summary>
		/// Only the two constructors that take options set this. With the preselected-tool
		/// constructor it stays null, so the project settings are never consulted in that case.
		/// </summary>
		internal ProgrammingDialogOptions OptionsPage { get; private set; }

		/// <summary>
		/// Starts as the tool name read from the startup project. GetProjectSettings rewrites it to
		/// "ToolName (ToolNumber)" so it can be compared with TargetItem.Name. UpdateToolList
		/// clears it once it has selected a matching item.
		/// </summary>
		private string projectTool;

		/// <summary>
		/// These project values only apply when the selected tool's name equals projectTool.
		/// </summary>
		private string projectInterfaceName;
		private string projectDevice;
		private bool useProject;

		/// <summary>
		/// One-shot preferences: the tool passed to a constructor, or the last tool, device and
		/// interface read from the registry. Each is cleared after it has been applied once, so
		/// later user choices are not overridden.
		/// </summary>
		private IKnownTool preSelectedTarget;
		private string preSelectedTargetName = string.Empty;
		private string preSelectedDevice;
		private string preSelectedInterface;

		/// <summary>
		/// Holds the device currently typed or picked in the search box, which may not have been
		/// applied yet. CurrentDeviceName holds the applied device. DeviceChanged updates this
		/// field every time it runs.
		/// </summary>
		private String newDeviceName = String.Empty;
		/// <summary>
		/// Holds the interface from the stored pair for the selected tool. UpdateInterfaceList uses
		/// it once and then empties it.
		/// </summary>
		private string _previousUsedInterface;
		/// <summary>
		/// Filled lazily by GetDeviceService. Once non-null it is kept for the life of the dialog.
		/// </summary>
		private global::ObvaFen.Services.Device.IDeviceInfoService deviceService;
		/// <summary>
		/// Bound to the static one-argument GetProjectFileProperty, which GetProjectSettings calls
		/// through this delegate.
		/// </summary>
		private readonly Func<string, string> projectPropertyGetter = GetProjectFileProperty;
		/// <summary>
		/// Multicast list of voltage listeners. The constructor registers UpdateVtg, and
		/// VoltageRead calls the list directly on the UI thread.
		/// </summary>
		private ReadVtgDelegate readVtgList;

		/// <summary>
		/// Registered without metadata, so each starts at default(T): false for the flags, and
		/// Visible for the Visibility values, since Visible is the enum's zero member.
		/// </summary>
		private static readonly DependencyProperty IsOptionsProperty = DependencyProperty.Register("IsOptions", typeof(bool), typeof(ProgrammingDialog));
		private static readonly DependencyProperty EnableGuiProperty = DependencyProperty.Register("EnableGui", typeof(bool), typeof(ProgrammingDialog));
		private static readonly DependencyProperty EnableInfoGroupProperty = DependencyProperty.Register("EnableInfoGroup", typeof(bool), typeof(ProgrammingDialog));
		private static readonly DependencyProperty SimulatorVisibilityProperty = DependencyProperty.Register("SimulatorVisibility", typeof(Visibility), typeof(ProgrammingDialog));
		private static readonly DependencyProperty TargetChangedProperty = DependencyProperty.Register("TargetChanged", typeof(bool), typeof(ProgrammingDialog));
		private static readonly DependencyProperty ProjectloadedProperty = DependencyProperty.Register("Projectloaded", typeof(bool), typeof(ProgrammingDialog));
		private static readonly DependencyProperty CurrentTargetProperty = DependencyProperty.Register("CurrentTool", typeof(IKnownTool), typeof(ProgrammingDialog));
		/// <summary>
		/// Has no CLR wrapper. TargetChanged and SetGuiEnabled both write it as EnableGui
		/// &amp;&amp; !TargetChanged, so the frame is enabled only while the GUI is enabled and the
		/// applied combination is current.
		/// </summary>
		private static readonly DependencyProperty EnableFrameProperty = DependencyProperty.Register("EnableFrame", typeof(bool), typeof(ProgrammingDialog));
		private static readonly DependencyProperty JlinkPanelButtonVisibilityProperty = DependencyProperty.Register("JlinkPanelButtonVisibility", typeof(Visibility), typeof(ProgrammingDialog));

		/// <summary>
		/// This is just a single point of access to the programmingLogic application services
		/// </summary>
		private static readonly ProgrammingLogic programmingLogic = new ProgrammingLogic();

		/// <summary>
		/// Cache of reachable targets (IP targets).
		/// </summary>
		private static readonly List<IKnownTool> CheckedTargets = new List<IKnownTool>();

		/// <summary>
		/// A list of extra programming dialog pages injected by clients
		/// </summary>
		private static List<ProgDialogPage> extraPages = new List<ProgDialogPage>();

		/// <summary>
		/// Because user can change tool and/or device and/or interface while already connected, this structure holds the current
		/// selected combination, as opposed to what is currently applied and connected to. Since GUI fields is bound together in
		/// this way, this structure is set each time applied.
		/// </summary>
		private struct TargetCombination
		{
			/// <summary>
			/// Intrface holds the GuiProgrammingInterface ToString text, so it can be compared as a
			/// string with the interface combo's current item.
			/// </summary>
			public IKnownTool Tool;
			public string DeviceName;
			public string Intrface;
		}

		/// <summary>
		/// The last applied tool, device and interface. It starts with all fields null, so any
		/// first real selection counts as changed in TargetSelectionChanged.
		/// </summary>
		private TargetCombination selectedCombination;
		/// <summary>
		/// Maps tool Name to "device/interface". New keys are only written while fewer than ten
		/// entries exist. It is loaded from the registry in the constructor and saved in
		/// MainWindow_Closing.
		/// </summary>
		private readonly Dictionary<string, string> toolDeviceCombination = new Dictionary<string, string>();
		/// <summary>
		/// Makes SetCurrentTool run one call at a time. Monitor locks are re-entrant, so its
		/// recursive call on the same thread does not block.
		/// </summary>
		private readonly object setTargetLock = new object();
		/// <summary>
		/// An AutoResetEvent. UpdateToolList sets it when the current tool reappears under the
		/// other connection type, and SetCurrentTool waits on it for up to 30 seconds after
		/// requesting the mode switch.
		/// </summary>
		private readonly EventWaitHandle waitHandle = new AutoResetEvent(false);
		/// <summary>
		/// Items source of comboTargets. Its default collection view is given TargetTypeSorter in
		/// the constructor.
		/// </summary>
		private readonly TargetList targetList = new TargetList();
		/// <summary>
		/// The device information page from the latest UpdatePageList. UpdateSignature refreshes
		/// its properties after each signature read.
		/// </summary>
		private ProgDialogPage deviceInfoPage;
		/// <summary>
		/// A single InterfaceSettingsPage shared by every interface entry that has settings. It is
		/// created on first need and re-tagged with this dialog afterwards.
		/// </summary>
		private InterfaceSettingsPage _interfaceSetPage;

		/// <summary>
		/// Set by Apply when the user agrees to the mode switch. SetCurrentTool consumes it and
		/// resets it before sending the switch command.
		/// </summary>
		private bool switchCommMode;

		/// <summary>
		/// Keys into programmingTasks. Apply runs the binding task, Read_Signature_Click runs the
		/// signature task and ReadVtgButton_Click runs the voltage task, while MainWindow_Closing
		/// cancels all three.
		/// </summary>
		const int toolInfoWaitIndex = 1, deviceSignatureWaitIndex = 2, voltageWaitIndex = 3;
		IDictionary<int, ProgrammingTask> programmingTasks = new Dictionary<int, ProgrammingTask>();
		#endregion

		#region Construct
		/// <summary>
		/// Takes dialog options but no extra pages. UseProject is read from the options during
		/// initialization.
		/// </summary>
		public ProgrammingDialog(string helpTopic, ProgrammingDialogOptions programmingDialogOptions)
			: base(helpTopic)
		{
			this.OptionsPage = programmingDialogOptions;

			InitializeMainWindow();
		}

		/// <summary>
		/// The pages are merged into the static list after initialization. Union drops entries
		/// already present by default equality, and the merged list persists for every later
		/// dialog.
		/// </summary>
		public ProgrammingDialog(string helpTopic, ProgrammingDialogOptions programmingDialogOptions, IEnumerable<ProgDialogPage> extraPages)
			: base(helpTopic)
		{
			this.OptionsPage = programmingDialogOptions;

			InitializeMainWindow();
			ProgrammingDialog.extraPages = ProgrammingDialog.extraPages.Union(extraPages).ToList();
		}

		/// <summary>
		/// Leaves OptionsPage null, so project settings are not read. Because preSelectedTarget is
		/// set before InitializeMainWindow, the registry's last tool name is not loaded and
		/// preSelectedTargetName stays empty.
		/// </summary>
		public ProgrammingDialog(IKnownTool target, string helpTopic)
			: base(helpTopic)
		{
			preSelectedTarget = target;
			InitializeMainWindow();
		}

		/// <summary>
		/// Shared setup for all constructors. It wires the static ProgrammingLogic to this dialog,
		/// restores registry preferences, fills the tool list (which selects a tool and cascades
		/// into device and interface selection), and finally creates the three tasks.
		/// </summary>
		private void InitializeMainWindow()
		{
			if (programmingLogic != null)
			{
				// Lets set the programmingLogic mode to program before we register any callbacks or events
				programmingLogic.SetProgramMode();

				// Register all the event handlers
				programmingLogic.LogHandler = AddLogText;
				// These assignments overwrite the handlers left by any earlier dialog, so log and
				// progress output from the shared logic always goes to the newest dialog.
				programmingLogic.Progress = progress;
				programmingLogic.MainHandle = this;
			}

			// Set before InitializeComponent so bindings see defined values. An empty
			// CurrentDeviceName makes the first successful Apply treat any chosen device as new.
			CurrentDeviceName = string.Empty;
			IsOptions = false;

			InitializeComponent();
			EnableGui = true;
			SimulatorVisibility = Visibility.Visible;
			JlinkPanelButtonVisibility = Visibility.Collapsed;
			progressBar.Visibility = Visibility.Collapsed;
			// A match and a mismatch both route to DeviceChanged, so every edit of the device box
			// re-evaluates Apply, the interface list and the changed-state.
			searchDevice.SearchMatch += DeviceChanged;
			searchDevice.SearchMismatch += DeviceChanged;
			// The registry's last tool name is only used when no tool was handed to the
			// constructor.
			if (preSelectedTarget == null)
			{
				this.preSelectedTargetName = RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryLastTarget, string.Empty);
			}

			this.preSelectedDevice = RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryLastDevice, string.Empty);
			this.preSelectedInterface = RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryLastInterface, string.Empty);

			// Loaded before UpdateToolList runs, because selecting a tool looks up its stored
			// device/interface pair.
			GetStoredToolDeviceInterfaceCombinationsFromRegistry();

			var viewSource = CollectionViewSource.GetDefaultView(targetList);
			if (viewSource is ListCollectionView)
			{
				var view = viewSource as ListCollectionView;
				view.CustomSort = new TargetTypeSorter();
			}
			comboTargets.ItemsSource = targetList;

			if (programmingLogic != null)
			{
				// Update the list of targets and register for notifications in case something happens in the tool manager window
				programmingLogic.RegisterForToolNotifications(TargetsChanged);
			}

			Closing += MainWindow_Closing;

			RegisterVtgListener(UpdateVtg);

			// Project settings are read only when the options ask for project use and a startup
			// project is reported.
			ProjectLoaded = IsProjectloaded();
			if (this.OptionsPage != null)
			{
				useProject = this.OptionsPage.UseProject;
			}
			if (useProject && ProjectLoaded)
				GetProjectSettings();

			// update the list of available tools and it should cause a callback that selects the predetermined tool or saved setting
			UpdateToolList();
			UpdateDeviceListStatus();

			programmingTasks.Add(toolInfoWaitIndex, new BindToolAndDeviceTask());
			programmingTasks.Add(deviceSignatureWaitIndex, new ReadDeviceSignatureTask());
			programmingTasks.Add(voltageWaitIndex, new ReadVoltageTask());
		}

        /// <summary>
        /// This method provides a way for us to check if the packs are installed or
        /// dislpay proper message why we cannot load the page 
        /// </summary>
        private void UpdateDeviceListStatus()
        {
			// Only touches the pack service to see whether it throws. The exception message is
			// shown in the frame only when the frame has no content yet, so a page already shown
			// is not replaced.
			try
			{
				var ps = ATServiceProvider.PackService;    // just getting the service
			}
			catch (Exception ex)
			{
				if (this.frame.NavigationService.Content == null)
				{
					this.frame.Navigate(new EmptyPage(ex.Message));
				}
			}
		}

		/// <summary>
		/// Reads N entries stored as "tool/device/interface". Example: "ToolA/dev1/ISP" gives key
		/// ToolA with value "dev1/ISP". An entry that does not split into exactly three parts, such
		/// as one whose tool name contains '/', is skipped.
		/// </summary>
		private void GetStoredToolDeviceInterfaceCombinationsFromRegistry()
		{
			var numOfCombinations =
				RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryNumberofToolDeviceCombinations, 0);

			// A stored count of zero or less leaves the dictionary untouched.
			if (numOfCombinations <= 0)
				return;

			toolDeviceCombination.Clear();
			for (int i = 1; i <= numOfCombinations; i++)
			{
				var registrySetting =
					RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryToolDeviceCombination + i, string.Empty);

				if (string.IsNullOrEmpty(registrySetting))
					continue;

				var combinationData = registrySetting.Split('/');
				if (combinationData.Count() == 3)
					toolDeviceCombination[combinationData[0]] = combinationData[1] + "/" + combinationData[2];
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The log toggle defaults to shown when nothing is stored.
			togglButtonLog.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryShowLogWindow, true);
		}

		/// <summary>
		/// Stops running tasks, persists the selection, then detaches from the shared logic. Both
		/// OK and Cancel lead here, so state is saved either way.
		/// </summary>
		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// Cancel any programming task
			foreach (ProgrammingTask task in programmingTasks.Values)
			{
				if (task != null)
				{
					task.Cancel();
				}
			}

			// An unset toggle state is saved as shown.
			RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryShowLogWindow, togglButtonLog.IsChecked ?? true);
			if (CurrentTool != null)
				RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryLastTarget, CurrentTool.Name);

			// Saves the applied device, not the one typed in the box, so an empty string is saved
			// when nothing was applied.
			RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryLastDevice, CurrentDeviceName);

			//   If we are simulator, we shall not take comboInterface info
			if (!this.IsSimulator() && comboInterface.SelectedItem is GuiProgrammingInterface)
				RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryLastInterface, (comboInterface.SelectedItem as GuiProgrammingInterface).ToString());

			// Entries are rewritten as 1..Count. Higher-numbered entries from an earlier, larger
			// save remain in the registry, but the stored count keeps them from being read.
			int i = 0;
			foreach (var id in toolDeviceCombination)
			{
				i++;
				RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryToolDeviceCombination + i, id.Key + "/" + id.Value);
			}

			RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryNumberofToolDeviceCombinations,
				toolDeviceCombination.Count);

			// Unregistering and selecting no tool detach the shared logic from this dialog before
			// it closes.
			programmingLogic.UnregisterToolNotifications(TargetsChanged);
			programmingLogic.SelectTool(null);
		}

		/// <summary>
		/// Returns true once the device service is available. It keeps retrying the provider while
		/// the cached value is null.
		/// </summary>
		private bool GetDeviceService()
		{
			if (deviceService == null)
				deviceService = ATServiceProvider.DeviceService;
			return deviceService != null;
		}
		#endregion

		#region IProgrammingDialog members

		/// <summary>
		/// A fresh collection is built on every read. It holds the values of the first
		/// "OSCCAL_VALUE_ADDRESSES" group in each peripheral named "CPU", and it is empty when no
		/// device is selected. UpdatePageList uses its Count to decide whether to show the
		/// oscillator calibration page.
		/// </summary>
		public ObservableCollection<IValue> OscCalFrequencies
		{
            get
            {
				ObservableCollection<IValue> values = new ObservableCollection<IValue>();

				if (GetProgrammingLogic().Device != null)
				{
					foreach (var peripheral in GetProgrammingLogic().Device.Peripherals)
					{
						if (peripheral.Name == "CPU")
						{
							foreach (var valueGroup in peripheral.ValueGroups)
							{
								if (valueGroup.Name == "OSCCAL_VALUE_ADDRESSES")
								{
									foreach (var value in valueGroup.Value)
									{
										values.Add(value);
									}
									break;
								}
							}
						}
					}
				}
				return values;
			}
		}

		public bool IsOptions
		{
			get
			{
				return (bool)GetValue(ProgrammingDialog.IsOptionsProperty);
			}
			set
			{
				SetValue(ProgrammingDialog.IsOptionsProperty, value);
			}
		}

		/// <summary>
		/// The setter goes through SetGuiEnabled so it can be called from any thread and also keeps
		/// EnableFrame in step.
		/// </summary>
		public bool EnableGui
		{
			get
			{
				return (bool)GetValue(ProgrammingDialog.EnableGuiProperty);
			}
			set
			{
				SetGuiEnabled(value);
			}
		}

		public bool EnableInfoGroup
		{
			get
			{
				return (bool)GetValue(ProgrammingDialog.EnableInfoGroupProperty);
			}
			set
			{
				SetValue(ProgrammingDialog.EnableInfoGroupProperty, value);
			}
		}

		public Visibility SimulatorVisibility
		{
			get
			{
				return (Visibility)GetValue(ProgrammingDialog.SimulatorVisibilityProperty);
			}
			set
			{
				SetValue(ProgrammingDialog.SimulatorVisibilityProperty, value);
			}
		}

		public Visibility JlinkPanelButtonVisibility
		{
			get
			{
				return (Visibility)GetValue(ProgrammingDialog.JlinkPanelButtonVisibilityProperty);
			}
			set
			{
				SetValue(ProgrammingDialog.JlinkPanelButtonVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Writing this also recomputes EnableFrame. Together with SetGuiEnabled, this keeps
		/// EnableFrame equal to EnableGui &amp;&amp; !TargetChanged whichever of the two changes.
		/// </summary>
		public bool TargetChanged
		{
			get
			{
				return (bool)GetValue(ProgrammingDialog.TargetChangedProperty);
			}
			set
			{
				SetValue(ProgrammingDialog.TargetChangedProperty, value);
				SetValue(ProgrammingDialog.EnableFrameProperty, !value && this.EnableGui);
			}
		}

		public bool ProjectLoaded
		{
			get
			{
				return (bool)GetValue(ProgrammingDialog.ProjectloadedProperty);
			}
			set
			{
				SetValue(ProgrammingDialog.ProjectloadedProperty, value);
			}
		}

		/// <summary>
		/// Only stores the flag. It does not reload project settings after construction.
		/// </summary>
		public bool UseProject
		{
			get
			{
				return this.useProject;
			}
			set
			{
				this.useProject = value;
			}
		}

		/// <summary>
		/// Set by UpdateSignature(DeviceSignatures, bool) whenever a signature is received.
		/// </summary>
		public DeviceSignatures CurrentDeviceSignatures { get; private set; }

		/// <summary>
		/// Set when an interface is applied in UpdateConnectedDeviceAndToolInUI.
		/// IsJtagInterfaceSelected reads it.
		/// </summary>
		public IProgDbgInterface SelectedInterfaceInfo { get; set; }

		public System.Windows.Window WindowHandler
		{
			get { return this; }
		}

		public IProgrammingLogic ProgrammingLogic
		{
			get { return programmingLogic; }
		}

		public IKnownTool CurrentTool { get; set; }

		public String CurrentDeviceName { get; internal set; }

		public String StatusText
		{
			get { return textBlockStatus.Text; }
			set { textBlockStatus.Text = value; }
		}

		/// <summary>
		/// Used by SetCursor to post itself to the dispatcher.
		/// </summary>
		private delegate void CursorDelegate(Cursor cursor);

		/// <summary>
		/// Hides the base property, so assignments made through this dialog's type go through
		/// SetCursor and work from any thread. Assignments through a base-typed reference bypass
		/// it.
		/// </summary>
		public new Cursor Cursor
		{
			get { return base.Cursor; }
			set { SetCursor(value); }
		}

		public delegate void ReadVtgDelegate(double vtg, int decimals, double vccMin, double vccMax, object obj);

		public void RegisterVtgListener(ReadVtgDelegate listener)
		{
			this.readVtgList += listener;
		}

		public void UnregisterVtgListener(ReadVtgDelegate listener)
		{
			this.readVtgList -= listener;
		}

		/// <summary>
		/// Asks the shared logic for the target voltage. The decimal count it reports is not passed
		/// on, because VoltageRead always uses one decimal. On failure NaNs are passed, which
		/// UpdateVtg shows as "---". The method returns true either way.
		/// </summary>
		public bool ReadVtg(object obj)
		{
			var voltage = 0.0;
			int decimals;
			double vccMin;
			double vccMax;
			var status = programmingLogic.ReadVtg(ref voltage, out decimals, out vccMin, out vccMax);
			if (status.IsOk())
			{
				VoltageRead(voltage, vccMin, vccMax, true);
			}
			else
			{
				VoltageRead(double.NaN, double.NaN, double.NaN, false);
			}
			return true;
		}
		#endregion

		#region access from any thread
		/// <summary>
		/// Each method in this region re-invokes itself on the dispatcher when called from another
		/// thread. Invoke blocks the caller until the UI has updated, whereas the BeginInvoke users
		/// (SetCursor, AddLogText, progress) return at once.
		/// </summary>
		private void UpdateTitle(string message)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<string>(UpdateTitle), message);
				return;
			}

			this.Title = message;
		}

		private void UpdateInfoGroup(bool ok)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<bool>(UpdateInfoGroup), ok);
				return;
			}

			EnableInfoGroup = ok;
		}

		public void DeviceIdRead(DeviceSignatures deviceSignatures, bool isExpected)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<DeviceSignatures, bool>(DeviceIdRead), deviceSignatures, isExpected);
				return;
			}

			UpdateSignature(deviceSignatures, isExpected);
		}

		/// <summary>
		/// Forwards to the listeners with one decimal and a null obj, so UpdateVtg treats the
		/// reading as not user-initiated. The vtgIsWithinDeviceLimits flag is not forwarded.
		/// </summary>
		public void VoltageRead(double voltage, double vccMin, double vccMax, bool vtgIsWithinDeviceLimits)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<double, double, double, bool>(VoltageRead), voltage, vccMin, vccMax, vtgIsWithinDeviceLimits);
				return;
			}
			readVtgList(voltage, 1 /*decimals*/, vccMin, vccMax, null);
		}

		public void SetCursor(Cursor cursor)
		{
			if (Dispatcher.CheckAccess())
			{
				base.Cursor = cursor;
			}
			else
			{
				Dispatcher.BeginInvoke(new CursorDelegate(SetCursor), cursor);
			}
		}

		public ProgrammingLogic GetProgrammingLogic()
		{
			return programmingLogic;
		}

		public void ShowProgressBar(bool show)
		{
			if (Dispatcher.CheckAccess())
			{
				progressBar.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			}
			else
			{
				Dispatcher.Invoke(new Action<bool>(ShowProgressBar), show);
			}
		}
		#endregion

		#region Update main program window

		/// <summary>
		/// Called when the tool, device or interface has changed, probably due to user interaction.
		/// Will update the list of available pages.
		/// </summary>
		internal void UpdatePageList()
		{
			// Tears down and rebuilds the page list from flags. The flags come from the device's
			// registers and features, then the options mode, simulator mode and the tool-name
			// rules. Example: in options mode with a device found, the list keeps the interface
			// page, tool info, device info, oscillator calibration if available, and extra pages.
			// Memories, fuses, security and production signatures are dropped.
			this.Cursor = Cursors.Wait;

			//Close all pages to avoid leaking empty pages.
			foreach (var page in listBoxPages.Items.OfType<ProgDialogPage>().Select(dp => dp.PageObject).OfType<IDisposable>())
			{
				page.Dispose();
			}

			//Remove all pages in the navigation list
			this.listBoxPages.Items.Clear();

			// The memories page and the MCU tool-settings group start enabled. Every
			// device-dependent page starts disabled until a device is found.
			bool enableMCUInformationGroup = true, enableDevicePage = false, enableOscillatorCalibration = false,
				 enableMemoriesPage = true, enableFusesPage = false, enableProductionSignaturesPage = false,
				 enableSecurityPage = false, enableElfProgramPage = false;

			//Get the current device selection
			IDevice currentDevice = null;
			// An empty or unknown name leaves currentDevice null, so only the interface and
			// tool-info pages are built.
			if (this.CurrentDeviceName != null && GetDeviceService())
			{
				currentDevice = deviceService.GetDeviceFromName(CurrentDeviceName);
			}
			if (currentDevice != null)
			{
				enableDevicePage = true;
				enableFusesPage = true;
				enableProductionSignaturesPage = currentDevice.HasRegister("ProductionSignatures");
				enableSecurityPage = currentDevice.HasFeature(FeatureTypes.FlashPageInformation);
				enableElfProgramPage = currentDevice.HasFeature(FeatureTypes.OCD);
				enableOscillatorCalibration = OscCalFrequencies.Count > 0;
			}

			if (this.IsOptions)
			{
				//If we are inside Tools->Options don't show any tool-specific pages
				enableMCUInformationGroup = false;
				enableElfProgramPage = false;
				enableSecurityPage = false;
				enableMemoriesPage = false;
				enableProductionSignaturesPage = false;
				enableFusesPage = false;
			}

			//do not display OSCCAL in simulator mode
			if (this.IsSimulator())
			{
				enableOscillatorCalibration = enableProductionSignaturesPage = false;
			}

			if(currentDevice != null)
			{
				// This relies on CurrentTool being set whenever a device was found. The lowercase
				// name markers switch off different pages for 8-bit and 32-bit device families.
				if (CurrentTool.ToolName.ToLower().Contains("flip") || CurrentTool.ToolName.ToLower().Contains("mega dfu"))
                {
					if (DeviceFamily.Is8BitAVRDeviceFamily(currentDevice.Family))
					{
						enableElfProgramPage = enableProductionSignaturesPage = enableOscillatorCalibration = enableFusesPage = false;
					}
					else if (DeviceFamily.Is32BitAVRDeviceFamily(currentDevice.Family))
					{
						enableSecurityPage = false;
					}
				}
			}

			//Add pages to the navigation list
			var interfacePage = comboInterface.SelectedItem as GuiProgrammingInterface;
			if (interfacePage != null && interfacePage.InterfacePage != null)
			{
				listBoxPages.Items.Add(interfacePage.InterfacePage);
			}

			// Tool information is listed for every tool and in every mode.
			this.listBoxPages.Items.Add(new ProgDialogPage
			{
				ShortName = Teltarex.Programming.Resources.ToolInformationPageName,
				LongName = Teltarex.Programming.Resources.ToolInformationPageName,
				PageType = DialogPageType.ToolInfo,
				PageObject = new ToolInfoPage { Tag = this },
			});

			// The name checks are separate ifs, so a tool name containing several markers gets a
			// page for each. All of them need CurrentTool to be non-null.
			if (enableMCUInformationGroup)
			{
				//Tool settings per tool:
				if (CurrentTool.ToolName.ToLower().Contains(ToolName.Stk600.ToLower()))
				{
					//STK600
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.BoardSettingsPageName,
						LongName = Teltarex.Programming.Resources.BoardSettingsPageName,
						PageType = DialogPageType.Other,
						PageObject = new BoardSettingsPage { MainWnd = this, ProgLogic = GetProgrammingLogic() },
					});

					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.CardStackPageName,
						LongName = Teltarex.Programming.Resources.CardStackPageName,
						PageType = DialogPageType.Other,
						PageObject = new CardStackPage { Tag = this},
					});
				}

				if (CurrentTool.ToolName.ToLower().Contains(ToolName.Qt600.ToLower()))
				{
					//QT600 
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.BoardSettingsPageName,
						LongName = Teltarex.Programming.Resources.BoardSettingsPageName,
						PageType = DialogPageType.Other,
						PageObject = new BoardSettingsPageQT600 { MainWnd = this, ProgLogic = GetProgrammingLogic() },
					});
				}

				if (CurrentTool.ToolName.ToLower().Contains(ToolName.Stk500.ToLower()))
				{
					//STK500
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.BoardSettingsPageName,
						LongName = Teltarex.Programming.Resources.BoardSettingsPageName,
						PageType = DialogPageType.Other,
						PageObject = new BoardSettingsPageSTK500 { MainWnd = this, ProgLogic = GetProgrammingLogic() },
					});
				}

				if (CurrentTool.ToolName.ToLower().Contains(ToolName.PowerDebugger.ToLower()))
				{
					//PD
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.ToolSettingsPageName,
						LongName = Teltarex.Programming.Resources.ToolSettingsPageName,
						PageType = DialogPageType.Other,
						PageObject = new PowerDebuggerReadingsPage { MainWnd = this, ProgLogic = GetProgrammingLogic() },
					});
				}

				if (CurrentTool.ToolName.ToLower().Contains(ToolName.MicroEmbeddedDebugger.ToLower()))
				{
					//MEDBG
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.ToolSettingsPageName,
						LongName = Teltarex.Programming.Resources.ToolSettingsPageName,
						PageType = DialogPageType.Other,
						PageObject = new BoardSettingsPageMEdbg { MainWnd = this, ProgLogic = GetProgrammingLogic() },
					});
				}

				if (CurrentTool.ToolName.ToLower().Contains(ToolName.NEmbeddedDebugger.ToLower()))
				{
					//NEDBG
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.ToolSettingsPageName,
						LongName = Teltarex.Programming.Resources.ToolSettingsPageName,
						PageType = DialogPageType.Other,
						PageObject = new NEdbgReadingsPage { MainWnd = this, ProgLogic = GetProgrammingLogic() },
					});
				}

			}

			if (enableDevicePage)
			{
				// A disabled ListBoxItem serves as a separator. listBoxPages_SelectionChanged
				// ignores it because its type is not ProgDialogPage.
				this.listBoxPages.Items.Add(new ListBoxItem {IsEnabled = false});
				//Show deviceinformation
				this.deviceInfoPage = new ProgDialogPage
				{
					ShortName = Teltarex.Programming.Resources.DeviceInformationPageName,
					LongName = Teltarex.Programming.Resources.DeviceInformationPageName,
					PageType = DialogPageType.Other,
					PageObject = new DeviceInfoPage { Tag = this }
				};
				this.listBoxPages.Items.Add(deviceInfoPage);
				if (enableOscillatorCalibration)
				{
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.OscillatorCalibrationPageName,
						LongName = Teltarex.Programming.Resources.OscillatorCalibrationPageName,
						PageType = DialogPageType.OscillatorCalibration,
						PageObject = new Teltarex.Programming.DialogPages.OscillatorCalibrationPage { Tag = this },
					});
				}

				if (enableMemoriesPage)
				{
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.MemoriesPageName,
						LongName = Teltarex.Programming.Resources.MemoriesPageName,
						PageType = DialogPageType.Memories,
						PageObject = new MemoriesPage { Tag = this},
					});
				}

				if (enableFusesPage)
				{
                    // A device with a "GPNVM Bits" register gets the GPNVM variant instead of the
                    // fuse page. Lock bits are added separately whenever a "Lockbits" register
                    // exists.
                    if (currentDevice.HasRegister("GPNVM Bits"))
                    {
						this.listBoxPages.Items.Add(new ProgDialogPage
						{
							ShortName = Teltarex.Programming.Resources.GPNVMBitsPageName,
							LongName = Teltarex.Programming.Resources.GPNVMBitsPageName,
							PageType = DialogPageType.Fuses,
							PageObject = new FusesPage(FusesPage.FusesPageType.GPNVMPageType) { Tag = this },
						});
					}
                    else
                    {
						this.listBoxPages.Items.Add(new ProgDialogPage
						{
							ShortName = Teltarex.Programming.Resources.FusesPageName,
							LongName = Teltarex.Programming.Resources.FusesPageName,
							PageType = DialogPageType.Fuses,
							PageObject = new FusesPage(FusesPage.FusesPageType.FusePageType) { Tag = this },
						});
					}

                    if (currentDevice.HasRegister("Lockbits"))
                    {
						this.listBoxPages.Items.Add(new ProgDialogPage
						{
							ShortName = Teltarex.Programming.Resources.LockBitsPageName,
							LongName = Teltarex.Programming.Resources.LockBitsPageName,
							PageType = DialogPageType.Fuses,
							PageObject = new FusesPage(FusesPage.FusesPageType.LockbitPageType) { Tag = this },
						});
					}
				}

				if (enableProductionSignaturesPage)
				{
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.ProductionSignaturesPageName,
						LongName = Teltarex.Programming.Resources.ProductionSignaturesPageName,
						PageType = DialogPageType.Productionsignatures,
						PageObject = new ProductionSignaturePage { Tag = this },
					});
				}

				if (enableSecurityPage)
				{
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.SecurityPageName,
						LongName = Teltarex.Programming.Resources.SecurityPageName,
						PageType = DialogPageType.Security,
						PageObject = new SecurityPage { Tag = this },
					});
				}

				

				this.listBoxPages.Items.Add(new ListBoxItem { IsEnabled = false });

                if (enableElfProgramPage)
                {
					//if device supports and firmware support then show the Elf Program page
					this.listBoxPages.Items.Add(new ProgDialogPage
					{
						ShortName = Teltarex.Programming.Resources.ProductionFilePageName,
						LongName = Teltarex.Programming.Resources.ProductionFilePageName,
						PageType = DialogPageType.ElfProgram,
						PageObject = new ElfProgramPage { Tag = this}
					});
				}

                // Extra pages appear only inside the device block, sorted by ShortName and
                // filtered by their page object's IsEnabled. Their Tag is overwritten with this
                // dialog on the shared static object.
                if (extraPages.Any())
				{
					listBoxPages.Items.Add(new ListBoxItem { IsEnabled = false });
					foreach (var dp in from p in extraPages where p.PageObject.IsEnabled orderby (p.ShortName) select p)
					{
						dp.PageObject.Tag = this;
						this.listBoxPages.Items.Add(dp);
					}
				}
			}

			// Setting index 0 raises listBoxPages_SelectionChanged, which navigates the frame to
			// the first page.
			if (this.listBoxPages.Items.Count > 0)
				this.listBoxPages.SelectedIndex = 0;
			this.Cursor = null;
		}

		/// <summary>
		/// Returns false when no tool is set, so callers need no null check.
		/// </summary>
		private bool IsSimulator()
		{
			if (CurrentTool == null)
			{
				return false;
			}

			return CurrentTool.IsSimulator();
		}

		/// <summary>
		/// When called off the UI thread, it blocks until the dispatcher has applied both values.
		/// </summary>
		private void SetGuiEnabled(bool enabled)
		{
			if (Dispatcher.CheckAccess())
			{
				SetValue(ProgrammingDialog.EnableGuiProperty, enabled);
				SetValue(ProgrammingDialog.EnableFrameProperty, enabled && !this.TargetChanged);
			}
			else
			{
				Dispatcher.Invoke(new Action<bool>(SetGuiEnabled), enabled);
			}
		}

		#endregion

		#region Action Listener

		/// <summary>
		/// clears the log window and status text
		/// </summary>
		public void ClearLog()
		{
			if (Dispatcher.CheckAccess())
			{
				textBoxLog.Text = string.Empty;
				textBlockStatus.Text = string.Empty;
			}
			else
			{
				Dispatcher.Invoke(new Action(this.ClearLog));
			}
		}
		
		/// <summary>
		/// writes text to log window and updates the status text
		/// </summary>
		/// <param name="message">IPC log message</param>
		public void AddLogText(string message)
		{
			// Appends the message as-is, so line breaks must come from the message itself. The
			// status bar then shows the last non-empty line of the whole log.
			if (textBoxLog.Dispatcher.CheckAccess())
			{
				textBoxLog.Text = textBoxLog.Text + message;
				textBoxLog.ScrollToEnd();

				textBlockStatus.Text = FindLastLine(textBoxLog.Text);
			}
			else
			{
				Dispatcher.BeginInvoke(new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands.LogMethodDelegate(AddLogText), message);
			}
		}

		/// <summary>
		/// extracts the last line from a string
		/// </summary>
		/// <param name="text">string to parse</param>
		/// <returns>last non-empty line in string</returns>
		private String FindLastLine(String text)
		{
			// Example: "a\nb\n\n" cuts at index 4 to get an empty candidate, then recurses on
			// "a\nb\n", then on "a\nb", and returns "b". Each recursion shortens the text to
			// before its last '\n', so it ends.
			var lastIndex = text.LastIndexOf('\n');
			if (lastIndex >= 0)
			{
				var candidate = text.Substring(lastIndex).Trim('\n').Trim();

				//We know this returns either an empty string, or the last line, and we know we have at least one line feed in the string, so no
				//infinite recursions.
				return candidate.Length == 0 ? FindLastLine(text.Substring(0, lastIndex)) : candidate;
			}
			return text.Trim();
		}

		public int Progress
		{ 
			get
			{
				// The getter reads the bar on the UI thread, and from another thread it blocks
				// while the dispatcher re-enters this getter.
				if (progressBar.Dispatcher.CheckAccess())
				{
					return (int) progressBar.Value;
				}
				else
				{
					return progressBar.Dispatcher.Invoke(() => Progress);
				}
			}
			set
			{
				progress(value);
			}
		}

		/// <summary>
		/// Updates the bar directly on its own thread and otherwise posts itself without waiting.
		/// It is the same handler the constructor gives to the shared logic.
		/// </summary>
		public void progress(int percentage)
		{
			if (progressBar.Dispatcher.CheckAccess())
			{
				this.progressBar.Value = percentage;
			}
			else
			{
				Dispatcher.BeginInvoke(new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands.ProgressMethodDelegate(progress), percentage);
			}
		}
		/// <summary>
		/// Called from the lower layer when the tools have changed. We need to make sure the lower layer is informing
		/// the GUI of this tool change so we can check the MRU Tool and the project settings for tool... 
		/// Always called on GUI thread
		/// </summary>
		public void TargetsChanged(object sender, EventArgs e)
		{
			// Posts the refresh instead of running it, so the tool list is rebuilt on the
			// dispatcher after the notification has returned.
			Dispatcher.BeginInvoke(new Action(UpdateToolList));
		}

		/// <summary>
		///  updates the list of available tools
		/// </summary>
		private void UpdateToolList()
		{
			// Merges new programming-capable tools into targetList and drops entries whose tool no
			// longer has a channel. It then picks a selection by priority: the project tool, the
			// constructor tool, the registry name, and otherwise keeps the current tool. Each
			// one-shot value is cleared only when it matched, so an unmatched one is tried again
			// on the next notification.
			this.Cursor = Cursors.Wait;

			//   Update the target list but don't save it in the user settings.
			foreach (IKnownTool target in programmingLogic.GetTargetList().Cast<IKnownTool>().ToList().Where(target => !targetList.Contains(target) && target.ToolInfo.ProgrammingSupport))
			{
				targetList.Add(target);

				// A newly listed tool that carries the same name markers as the current tool, has
				// the opposite one of the two connection-type strings and the same serial number
				// replaces the current entry. It is selected, the old entry is deleted,
				// CurrentTool is updated, and waitHandle is set to release SetCurrentTool.
				if (target.ToolName.Contains("MPLAB"))
				{
					if (target.ToolName.Contains("PICkit 4") || target.ToolName.Contains("Snap"))
					{
						if (CurrentTool != null && CurrentTool.ToolName.Contains("MPLAB"))
						{
							if (CurrentTool.ToolName.Contains("PICkit 4") || CurrentTool.ToolName.Contains("Snap"))
							{
								if ((target.ToolConnectionType() == "com.teltarex.avrdbg.connection.mchp" &&
									CurrentTool.ToolConnectionType() == "com.teltarex.avrdbg.connection.cmsis-dap") ||

									(target.ToolConnectionType() == "com.teltarex.avrdbg.connection.cmsis-dap" &&
									CurrentTool.ToolConnectionType() == "com.teltarex.avrdbg.connection.mchp"))
								{
									if (target.ToolSerialNumber == CurrentTool.ToolSerialNumber)
									{
										comboTargets.SelectedIndex = comboTargets.Items.IndexOf(targetList.SearchTargetItem(target));
										targetList.Delete(CurrentTool);
										CurrentTool = target;
										waitHandle.Set();
									}
								}
							}
						}
					}
				}

				//   Add it to the list of checked targets if it's not already there
				if (!CheckedTargets.Any(t => t.Equals(target)))
				{
					CheckedTargets.Add(target);
				}
			}

			//   then remove all targets that are not in the list of checked targets
			foreach (TargetItem targetItem in targetList.Where(targetItem => ((KnownTool) targetItem.Tool).GetChannel() == null).ToList())
			{
				targetList.Remove(targetItem);
			}
			//   Update the targets
			targetList.SyncToToolsList(CurrentTool);

			//   if we have information from a project setting, load up the target combo box with that information
			if (projectTool != null)
			{
				// Setting SelectedItem raises comboTargets_SelectionChanged before projectTool is
				// cleared, so that handler can still match the project device on this first pass.
				foreach (TargetItem tool in comboTargets.Items.Cast<TargetItem>().Where(targetItem => targetItem.Name == projectTool))
				{
					comboTargets.SelectedItem = tool;
					projectTool = null;
					break;
				}
			}
			else if (preSelectedTarget != null)
			{
				foreach (TargetItem tool in comboTargets.Items.Cast<TargetItem>().Where(targetItem => targetItem.Name == preSelectedTarget.Name))
				{
					comboTargets.SelectedItem = tool;
					preSelectedTarget = null;
					break;
				}
			}
			else if (this.preSelectedTargetName != null)
			{
				foreach (var tool in comboTargets.Items.Cast<TargetItem>().Where(targetItem => targetItem.Name == preSelectedTargetName))
				{
					comboTargets.SelectedItem = tool;
					preSelectedTargetName = null;
					break;
				}
			}
			else if (targetList.Count > 0 && targetList.Contains(CurrentTool))
			{
				comboTargets.SelectedItem = targetList.SearchTargetItem(CurrentTool);
			}

			//   if current settings are available in the list, go ahead and connect to the hardware
			if (targetList.Count == 0)
			{
				listBoxPages.Items.Clear();
				frame.Navigate(new EmptyPage("There are no available tools."));
			}
			else if (listBoxPages.Items.IsEmpty)
			{
				frame.Navigate(new EmptyPage("Select tool, device and interface."));
			}

			this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// get settings from current project
		/// </summary>
		private void GetProjectSettings()
		{
			projectTool = projectPropertyGetter("avrtool");
			projectInterfaceName = projectPropertyGetter("avrtoolinterface");
			projectDevice = projectPropertyGetter("avrdevice");

			// The avrtool value only serves to look up serialized tool properties. Without them
			// projectTool becomes null and the project tool is ignored. Example: ToolName "ToolX"
			// with ToolNumber "42" gives "ToolX (42)".
			Dictionary<string, object> toolProperties = GetProjectToolProperties(projectTool);
			if (toolProperties == null)
			{
				projectTool = null;
			}
			else
			{
				projectTool = (String)toolProperties.GetValueOrDefault("ToolName", string.Empty);
				if (toolProperties.ContainsKey("ToolNumber") && !string.IsNullOrWhiteSpace((string)toolProperties["ToolNumber"]))
				{
					projectTool += " (" + (string)toolProperties["ToolNumber"] + ")";
				}
				projectInterfaceName = projectPropertyGetter("avrtoolinterface");
				projectDevice = projectPropertyGetter("avrdevice");
			}
		}

		private void comboTargets_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// In options mode the tool combo drives nothing.
			if(this.IsOptions)
			{
				return;
			}
			// Runs before the device list is rebuilt. DeviceChanged runs it again once a device
			// has been chosen.
			TargetSelectionChanged();

			if (comboTargets.SelectedItem is TargetItem)
			{
				var tool = (comboTargets.SelectedItem as TargetItem).Tool;

				//   Clear out any effect the project selected target may have had on the programming dialog.
				preSelectedTargetName = String.Empty;
				preSelectedTarget = null;

				// Simulator-named tools, tools whose type contains "external" and tools without
				// programming interfaces hide the simulator-dependent controls.
				if (tool.ToolName.ToLower().Contains(ToolName.Simulator.ToLower()) ||
					tool.ToolInfo.Type.Contains("external") || !tool.ToolInfo.ProgrammingInterfaces.Any())
				{
					SimulatorVisibility = Visibility.Collapsed;
				}
				else
				{
					SimulatorVisibility = Visibility.Visible;
				}

				JlinkPanelButtonVisibility = tool.IsSegger()
					? Visibility.Visible
					: Visibility.Collapsed;

				List<string> allSupportedDevs;
				string deviceName = string.Empty;
				// Device list source: every known device when the target manager options do not
				// hide unsupported combinations. Otherwise, the external target family for a tool
				// that reports one, or the tool's single device, or the devices of its type.
				// GetSingleDevice may leave a name in deviceName for the final fallback below.
				if (TargetService.GetTargetManagerOptions() != null && TargetService.GetTargetManagerOptions().HideUnsupportedCombos == false)
				{
					var allDevs = ATServiceProvider.DeviceService.GetDevices();
					var allDevsAsString = new List<string>();
					allDevs.ForEach(x => allDevsAsString.Add(x.Name));
					allSupportedDevs = allDevsAsString;
				}
				else
				{
					if (tool.ToolSdk.IsEdbgOrPKoB() && tool.ToolSdk.IsExternalTargetConnectedToEdbg)
					{
						allSupportedDevs = programmingLogic.GetDevicesStartingWith(tool.ToolSdk.ExternalTargetFamilyNameEDBG);
					}
					else
					{
						allSupportedDevs = tool.ToolSdk.GetSingleDevice(out deviceName) ? new List<String> { deviceName } : programmingLogic.GetDeviceList(tool.ToolInfo.Type);
					}
				}

				allSupportedDevs.Sort();

				searchDevice.SearchList = allSupportedDevs;

				// Device choice, in order: the only device, the project device for the project
				// tool, the stored pair for this tool, the device already in the box, and the
				// registry's last device. Otherwise the box shows deviceName without notifying, is
				// marked as an error, and DeviceChanged(null) disables Apply. An empty list
				// changes nothing.
				if (allSupportedDevs.Count == 1)
				{
					searchDevice.SetText(allSupportedDevs[0], SearchComboBox.NotifyMode.Notify);
				}
				else if (allSupportedDevs.Count > 0)
				{
					if (!String.IsNullOrEmpty(projectDevice) && tool.Name.Equals(projectTool) &&
						allSupportedDevs.Contains(projectDevice, StringComparer.OrdinalIgnoreCase))
					{
						foreach (var device in allSupportedDevs.Where(device => device.ToLower().Equals(projectDevice.ToLower())))
						{
							// Takes the list's spelling of the device, because the project value
							// was matched without regard to case.
							projectDevice = device; //   only a case change
							break;
						}

						searchDevice.SetText(projectDevice, SearchComboBox.NotifyMode.Notify);
					}
					else
					{
						string savedToolname;
						if (toolDeviceCombination.TryGetValue(tool.Name, out savedToolname) &&
							allSupportedDevs.Contains(savedToolname.Split('/')[0], StringComparer.OrdinalIgnoreCase))
						{
							// The stored value "device/interface" is split: part 0 goes into the
							// box and part 1 is kept for UpdateInterfaceList.
							var savedDevicename = savedToolname.Split('/')[0];
							_previousUsedInterface = savedToolname.Split('/')[1];
							searchDevice.SetText(savedDevicename, SearchComboBox.NotifyMode.Notify);
						}
						else if (allSupportedDevs.Contains(newDeviceName))
						{
							searchDevice.SetText(newDeviceName, SearchComboBox.NotifyMode.Notify);
						}
						else if (!string.IsNullOrEmpty(preSelectedDevice) && allSupportedDevs.Contains(preSelectedDevice))
						{
							searchDevice.SetText(preSelectedDevice, SearchComboBox.NotifyMode.Notify);
							preSelectedDevice = null;
						}
						else
						{
							searchDevice.SetText(deviceName, SearchComboBox.NotifyMode.Ignore);
							searchDevice.IsError = true;
							DeviceChanged(null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects the tool in the shared logic on the UI thread and, when firmware checks are on,
		/// may switch the communication mode and check the firmware. On success it subscribes to
		/// signature and voltage events and sets the title, for example "ToolX (COM3) - Device
		/// Programming". A failed firmware check clears ProgTarget, disables the info group, shows
		/// the error and returns false.
		/// </summary>
		internal bool SetCurrentTool(IKnownTool tool)
		{
			lock (setTargetLock)
			{
				this.Dispatcher.Invoke(() =>
				{
					CurrentTool = tool;
					programmingLogic.SelectTool(CurrentTool);
				});

				// Captured right after selection, so the events are attached to the target chosen
				// by this call.
				ProgrammingTarget progTarget = ProgrammingLogic.ProgTarget;
				var options = TargetService.GetTargetManagerOptions();
				if ((options == null) || (options.CheckFirmware))
				{
					if (switchCommMode)
					{
						switchCommMode = false;

						IStatus status;
						// After the switch command the tool is expected to reappear in
						// UpdateToolList, which sets waitHandle. The call then repeats with the
						// replaced CurrentTool, and the lock is re-entered on the same thread.
						tool.ToolContext.GenericStringCommand("set_comm_state mode=1", out status);
						if (waitHandle.WaitOne(30000))
							SetCurrentTool(CurrentTool);
						else
						{
							ATServiceProvider.StatusService.ReportStatus(new Status(21500, StatusSeverity.Error, status.Message));
							ATServiceProvider.DialogService.ShowDialog(null, "Communication switch mode timeout", ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Ok, DialogIcon.Critical);
						}
						// Resetting here discards a signal that arrived after the wait ended, so
						// it cannot satisfy a later switch.
						waitHandle.Reset();
					}

					IStatus checkFwStatus;

					programmingLogic.CheckFirmwareForSelectedTool(out checkFwStatus);
					if (!checkFwStatus.IsOk())
					{
						ProgrammingLogic.ProgTarget = null;
						UpdateInfoGroup(false);
						Dispatcher.Invoke(() =>
						{
							ShowError(checkFwStatus, tool);
						});
						return false;
					}
				}	
				Dispatcher.Invoke(() =>
				{
					progTarget.DeviceIdRead += DeviceIdRead;
					progTarget.VoltageRead += VoltageRead;
				});

				String toolnumber = String.Empty;
				if (!String.IsNullOrEmpty(tool.ToolSerialNumber))
				{
					toolnumber = String.Format(" ({0})", tool.ToolSerialNumber);
				}
				else if (tool.ToolConnection != null && !String.IsNullOrEmpty(tool.ToolConnection.PortName))
				{
					toolnumber = String.Format(" ({0})", tool.ToolConnection.PortName);
				}

				// True when any listed tool, not only the selected one, has a host other than the
				// loopback address 127.0.0.1. In that case the selected tool's host is appended to
				// the title.
				bool isConnectedToIpTool = comboTargets.Items.Cast<TargetItem>().Any(targetItem => targetItem.Tool.Host != "127.0.0.1");

				string hostname = String.Empty;
				if (isConnectedToIpTool && !String.IsNullOrWhiteSpace(tool.Host))
				{
					hostname = String.Format(" @ {0}", tool.Host);
				}

				UpdateTitle(string.Format("{0}{1}{2} - Device Programming", tool.ToolName, toolnumber, hostname));
				UpdateInfoGroup(true);
				return true;
			}
		}

		/// <summary>
		/// Two specific status codes lead to the firmware upgrade dialog: the first opens it
		/// directly, the second only after the user answers Yes. Any other status gets a
		/// connect-failure message and is reported interactively.
		/// </summary>
		private void ShowError(IStatus status, IKnownTool target)
		{
			if (status.StatusCode == 131584)
			{
				ProgrammingLogic.ProgTarget = null;
				if (target is KnownTool)
				{
					FirmwareUpgradePackage.ShowUpgradeDialog(target as KnownTool, false, false);
				}
			}
			else if (status.StatusCode == 131585)
			{
				var text = target.Name + " is in upgrade mode" + "\n" +
				           "Toggle power on tool and retry connect, or do an firmware upgrade" + "\n" +
				           "Do you want to upgrade firmware?";
				var caption = "Upgrade Mode";
				if ((ATServiceProvider.DialogService.ShowDialog(null, text, caption, DialogButtonSet.YesNo, 
					DialogIcon.Question) == DialogButton.Yes) && (target is KnownTool))
				{
					FirmwareUpgradePackage.ShowUpgradeDialog(target as KnownTool, true, false);
				}
			}
			else
			{
				status.UserMessage = "Unable to connect to tool " + (target != null ? target.Name : string.Empty);
				ATServiceProvider.StatusService.ReportStatusInteractive(status, this);
			}
		}

		/// <summary>
		/// Rebuilds the interface combo for the device. For each device interface type, it adds the
		/// first tool interface that the SDK supports and that lists that type. Every entry gets
		/// the shared settings page when it has settings, or an empty page.
		/// </summary>
		private void UpdateInterfaceList(string deviceName)
		{
			string lastInterface = string.Empty;
			var comboProgInterface = comboInterface.SelectedItem as GuiProgrammingInterface;

			if (comboProgInterface != null)
			{
				lastInterface = comboInterface.SelectedItem.ToString();
			}
			// Clearing and adding items raise comboInterface_SelectionChanged, so the
			// changed-state is recomputed along the way.
			comboInterface.Items.Clear();

			IDevice device = null;
			if (GetDeviceService())
			{
				device = deviceService.GetDeviceFromName(deviceName);
			}

			if (device != null)
			{
				var selectedTarget = comboTargets.SelectedItem is TargetItem ? (comboTargets.SelectedItem as TargetItem).Tool : null;

				if (selectedTarget != null)
				{
					var toolInterfaces = selectedTarget.ToolInfo.ProgrammingInterfaces.Where(i => selectedTarget.ToolSdk.SupportsInterface(i.Name)).ToList();

					//   for each scanned device interface
					foreach (var pif in device.Interfaces.Select(deviceInterface =>
					                                             toolInterfaces.Where(programmingInterface => programmingInterface.InterfaceTypeList.Contains(deviceInterface.Type))
					                                                           .ToList())
					                          .Where(pifList => pifList.Any())
					                          .Select(pifList => pifList.First()))
					{
						Page page;
						if (pif.HasSettings())
						{
							if (_interfaceSetPage == null)
							{
								_interfaceSetPage = new InterfaceSettingsPage
								                    {
								                    	Tag = this,
								                    };
							}
							else
							{
								_interfaceSetPage.Tag = this;
							}
							page = _interfaceSetPage;
						}
						else
						{
							page = new EmptyPage("This interface has no settings.");
						}
						var dialogPage = new ProgDialogPage
						{
							ShortName = "Interface settings",
							LongName = "Interface settings",
							PageType = DialogPageType.InterfaceSettings,
							PageObject = page
						};
						var guiInterface = new GuiProgrammingInterface()
						{
							InterfaceInfo = pif,
							InterfacePage = dialogPage,
						};
						comboInterface.Items.Add(guiInterface);
					}
				}
			}
			// Interface preference: the project interface for the project tool, then the stored
			// pair's interface, then the registry's last interface, each used once, and otherwise
			// the previous selection. When none of these is in the list, the first entry is used.
			if (comboInterface.Items.Count > 0)
			{
				if (!String.IsNullOrEmpty(projectInterfaceName) && comboTargets.SelectedValue.ToString() == projectTool)
				{
					lastInterface = projectInterfaceName;
				}
				else if (!String.IsNullOrEmpty(_previousUsedInterface))
				{
					lastInterface = _previousUsedInterface;
					_previousUsedInterface = String.Empty;
				}
				else if (!String.IsNullOrEmpty(preSelectedInterface))
				{
					lastInterface = preSelectedInterface;
					preSelectedInterface = string.Empty;
				}

				//   if it doesn't find a match, select the first one of the available interfaces.
				var mruInterface = (from n in comboInterface.Items.OfType<GuiProgrammingInterface>().DefaultIfEmpty(null)
				                    where n.ToString() == lastInterface
				                    select n).FirstOrDefault();
				if (mruInterface != null)
				{
					//   if the MRU interface is in the list, select it.
					comboInterface.SelectedItem = mruInterface;
				}
				else
				{
					comboInterface.SelectedIndex = 0;
				}
			}
			//   if there's no interface available for this device, remove the old information stored at the preSelectedInterface pointer.
			else
			{
				// With no interfaces for this device, the previous choice is kept as
				// preSelectedInterface so a later device can select it again.
				if (!string.IsNullOrEmpty(lastInterface))
				{
					preSelectedInterface = lastInterface;
				}
			}
		}

		private void comboInterface_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			TargetSelectionChanged();
		}

		private void DeviceChanged(string deviceName)
		{
			if (!String.IsNullOrEmpty(deviceName))
			{
				var targetItem = comboTargets.SelectedItem as TargetItem;
				var selectedTool = targetItem != null ? targetItem.Tool : null;
				// deviceName is the out argument, so it is overwritten whenever GetSingleDevice is
				// reached, even when that call returns false. When a single device exists, "*" is
				// replaced by it in the box without notifying.
				if (deviceName == "*" && selectedTool != null && selectedTool.ToolSdk.GetSingleDevice(out deviceName))
				{
					searchDevice.Validate(true);
					searchDevice.SetText(deviceName, SearchComboBox.NotifyMode.Ignore);
				}
				if (targetItem != null)
				{
					// For a compatible device, Apply is enabled only when the target item's state
					// is empty. For an incompatible one, it is enabled unless the options hide
					// unsupported combinations.
					Boolean supportedDevice = ATServiceProvider.ToolService.IsDeviceCompatibleWithTool(targetItem.Tool.ToolInfo.Type, deviceName);
					if (supportedDevice)
					{
						DeviceHeading.Content = "Device";
						applyButton.IsEnabled = (targetItem.TargetState == "");
					}
					else
					{
						var options = TargetService.GetTargetManagerOptions();
						DeviceHeading.Content = "Device (unsupported)";
						applyButton.IsEnabled = !options.HideUnsupportedCombos;
					}
				}
			}
			else
			{
				applyButton.IsEnabled = false;
			}

			UpdateInterfaceList(deviceName);

			// Recorded after the interface list is rebuilt, so TargetSelectionChanged compares the
			// new device with the applied one.
			newDeviceName = deviceName;

			TargetSelectionChanged();
		}

		/// <summary>
		/// Sets TargetChanged when the tool, the device in the box or the interface text differs
		/// from selectedCombination, and only acts when that state flips. Example: with applied (T,
		/// "devA", "ISP"), choosing devB blanks the frame, and choosing devA again navigates back
		/// to the selected page.
		/// </summary>
		private void TargetSelectionChanged()
		{
			//   This method is called after each of the three boxes was updated, regardless of whether there was a real update.

			var changedAppliedProperty = false;
			var interfaceItem = comboInterface.SelectedItem as GuiProgrammingInterface;
			var selectedInterface = interfaceItem == null ? null : interfaceItem.ToString();

			var tool = comboTargets.SelectedItem as TargetItem;
			if (tool == null)
				return;

			if (newDeviceName != selectedCombination.DeviceName)
			{
				changedAppliedProperty = true;
			}
			if (tool.Tool != selectedCombination.Tool)
			{
				changedAppliedProperty = true;
			}
			if (selectedInterface != selectedCombination.Intrface)
			{
				changedAppliedProperty = true;
			}

			if (TargetChanged != changedAppliedProperty)
			{
				TargetChanged = changedAppliedProperty;
				if (TargetChanged)
				{
					//   This will delete the current page
					frame.Navigate(new EmptyPage("Selected combination is not applied."));
				}
				else
				{
					var pageItem = listBoxPages.SelectedItem as ProgDialogPage;
					if (pageItem != null)
					{
						frame.Navigate(pageItem.PageObject);
					}
				}
			}
		}

		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			Apply();
		}

		private void Apply()
		{
			this.Cursor = Cursors.Wait;

			var targetItem = this.comboTargets.SelectedItem as TargetItem;
			var target = targetItem != null ? targetItem.Tool : null;

			// The voltage and signature fields are reset to placeholders before a new tool is
			// bound, so stale readings are not shown.
			this.UpdateVtg(double.NaN, 1, double.NaN, double.NaN, this);
			this.UpdateSignature("---", "Device signature", true);

			if (target != null)
			{
				//   check for PIC mode warning
				if ( "com.teltarex.avrdbg.connection.mchp" == target.ToolConnectionType()
				     && target.ToolName.Contains("MPLAB") &&
				     (target.ToolName.Contains("PICkit 4") || target.ToolName.Contains("Snap")))
				{
					var messageBoxText = "The tool is in PIC mode now, it should be switched to AVR mode before connecting to AVR devices. Do you wish to switch to AVR mode?";
					string caption = "Switch communication mode";
					MessageBoxButton button = MessageBoxButton.YesNo;
					MessageBoxImage icon = MessageBoxImage.Warning;
					switch (MessageBox.Show(messageBoxText, caption, button, icon))
					{
						case MessageBoxResult.Yes:
							switchCommMode = true;
							break;

						case MessageBoxResult.No:
							switchCommMode = false;
							this.Cursor = null;
							return;
						default:
							switchCommMode = false;
							this.Cursor = null;
							return;
					}
				}
				programmingTasks[toolInfoWaitIndex].Run(this);
			}
			else
			{
				MessageBox.Show("Please select a tool.");
				this.Cursor = null;
			}

		}

		internal void UpdateConnectedDeviceAndToolInUI(bool newTargetSet, IKnownTool tool)
		{
			// The whole body runs on the UI thread and blocks the caller. The device is selected
			// only when a new target was set and the name differs. The interface is then applied,
			// the page list is rebuilt and the new triple is recorded. An early return leaves
			// selectedCombination unchanged, so TargetChanged stays true.
			this.Dispatcher.Invoke(() =>
			{
				if (String.IsNullOrEmpty(newDeviceName) || String.IsNullOrWhiteSpace(newDeviceName))
				{
					MessageBox.Show("Please select a device", "Studio - Device Programming");
					return;
				}
				//  Update the device name and notify any listeners that a new device is selected to connect to.
				if (newTargetSet && CurrentDeviceName != newDeviceName)
				{
					IStatus status;
					programmingLogic.SelectDevice(newDeviceName, out status);
					if (status.IsOk())
					{
						CurrentDeviceName = newDeviceName;

						if (this.toolDeviceCombination.Count < 10 && this.comboInterface.SelectedValue != null)
						{
							// Stores "device/interface" under the tool's name using the interface
							// item's text. It is skipped once ten pairs exist, even for a tool
							// already stored.
							this.toolDeviceCombination[tool.Name] = newDeviceName + "/" + this.comboInterface.SelectedValue;
						}
					}
					else
					{
						//   It may not have been possible to set the new device name. Leave the old name in place.
						CurrentDeviceName = String.Empty;
						if (!String.IsNullOrEmpty(newDeviceName) && !String.IsNullOrWhiteSpace(newDeviceName))
						{
							ATServiceProvider.StatusService.ReportStatusInteractive(status, this);
							this.Cursor = null;
							this.UpdatePageList();
							return;
						}
					}
				}

				//   Setup the programming interface
				if (comboInterface.SelectedItem != null)
				{
					var interfaceItem = comboInterface.SelectedItem as GuiProgrammingInterface;
					SelectedInterfaceInfo = interfaceItem.InterfaceInfo;
					programmingLogic.SelectInterface(interfaceItem.InterfaceInfo.Name);
					// When the interface names a minimum hardware property and a device is
					// applied, the tool's revision is read. A revision below the minimum stops the
					// apply.
					if (interfaceItem.InterfaceInfo.MinimumPropertyName.Length > 0 && !string.IsNullOrEmpty(CurrentDeviceName))
					{
						IStatus status;
						var hardwareRevision = programmingLogic.GetPropertyInt(interfaceItem.InterfaceInfo.MinimumPropertyName, out status);
						if (status.IsOk() && interfaceItem.InterfaceInfo.MinimumPropertyValue > hardwareRevision)
						{
							var hRevStatus = new Status(23000, StatusSeverity.Error, "This hardware revision of your tool does not support this interface.");
							ATServiceProvider.StatusService.ReportStatusInteractive(hRevStatus, this);
							return;
						}
					}
					// Tools named with the Stk500 marker are checked for a required firmware
					// upgrade. The user is told, but the apply continues.
					if (tool.Name.Contains(ToolName.Stk500) && CheckFirmware.CheckStk500(programmingLogic) == ToolUpgradeStatus.UpgradeNeeded)
					{
						MessageBox.Show(tool.Name + " must be upgraded before it is used for programming.\nPlease close Programming Dialog and run Views->Avaialble Teltarex Tools and select Upgrade from STK500 right-click menu", "Firmware Upgrade");
					}
					if (_interfaceSetPage != null)
					{
						_interfaceSetPage.UpdatePage(this);
					}

				}

				//   Update the target pane
				if (newTargetSet)
				{
					UpdatePageList();
				}
				if (newTargetSet)
				{
					var interfaceItem = comboInterface.SelectedItem as GuiProgrammingInterface;
					SetNewAppliedCombination(tool, CurrentDeviceName, interfaceItem == null ? null : interfaceItem.ToString());
				}

				// Clears the log and status text written during the apply.
				ClearLog();

				this.Cursor = null;
			});

		}

		/// <summary>
		/// Records the applied triple and clears TargetChanged, which re-enables the frame through
		/// EnableFrame.
		/// </summary>
		private void SetNewAppliedCombination(IKnownTool tool, string currentDeviceName, string intrface)
		{
			this.selectedCombination.Tool = tool;
			this.selectedCombination.DeviceName = currentDeviceName;
			this.selectedCombination.Intrface = intrface;
			this.TargetChanged = false;
		}

		private void listBoxPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listBoxPages.SelectedItem != null)
			{
				// Exact type comparison skips the separator ListBoxItems.
				if (listBoxPages.SelectedItem.GetType() == typeof(ProgDialogPage))
				{
					var pageItem = listBoxPages.SelectedItem as ProgDialogPage;
					frame.Navigate(pageItem.PageObject);
				}
			}
		}
		private void frame_Navigated(Object sender, NavigationEventArgs e)
		{
			// Drops every journal entry, so the frame keeps no history of earlier pages.
			while (frame.CanGoBack)
			{
				frame.RemoveBackEntry();
			}
		}

		#endregion

		#region Pages Event handlers

		/// <summary>
		/// triggers a device signature read (on invocation from UI)
		/// </summary>
		public void Read_Signature_Click(object sender, RoutedEventArgs e)
		{
			Cursor = Cursors.AppStarting;
			ClearLog();
			programmingTasks[deviceSignatureWaitIndex].Run(this);
			Cursor = null;
		}

		/// <summary>
		/// Reads the device info on the UI thread. Any exception is reported interactively, and the
		/// method returns true either way.
		/// </summary>
		internal bool ReadAndUpdateDeviceSignature()
		{
			Dispatcher.Invoke(() =>
			{
				try
				{
					programmingLogic.GetDeviceInfo();
				}
				catch (Exception e)
				{
					IStatus status = new Status(23000, StatusSeverity.Error, "Unexpected exception caught", e);
					ATServiceProvider.StatusService.ReportStatusInteractive(status, this);
				}
			});
			return true;
		}

		private bool IsJtagInterfaceSelected()
		{
			// True only when the shared settings page exists and the applied interface's name
			// equals "JTAG", ignoring case.
			return _interfaceSetPage != null &&
				 SelectedInterfaceInfo != null &&
				 string.Compare(SelectedInterfaceInfo.Name, "JTAG", true, CultureInfo.InvariantCulture) == 0;
		}

		public void UpdateSignature(String signature, string label, bool isExpected)
		{
			//   ATTENTION: This method is always called from the main GUI thread

			this.m_deviceIdText.Text = signature;
			this.m_deviceIdLabel.Content = label;
			// A signature that does not match the expected one is highlighted in crimson.
			this.m_deviceIdText.Background = isExpected ? null : Brushes.Crimson;

			//DeviceInfoPage update
			if (this.deviceInfoPage != null)
			{
				// The refresh gets a fresh token that is never cancelled, and any exception from
				// it is ignored, so the signature display still updates.
				DeviceInfoPage p = (DeviceInfoPage)(deviceInfoPage.PageObject);
				CancellationTokenSource cancelSource = new CancellationTokenSource();

				try
				{
					p.UpdateProperties(cancelSource.Token);
				}
				catch (Exception)
				{
				}
			}
			CheckSTK600CardStack();

		}

		/// <summary>
		/// Only acts when the page list contains a card-stack page. It reads the fitted routing and
		/// socket cards and shows a warning on that page when the pair does not support the applied
		/// device.
		/// </summary>
		private void CheckSTK600CardStack()
		{
			List<ProgDialogPage> tempCardstackPage = (from dp in listBoxPages.Items.OfType<ProgDialogPage>() where dp.PageObject.GetType() == typeof(CardStackPage) select dp).ToList();

			if (!tempCardstackPage.Any())
			{
				return;
			}

			var cardstackPage = tempCardstackPage.First();

			//get current cardstack
			byte routingCard, socketCard;
			GetProgrammingLogic().GetCardStackId(out routingCard, out socketCard);

			string dummy = String.Empty;
			CardStack cardstack = new CardStack(CardStackPage.Targetboardlist(ATServiceProvider.DeviceSupportService, ref dummy));
			cardstack.RoutingCard(routingCard);
			cardstack.SocketCard(socketCard);

			if (!cardstack.IsDeviceSupportedByCombo(routingCard, socketCard, CurrentDeviceName))
			{
				cardstackPage.WarningText = string.Format("Wrong cardstack for {0}", CurrentDeviceName);
				return;
			}

			cardstackPage.WarningText = string.Empty;
		}

		/// <summary>
		/// Stores the signatures, then formats them with "---" as the placeholder and with "Device
		/// signature" as the default label.
		/// </summary>
		public void UpdateSignature(DeviceSignatures deviceSignatures, bool isExpected)
		{
			CurrentDeviceSignatures = deviceSignatures;

			var sigString = CurrentDeviceSignatures.FormatSignature("---");
			var label = CurrentDeviceSignatures.GetDisplayName("Device signature");
			UpdateSignature(sigString, label, isExpected);
		}
		#endregion

		#region programmingLogic Log
		private void MenuItemClearLog_Click(object sender, RoutedEventArgs e)
		{
			textBoxLog.Clear();
			textBlockStatus.Text = string.Empty;
		}

		private void MenuItemCopyToClipboard_Click(object sender, RoutedEventArgs e)
		{
			// The log uses bare '\n', which becomes "\r\n" for the clipboard.
			Clipboard.SetText(textBoxLog.Text.Replace("\n", "\r\n"));
		}

		#endregion

		#region IO

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			programmingLogic.CancelCurrentCommand();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Read the target Vtg (on invocation from UI)
		/// </summary>
		private void ReadVtgButton_Click(object sender, RoutedEventArgs e)
		{
			programmingTasks[voltageWaitIndex].Run(this);
		}

		/// <summary>
		/// Example: decimals 1 gives the format "{0:F1} V", so 3.297 shows as "3.3 V". Limits are
		/// compared after rounding to one decimal, so 1.76 against a minimum of 1.8 passes. A NaN
		/// limit makes both comparisons false, so no range warning is raised. The device-range
		/// warning is reported interactively only when obj is this dialog.
		/// </summary>
		public void UpdateVtg(double vtg, int decimals, double vccMin, double vccMax, object obj)
		{
			//   ATTENTION: This method is always called from the main GUI thread

			if (!double.IsNaN(vtg))
			{
				string format = string.Format("{{0:F{0}}} V", decimals);
				this.textboxVtg.Text = string.Format(format, vtg);
				if (Math.Round(vtg, 1) < Math.Round(vccMin, 1) || Math.Round(vtg, 1) > Math.Round(vccMax, 1))
				{
					var tooltip = String.Format("Read voltage {0:F1}V is outside selected device's operating range: {1:F1} V to {2:F1} V.", vtg, vccMin, vccMax);
					textboxVtg.ToolTip = tooltip;
					textboxVtg.Background = Brushes.Crimson;
					if ((obj != null) && (obj.Equals(this)))
					{
						// if the user has initiated the vtg reading - display the result
						IStatus status = new Status(23000, StatusSeverity.Warning, tooltip);
						ATServiceProvider.StatusService.ReportStatusInteractive(status, this);
					}
					return;
				}
				//QT600 in HVPP/HVSP mode requires Target VTG = 5v. It expects the board's voltage regulator to supply 5V to target
				else if ((string.Equals(selectedCombination.Intrface, ToolDeviceInterfaceName.Hvpp) || string.Equals(selectedCombination.Intrface, ToolDeviceInterfaceName.Hvsp)) && 
												  (Math.Round(vtg, 1) < 4.5 ||  Math.Round(vtg, 1) > 5.5))
				{
					var tooltip = String.Format("Read voltage {0:F1} V is outside the operating range on {3}: {1:F1} V to {2:F1} V.", vtg, 4.5, 5.5, selectedCombination.Intrface);
					textboxVtg.ToolTip = tooltip;
					textboxVtg.Background = Brushes.Crimson;
					IStatus status = new Status(23000, StatusSeverity.Warning, tooltip);
					ATServiceProvider.StatusService.ReportStatusInteractive(status, this);
					return;
				}
			}
			else
			{
				this.textboxVtg.Text = "---";
			}
			// Any passing or missing reading clears an earlier warning's tooltip and colour.
			textboxVtg.ToolTip = null;
			textboxVtg.Background = null;
		}

		#endregion

		#region ExternalAccess to the current state

		public String GetCurrentDevice()
		{
			return this.CurrentDeviceName;
		}

		public IKnownTool GetCurrentTarget()
		{
			return CurrentTool;
		}

		public String GetSignature()
		{
			return m_deviceIdText.Text;
		}

		public bool IsProjectDeviceSelected()
		{
			// Compares the applied device with the project device, case-sensitively.
			return CurrentDeviceName == projectDevice;
		}
		#endregion

		#region Ok/Ccancel buttons
		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		#endregion

		#region project properties
		/// <summary>
		/// Writes the property into the startup project's file storage. Any early failure,
		/// including an exception while reading the active configuration, returns without writing.
		/// </summary>
		public void SetProjectFileProperty(string property, string userValue)
		{
			DTE dte = ShellServices.DTE();

			if (dte == null)
				return;

			var solutionBuild = dte.Solution.SolutionBuild;
			if (solutionBuild == null)
				return;

			if (solutionBuild.StartupProjects == null)
				return;

			var projectName = GetStartupProjectName(solutionBuild);
			if (projectName == string.Empty)
				return;

			// The configuration name is unused; the lookup only confirms that the project and its
			// active configuration can be reached.
			try
			{
				// Get new configuration name
				string configurationName = dte.Solution.Projects.Item(projectName).ConfigurationManager.ActiveConfiguration.ConfigurationName;
			}
			catch (Exception ex)
			{
				var exceptionMessage = ex.Message;
				return;
			}

			IVsSolution thisSolution = ShellServices.IVsSolution();

			if (thisSolution != null)
			{
				IVsHierarchy project;
				thisSolution.GetProjectOfUniqueName(projectName, out project);

				var projBuildPropertyStorage = project as IVsBuildPropertyStorage;
				if (projBuildPropertyStorage != null)
				{
					projBuildPropertyStorage.SetPropertyValue(property, null, (uint) _PersistStorageType.PST_PROJECT_FILE,
					                                          userValue);
				}
			}
		}

		/// <summary>
		/// Failures before the solution lookup return an empty string. Failures after it, and a
		/// null value, return defaultvalue.
		/// </summary>
		public string GetProjectFileProperty(string property, string defaultvalue)
		{
			DTE dte = ShellServices.DTE();

			if (dte == null)
				return String.Empty;

			var solutionBuild = dte.Solution.SolutionBuild;
			if (solutionBuild == null)
				return String.Empty;

			if (solutionBuild.StartupProjects == null)
				return String.Empty;

			var projectName = GetStartupProjectName(solutionBuild);
			if (projectName == String.Empty)
				return String.Empty;

			try
			{
				// Get new configuration name
				string configurationName = dte.Solution.Projects.Item(projectName).ConfigurationManager.ActiveConfiguration.ConfigurationName;
			}
			catch (Exception ex)
			{
				var exceptionMessage = ex.Message;
				return String.Empty;
			}

			var solution = ATServiceProvider.GetService<SVsSolution, IVsSolution>();
			if (solution != null)
			{
				IVsHierarchy project;
				solution.GetProjectOfUniqueName(projectName, out project);

				var projStorage = project as IVsBuildPropertyStorage;
				try
				{
					if (projStorage != null)
					{
						string returnvalue = null;
						projStorage.GetPropertyValue(property, null, (uint)_PersistStorageType.PST_PROJECT_FILE, out returnvalue);

						if (returnvalue == null)
						{
							returnvalue = defaultvalue;
						}

						return returnvalue;
					}
				}
				catch (Exception)
				{
					return defaultvalue;
				}
			}
			return defaultvalue;
		}

		/// <summary>
		/// Gets whether a project is loaded in the IDE by checking the DTE.
		/// </summary>
		/// <returns></returns>
		public static bool IsProjectloaded()
		{	
			DTE dte = ShellServices.DTE();
			if (dte == null)
				return false;
			var solutionBuild = dte.Solution.SolutionBuild;
			if (solutionBuild == null)
				return false;
			if (solutionBuild.StartupProjects == null)
				return false;
			return true;
		}
		/// <summary>
		///  Gets a property value from the first project in the StartupProjects property of the SolutionBuild class.
		/// </summary>
		public static string GetProjectFileProperty(string property)
		{
			DTE dte = ShellServices.DTE();

			if (dte == null)
				return String.Empty;

			var solutionBuild = dte.Solution.SolutionBuild;
			if (solutionBuild == null)
				return String.Empty;

			if (solutionBuild.StartupProjects == null)
				return String.Empty;

			var projectName = GetStartupProjectName(solutionBuild);
			if (projectName == String.Empty)
				return String.Empty;

			try
			{
				// Get new configuration name
				string configurationName = dte.Solution.Projects.Item(projectName).ConfigurationManager.ActiveConfiguration.ConfigurationName;
			}
			catch (Exception ex)
			{
				var exceptionMessage = ex.Message;
				return String.Empty;
			}

			var solution = ATServiceProvider.GetService<SVsSolution, IVsSolution>();
			if (solution != null)
			{
				IVsHierarchy project;
				solution.GetProjectOfUniqueName(projectName, out project);

				var projStorage = project as IVsBuildPropertyStorage;
				try
				{
					if (projStorage != null)
					{
						string returnvalue;
						projStorage.GetPropertyValue(property, null, (uint)_PersistStorageType.PST_PROJECT_FILE, out returnvalue);
						return returnvalue;
					}
				}
				catch (Exception)
				{
					return null;
				}
			}
			return null;
		}

		private static string GetStartupProjectName(SolutionBuild solutionBuild)
		{
			// Concatenates every startup project name into one string. With one startup project
			// this is its unique name, for example "A.proj". With two it becomes "A.projB.proj".
			return (from string el in ((Array) solutionBuild.StartupProjects) select el).Aggregate(String.Empty, (current, el) => current + el);
		}

		/// <summary>
		/// Joins OutputDirectory and OutputFileName, for example "out" and "app", and returns
		/// "out\app.elf" if that exists, otherwise "out\app.hex". It returns an empty string when
		/// neither file exists or either property is empty.
		/// </summary>
		public static string GetProjectOutputFile()
		{
			var outputFile = string.Empty;
			var outputDirectory = ProgrammingDialog.GetProjectFileProperty("OutputDirectory");
			var outputFileName = ProgrammingDialog.GetProjectFileProperty("OutputFileName");
			if (!string.IsNullOrEmpty(outputDirectory) && !string.IsNullOrEmpty(outputFileName))
			{
				outputFile = outputDirectory + "\\" + outputFileName;

				//   Prefer ELF
				if (System.IO.File.Exists(outputFile + ".elf"))
					outputFile += ".elf";
				else if (System.IO.File.Exists(outputFile + ".hex"))
					outputFile += ".hex";
				else
					outputFile = string.Empty;
			}

			return outputFile;
		}

		/// <summary>
		/// Gets the tool settings from the specified avrtool project property and deserializes from base64-encoded XML to a dictionary object.
		/// </summary>
		/// <param name="avrtool">The avrtool project property to read</param>
		/// <returns>A dictionary object with the deserialized settings or null</returns>
		public static Dictionary<string, object> GetProjectToolProperties(string avrtool)
		{
			// The property name is derived from avrtool through Xmlify. A missing value, or one
			// that does not decode to a Dictionary<string, object>, yields null.
			if (string.IsNullOrWhiteSpace(avrtool))
			{
				return null;
			}
			var encoded = GetProjectFileProperty(XmlStringManipulation.Xmlify(avrtool));
			if (string.IsNullOrWhiteSpace(encoded))
			{
				return null;
			}
			return XmlStringManipulation.XmlStringToObject(encoded) as Dictionary<string, object>;
		}

		#endregion

		#region Settings

		private void searchDevice_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void OptionsButton_Click(object sender, RoutedEventArgs e)
		{
			DTE dte = ShellServices.DTE();
			if (dte != null)
			{
				// Opens Tools > Options at the page identified by this GUID.
				dte.ExecuteCommand("Tools.Options", "6329F210-FCCA-406F-86F3-05A718603BA2");
			}
		}
		#endregion

		/// <summary>
		/// Appends to the static list without the duplicate check the constructor applies. Pages
		/// show up in any dialog whose page list is rebuilt afterwards.
		/// </summary>
		public static void AddExtraPage(ProgDialogPage page)
		{
			extraPages.Add(page);
		}

		/// <summary>
		/// Called when the user clicks on the JLink panel button.
		/// </summary>
		private void OnJlinkPanelButtonClick(object sender, RoutedEventArgs e)
		{
			// The shared logic shows the tool settings dialog.
			programmingLogic.ShowToolSettingsDialog();
		}

		/// <summary>
		/// Closes the dialog, which runs MainWindow_Closing like the other close paths.
		/// </summary>
		private void CommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}
	}
}
