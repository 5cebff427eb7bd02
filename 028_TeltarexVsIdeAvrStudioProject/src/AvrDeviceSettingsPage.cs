/*
 * Shows a device selection control on the project's property pages and writes the chosen device
 * back into the project's platform settings. CreateControl builds the editor from the first custom
 * selection extension that accepts the project, or else a default host control. Either way the
 * control is seeded with a wizard state derived from the current device name, family and series.
 * Bind subscribes to the control's DeviceChangeAttempted event, where prerequisites and component
 * updates are checked; a rejected change sets Cancel on the event args, while an accepted one
 * rewrites the device, resets the tool, notifies the other pages and marks the page dirty.
 */
#region Using statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teltarex.ComponentManagerUI;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project
{
	/// <summary>
	/// Represents the Teltarex Device Settings property page in Project Properties Page
	/// </summary>
	public class AvrDeviceSettingsPage : AvrProjectSettingsPage
	{
		#region Fields

		/// <summary>
		/// Holds either a custom extension control or a DeviceSettingsHostControl; its members are
		/// resolved at run time, so a control without SetEnabledStatusOnDebugOrBuild or
		/// DeviceChangeAttempted fails only when that member is used.
		/// </summary>
		private dynamic _deviceSettingsHostCtrl;

		/// <summary>
		/// Null means the property below falls back to the project node's own settings.
		/// </summary>
		private PlatformSettingsDataSource platformSettingsDataSource = null;
		#endregion

		#region Constructors

		public AvrDeviceSettingsPage()
		{
			Name = "Device";
		}

		#endregion

		#region Properties

		//************************************************************************
		/// <summary>
		/// The platform settings of the project
		/// </summary>
		//************************************************************************
		public PlatformSettingsDataSource PlatformSettingsDataSource
		{
			get
			{
				// Throws InvalidCastException if the owning project manager is not an
				// AvrProjectNode.
				return platformSettingsDataSource ?? ((AvrProjectNode)ProjectMgr).PlatformSettings;
			}

			set { platformSettingsDataSource = value; }
		}

		#endregion

		#region Overridden Methods

		//************************************************************************
		/// <summary>
		/// Applies the changed settings. Currently does not applies the changes.
		/// </summary>
		/// <returns></returns>
		//************************************************************************
		protected override int ApplyChanges()
		{
			// Mark the page as clean
			IsDirty = false;

			// Nothing is written here because UpdateDataSource already stores each accepted device
			// change in the data source.
			return VSConstants.S_OK;
		}

		protected override void BindProperties()
		{
			// Bind dereferences _deviceSettingsHostCtrl, so the editor control must have been
			// created by CreateControl before this runs.
			Bind();
			base.BindProperties();
		}

		protected override Control GetProjectPropertiesEditorControl()
		{
			return CreateControl();
		}

		protected override void SetProjectPropertiesEditorEnabledStatusOnDebugOrBuild(bool enabled)
		{
			_deviceSettingsHostCtrl.SetEnabledStatusOnDebugOrBuild(enabled);
		}
		#endregion

		#region Private Methods

		//************************************************************************
		/// <summary>
		/// Creates the device selection control
		/// </summary>
		//************************************************************************
		private Control CreateControl()
		{
			AvrWizardState avrWizardState = GetAvrWizardState();
			string projectName = ProjectMgr.ProjectName;

			// The first extension whose CanShow accepts the project name wins, in the order the
			// component model returns them.
			foreach (var customDeviceSelection in GetCustomDeviceSelections())
			{
				if (customDeviceSelection.CanShow(projectName))
				{
					_deviceSettingsHostCtrl = customDeviceSelection.CreateControl(avrWizardState, projectName);
					return (Control)_deviceSettingsHostCtrl;
				}
			}
			// Used when no extension claims the project, including when none are registered.
			_deviceSettingsHostCtrl = new DeviceSettingsHostControl(avrWizardState);
			return (Control)_deviceSettingsHostCtrl;
		}

		private IEnumerable<ICustomDeviceSelection> GetCustomDeviceSelections()
		{
			IComponentModel componentModel = ATServiceProvider.GetService<SComponentModel, IComponentModel>();

			// A missing component model is an error rather than a reason to fall back to the
			// default control.
			if (componentModel == null)
				throw new InvalidOperationException("Unable to get the Custom Device Selections");

			return componentModel.GetExtensions<ICustomDeviceSelection>();
		}


		//************************************************************************
		/// <summary>
		/// Binds control with fields and properties
		/// </summary>
		//************************************************************************
		private void Bind()
		{
			EventHandler<DeviceSelectionChangedEventArgs> handler = _deviceSettingsHostCtrl_DeviceChangeAttempted;
			_deviceSettingsHostCtrl.DeviceChangeAttempted += handler;
		}

		public void UpdateDataSource(string deviceName)
		{
			// The comparison ignores case, so switching from "ATmega328P" to "atmega328p" counts
			// as no change and leaves the tool selection intact.
			if (HasDeviceChanged(deviceName))
			{
				PlatformSettingsDataSource.DeviceName = deviceName;
				// Any previously selected tool is replaced by a "None" entry with empty type and
				// number whenever the device changes.
				PlatformSettingsDataSource.ToolInstanceInfo = new ToolInstanceInfo(new Dictionary<string, object>()
				{
					{"ToolType", string.Empty},
					{"ToolName", "None"},
					{"ToolNumber", string.Empty}
				});
				NotifyOtherPages();
				IsDirty = true;
			}
		}


		private bool HasDeviceChanged(string deviceName)
		{
			return !string.Equals(PlatformSettingsDataSource.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase);
		}

		private void _deviceSettingsHostCtrl_DeviceChangeAttempted(object sender, DeviceSelectionChangedEventArgs e)
		{
			IProjectHandle projectHandle = (IProjectHandle)ProjectMgr;
			var projectComponentManager = ATServiceProvider.PackService.GetProjectComponentManager(projectHandle);
			var versionChangeApprover = new ComponentVersionChangeApprover(
				new ProjectComponentModificationTracker(projectHandle, FileContentHashCalculator.GetHasher()),
				new FileBackupHandler(ProjectMgr as IProjectHandle),
				new GuiComponentInfoDisplayManager(projectComponentManager, "Component update", "The following device specific components will be updated when the device is changed.", "DeviceSwitch", e.SelectedDevice),
				false);

			// Starts false, so any path that never reaches Approve cancels the change unless the
			// general catch below sets it.
			bool approve = false;
			// Outcomes: an unmet prerequisite cancels with its message; DeviceNotFoundException
			// leaves approve false and cancels without a message; any other exception, including
			// one from the approver, lets the change go ahead.
			try
			{
				IDevicePrerequisiteManager prerequisiteManager = ATServiceProvider.PackService.DeviceManager.
																        GetPrerequisiteManager(e.SelectedDevice);
												
				if (!prerequisiteManager.IsStudioVersionHonoured)
				{
					e.Cancel = true;
					e.DeviceChangeCancelMessage = prerequisiteManager.PrerequisiteErrorMessage;
					return;
				}
				
				var list = projectComponentManager.DeviceComponentsPresentInProject;
				// The approver is asked about every device-specific component currently in the
				// project; a false answer cancels the change.
				approve = versionChangeApprover.Approve(list, ProjectMgr as IProjectHandle);
			}
			catch (DeviceNotFoundException)
			{
			}
			catch (Exception)
			{
				approve = true;
			}
			if (!approve)
			{
				// Cancel change in the form
				e.Cancel = true;
				return;
			}
			// Only reached when approved, and pushes the new device into the data source.
			DeviceChangeAttempted(e.SelectedDevice);
		}

		public void DeviceChangeAttempted(string deviceName)
		{
			UpdateDataSource (deviceName);
		} 

		private AvrWizardState GetAvrWizardState()
		{
			// GetAllowedFamilies and GetDeviceType throw for an empty or unrecognised device name,
			// so building the wizard state requires a valid current device.
			AvrWizardState avrWizardState = new AvrWizardState
			{
				Device = PlatformSettingsDataSource.DeviceName,
				AllowedFamilies = GetAllowedFamilies(PlatformSettingsDataSource.DeviceName),
				Platform = GetDeviceType(PlatformSettingsDataSource.DeviceName)
			};

			// Set the predicate only if we have device series information
			if (!string.IsNullOrEmpty(PlatformSettingsDataSource.DeviceSeries) && !PlatformSettingsDataSource.DeviceSeries.Equals("none", StringComparison.CurrentCultureIgnoreCase))
			{
				// ARM devices are filtered by the series reported by the device service; other
				// platforms use the device list from the ASF service, and if that service is
				// absent no predicate is set and no filter applies.
				if (GetDeviceType(PlatformSettingsDataSource.DeviceName) == global::ObvaFen.Extensibility.Toolchain.Platforms.ARM)
				{
					// The comparison is case-sensitive, and the lambda reads
					// PlatformSettingsDataSource.DeviceSeries each time it is called rather than a
					// copy taken now.
					avrWizardState.SupportedDevicesPredicate = (device) => GetDeviceSeries(device).Equals(PlatformSettingsDataSource.DeviceSeries);
				}
				else
				{
					IAsfService service = ATServiceProvider.GetService<SAsfService, IAsfService>();
					if (service != null)
					{
						IEnumerable<string> devices = service.GetDevicesInSeries((EnvDTE.Project)ProjectMgr.GetAutomationObject(),
																				  PlatformSettingsDataSource.DeviceSeries);
					
						// Filter only for the compatible devices for template creation
						avrWizardState.SupportedDevicesPredicate = (device) => devices.Contains(device.ToLowerInvariant());
					}
				}
			}

			return avrWizardState;
		}

		/// <summary>
		/// Checks the family against 8-bit AVR, then 32-bit AVR, then ARM, returning the first
		/// match and throwing when none match.
		/// </summary>
		private global::ObvaFen.Extensibility.Toolchain.Platforms GetDeviceType(string device)
		{
			if (String.IsNullOrEmpty(device))
				throw new ArgumentException("device");

			string devFamily = DeviceFamily.GetDeviceFamily(device);

			if (DeviceFamily.Is8BitAVRDeviceFamily(devFamily))
			{
				return global::ObvaFen.Extensibility.Toolchain.Platforms.AVR8;
			}
			if (DeviceFamily.Is32BitAVRDeviceFamily(devFamily))
			{
				return global::ObvaFen.Extensibility.Toolchain.Platforms.AVR32;
			}
			if (DeviceFamily.Is32BitARMDeviceFamily(devFamily))
			{
				return global::ObvaFen.Extensibility.Toolchain.Platforms.ARM;
			}
			throw new InvalidOperationException("The operation is not valid for the specified device. Unable to resolve Device Type from device name");
		}

		/// <summary>
		/// Returns an empty string when the service, the device or its series is missing, so
		/// callers such as the ARM predicate never get null.
		/// </summary>
		internal static string GetDeviceSeries(string deviceName)
		{
			IDeviceInfoService deviceService = ATServiceProvider.DeviceService;

			if (deviceService != null)
			{
				IDevice device = deviceService.GetDeviceFromName(deviceName);

				if (device != null)
				{
					return device.Series ?? string.Empty;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Reuses GetDeviceType, so its exceptions for empty or unknown names propagate; the
		/// fallback throw after the three checks cannot be reached while GetDeviceType returns only
		/// those three platforms.
		/// </summary>
		private IEnumerable<string> GetAllowedFamilies(string device)
		{
			global::ObvaFen.Extensibility.Toolchain.Platforms deviceType = GetDeviceType(device);
			if (deviceType == global::ObvaFen.Extensibility.Toolchain.Platforms.AVR8)
			{
				return DeviceFamily.Families8BitAVR;
			}

			if (deviceType == global::ObvaFen.Extensibility.Toolchain.Platforms.AVR32)
			{
				return DeviceFamily.Families32BitAVR;
			}

			if (deviceType == global::ObvaFen.Extensibility.Toolchain.Platforms.ARM)
			{
				return DeviceFamily.Families32BitARM;
			}

			throw new InvalidOperationException("The operation is not valid for the specified device. Unable to resolve Device Type from device");
		}
		
		#endregion
	}
}
