/*
 * Wraps the device selection control in a wizard page that reads and writes a shared
 * AvrWizardState. Initialize must run first: it stores the state, subscribes to the control's
 * events and loads the allowed families. LoadPage then restores a previously chosen device. Each
 * user selection writes State.Device and signals that Finish is allowed, while the control's
 * SelectionDone raises a Next navigation, which AvrControlHost treats like pressing OK.
 * TryLeavePage and the host's validation both refuse to continue while State.Device is empty.
 */
#region using

using System;
using System.Windows.Forms;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Utils;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	public partial class DeviceSelectionWizardPage : UserControl, IAvrWizardPage<AvrWizardState>
	{
		public event WizardStateChangedEventHandler<AvrWizardState> WizardPageUserStateChanged;

		public DeviceSelectionWizardPage()
		{
			using (new MemoryPressureReliever())
			{
				InitializeComponent();
			}
		}

		/// <summary>
		/// Notifies the listeners that the wizard state was changed by the user.
		/// </summary>
		public virtual void RaiseWizardPageUserStateChanged()
		{
			// Sends the current State, with a null sender, to every subscriber.
			if (WizardPageUserStateChanged != null && WizardPageUserStateChanged.GetInvocationList().Count() > 0)
			{
				WizardPageUserStateChanged(null, State);
			}
		}

		#region IAvrWizardPage<T> Members

		public void Initialize(AvrWizardState state)
		{
			this.State = state;
			this.deviceSelectionControl.DeviceSelectionChanged += deviceSelectionControl_DeviceSelectionChanged;
			this.deviceSelectionControl.Load(this.State.AllowedFamilies);

			// When this runs inside an automation function, having no device available among the
			// allowed families is treated as an error instead of showing an empty list.
			if (IsInAutomationFunction(ATServiceProvider.GetServiceProvider()) && !this.deviceSelectionControl.IsAnyDeviceAvailable())
				throw new Exception("No device is available");

			// Without a predicate, every device of the allowed families stays listed.
			if (state.SupportedDevicesPredicate != null)
				this.deviceSelectionControl.EnableSupportedDevicesFiltering(state.SupportedDevicesPredicate);

			// A finished selection becomes a Next navigation. AvrControlHost answers it by
			// validating and closing as if OK were pressed.
			this.deviceSelectionControl.SelectionDone += RaiseWizardNavigatePageFinish;
		}

		public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged;

		/// <summary>
		/// Starts with an empty handler so it can be raised without a null check. The other events
		/// here start null and are checked before each raise.
		/// </summary>
		public event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged = delegate {};

		public event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged;

		public event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged;

		/// <summary>
		/// Event to notify/navigate the hosting wizard.
		/// </summary>
		public event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage;

		public void SetFocusToDefaultControl()
		{
			if(this.deviceSelectionControl != null)
				this.deviceSelectionControl.SetFocusToSearchTextBox();
		}

		public void SetFocusToSearchTextBox()
		{
			this.deviceSelectionControl.SetFocusToSearchTextBox();
		}

		private void DeviceSelectionWizardPageLoad(object sender, EventArgs e)
		{
		}

		private void deviceSelectionControl_DeviceSelectionChanged(object sender, DeviceSelectionChangedEventArgs args)
		{
			// A null or empty selection is ignored, so State.Device keeps its earlier value.
			// Finish is only ever reported as allowed here and never withdrawn.
			if (args != null && !string.IsNullOrEmpty(args.SelectedDevice))
			{
				this.State.Device = args.SelectedDevice;

				if (WizardFinishAllowedStatusChanged != null)
					WizardFinishAllowedStatusChanged(this, new WizardFinishAllowedStatusChangedEventArgs(true));
			}
		}

		public void LoadPage()
		{
			// State is null until Initialize has run, so calling this first throws.
			if (this.State == null)
				throw new InvalidOperationException("The wizard state is invalid or found null. Unable to select device in page");

			// An empty device leaves the control's current selection untouched.
			if (!string.IsNullOrEmpty(this.State.Device))
				this.deviceSelectionControl.SelectedDeviceName = this.State.Device;
		}

		public void RefreshPage()
		{
			// Rebuilds the device list from the state's current allowed families, then returns
			// focus to the search box.
			this.deviceSelectionControl.Reload(this.State.AllowedFamilies);
			this.deviceSelectionControl.SetFocusToSearchTextBox();
		}

		public bool TryLeavePage(out string reason)
		{
			bool canLeave = true;
			reason = string.Empty;

			// Example: with State.Device null or "", canLeave becomes false and reason holds the
			// resource message. Otherwise reason stays empty.
			if (string.IsNullOrEmpty(this.State.Device))
			{
				reason = Properties.Resources.DeviceMustBeSelected;
				canLeave = false;
			}

			return canLeave;
		}

		private void RaiseWizardNavigatePageFinish(object sender, EventArgs e)
		{
			if (WizardNavigatePage != null)
				WizardNavigatePage(sender, new WizardPageNavigationEventArgs(NavigationCode.Next));
		}
        
		public AvrProjectWizards.Extensions.WizardPageCustomizer GetWizardPageCustomizer()
		{
			// The title "Device Selection" is what AvrControlHost shows as the window title and
			// what the host form's help lookup matches. The ampersands mark the keyboard access
			// key in each button label.
			return new AvrProjectWizards.Extensions.WizardPageCustomizer
						(
							"Device Selection",
							"Select the Target MCU device",
							true,
							true,
							true,
							true,
							"< &Previous",
							"&Next >",
							"&Finish",
							"&Cancel"
						);
		}

		#endregion

		#region IWizardPage Members

		/// <summary>
		/// Hold the current state of the wizard
		/// </summary>
		public AvrWizardState State { get; set; }

		public AvrProjectWizards.Extensions.WizardPageCustomizer WizardPageCustomizer
		{
			get;
			set;
		}

		#endregion
        
        public static bool IsInAutomationFunction(IServiceProvider serviceProvider)
        {
            // Throws ArgumentNullException for a null provider, and InvalidOperationException when
            // the provider has no extensibility service.
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            Microsoft.VisualStudio.Shell.Interop.IVsExtensibility3 extensibility = serviceProvider.GetService(typeof(EnvDTE.IVsExtensibility)) as Microsoft.VisualStudio.Shell.Interop.IVsExtensibility3;

            if(extensibility == null)
                throw new InvalidOperationException();

            int value = 0;
            // The service writes a nonzero value while an automation call is in progress.
            // ThrowOnFailure turns a failing HRESULT into an exception.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(extensibility.IsInAutomationFunction(out value));
            return value != 0;
        }
	}
}
