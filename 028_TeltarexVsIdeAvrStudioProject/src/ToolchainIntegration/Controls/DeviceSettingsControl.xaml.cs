namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using Microsoft.Build.Evaluation;

	using VsIde.AvrStudio.Project.AvrProjectWizards;
	using VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection;
	using VsIde.AvrStudio.Project.AvrProjectWizards.UI.Pages.DeviceSelection;
	using VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
    using VsIde.AvrStudio.Utils.Windows;
	using global::ObvaFen.Services;
	using global::ObvaFen.Utilities.Shell;

    using ATServiceProvider = global::ObvaFen.Services.ATServiceProvider;
    using IStatus = global::ObvaFen.Services.IStatus;
    using Status = global::ObvaFen.Services.Status;
    using StatusSeverity = global::ObvaFen.Services.StatusSeverity;

    /// <summary>
    /// Interaction logic for DeviceSettingsControl.xaml
    /// </summary>
    public partial class DeviceSettingsControl : UserControl
    {
        /// <summary>
        /// This is set only by the wizard-state constructor. The parameterless constructor leaves
        /// it null and the device list unloaded.
        /// </summary>
        private readonly AvrWizardState _wizardState;
        private readonly Devices devices = new Devices();

        /// <summary>
        /// This mirrors the wizard state's device for display and for the status message on
        /// failure.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// This is raised only after the user accepts the device dialog. Handlers set Cancel to
        /// keep the current display.
        /// </summary>
        public event EventHandler<DeviceSelectionChangedEventArgs> DeviceChangeAttempted;

        /// <summary>
        /// Constructor for host control (WPF support using WPF ElementHost/Windows Form Control)
        /// </summary>
        public DeviceSettingsControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Constructor Device Selection Wizard Form
        /// </summary>
        /// <param name="wizardState"></param>
        public DeviceSettingsControl(AvrWizardState wizardState)
        {
            InitializeComponent();
            this._wizardState = wizardState;

            // Load all devices
            devices.Load();

            // The device list must be loaded before GetDeviceInfo looks up the device.
            this.DeviceName = wizardState.Device;
        }


        /// <summary>
        /// On Load event of the control, update the detailed device information being displayed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceSettingsUserControlLoaded(object sender, RoutedEventArgs e)
        {
            // This is set before SetCurrentDevice so the first load already shows the detailed
            // view.
            deviceInfoControl.ShowDetailedInfo = true;

            //Update the UI
            SetCurrentDevice();
        }

        /// <summary>
        /// Display the current device information
        /// </summary>
        private void SetCurrentDevice()
        {
            try
            {
                DeviceInfo deviceInfo = null;
                // The label falls back to DeviceName when the lookup throws or the device is not
                // in the list.
                var deviceOnDisk = this.DeviceName;
            
                try
                {
                    deviceInfo = GetDeviceInfo();

                    // Update selected device metadata
                    if (deviceInfo != null)
                    {
                        deviceOnDisk = deviceInfo.Name;
                    }
                }
                finally
                {
                    // The label is set even when the lookup throws. The exception still reaches
                    // the outer catch.
                    SelectedDeviceNameText.Text = deviceOnDisk;                    
                }

                if (deviceInfo != null)
                {
                    this.LoadDetailedDeviceInformation(deviceInfo);
                }
            }
            catch (Exception e)
            {

                // The details panel is hidden so it does not keep showing a previous device after
                // a failure.
                deviceInfoControl.Visibility = Visibility.Hidden;
                // Log an  error in the status bar
                ATServiceProvider.StatusService.ReportStatus(new Status(40000, StatusSeverity.Error, String.Format("Failed to retrieve device information for {0}. {1}", this.DeviceName != null ? this.DeviceName.ToUpper() : String.Empty, e.Message), e.InnerException));
            }
        }

        /// <summary>
        /// Obtain the device info for the device held by the wizard state
        /// </summary>
        /// <returns>device info, or null if the device is unknown</returns>
        private DeviceInfo GetDeviceInfo()
        {
            // Update the device metadata to reflect the newly selected device
            DeviceInfo deviceInfo = null;

            // The lookup is keyed on the wizard state's device, not DeviceName. An unknown device
            // gives null.
            var deviceSummary = this.devices.GetDevice(_wizardState.Device);
            if (deviceSummary != null)
            {
                deviceInfo = new DeviceInfo(deviceSummary);
            }

            return deviceInfo;

        }

        private void ButtonChangeDeviceClick(object sender, RoutedEventArgs e)
        {
            var deviceSelectionWizPage = new DeviceSelectionWizardPage();
            var wizForm                = new AvrControlHost(_wizardState, deviceSelectionWizPage);

            wizForm.SetDteMainWindowAsOwner();
            // ShowModal returns a nullable bool. Only an explicit true counts, and closing or
            // cancelling changes nothing.
            var result = wizForm.ShowModal();

            if (result == true)
            {
                // Mirror for display elements
                DeviceName = _wizardState.Device;

                // The args stay null only when there are no subscribers. cancelChange is then
                // false, so the else branch never reads the null args.
                DeviceSelectionChangedEventArgs deviceSelectionChangedEventArgs = null;
                var cancelChange                                                = false;

                // Fire event
                if (DeviceChangeAttempted != null)
                {
                    deviceSelectionChangedEventArgs = new DeviceSelectionChangedEventArgs(DeviceName);
                    DeviceChangeAttempted(sender, deviceSelectionChangedEventArgs);
                    cancelChange = deviceSelectionChangedEventArgs.Cancel;
                }

                // Update display if device change attempt succeeded
                if (!cancelChange)
                {
                    SelectedDeviceNameText.Text = _wizardState.Device;
                    SetCurrentDevice();
                }
                else
                {
                    // An empty cancel message falls back to a generic text.
                    if (string.IsNullOrEmpty(deviceSelectionChangedEventArgs.DeviceChangeCancelMessage))
                    {
                        MessageBox.Show("Unable to change the device", ATServiceProvider.StudioInfoService.DisplayName);
                    }
                    else
                    {
                        MessageBox.Show(deviceSelectionChangedEventArgs.DeviceChangeCancelMessage, ATServiceProvider.StudioInfoService.DisplayName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }               
            }
        }

        /// <summary>
        /// Display the detailed information of the indicated device
        /// </summary>
        /// <param name="deviceInfo"></param>
        private void LoadDetailedDeviceInformation(DeviceInfo deviceInfo)
        {
            try
            {
                // Get the selected device information
                if (deviceInfo != null)
                {
                    // Display device information
                    deviceInfoControl.LoadDeviceInformation(deviceInfo);

                    // Show the control if it is hidden
                    if (deviceInfoControl.Visibility == Visibility.Hidden)
                    {
                        deviceInfoControl.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception e)
            {

                deviceInfoControl.Visibility = Visibility.Hidden;
                // Log an  error in the status bar
                ATServiceProvider.StatusService.ReportStatus(new Status(40000, StatusSeverity.Error, String.Format("Failed to retrieve device information for {0}. {1}", this.DeviceName != null ? this.DeviceName.ToUpper() : String.Empty, e.Message), e.InnerException));
            }
        }

        // Handle context sensitive help
        private void onHelpRequest(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            // The keyword must match the help topic registered for this page.
            ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Project.DeviceSettingsControl");
        }

        /// <summary>
        /// Set enabled status of the device info panel depending on
        /// whether an Build or Debug is being performed.
        /// </summary>
        /// <param name="enabled"></param>
        public void SetEnabledStatusOnDebugOrBuild(bool enabled)
        {
            // Only the selected-device row, with its Change Device button, is disabled. The
            // details panel stays enabled.
            this.dockPlSelectedDevice.IsEnabled = enabled;
        }
    }
}
