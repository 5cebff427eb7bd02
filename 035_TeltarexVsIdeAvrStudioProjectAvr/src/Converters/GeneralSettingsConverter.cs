/*
 * Builds the general settings for an imported project from the values passed to the constructor.
 * Convert maps the tool and device names through their converters, then checks the mapped device
 * against the device service. If the device is unknown, it warns the user and shows a
 * device-selection wizard on the application dispatcher, and the device chosen there replaces the
 * mapped one.
 */
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using ProjectImporter.Core.ProjectConfig;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
	using Extensibility = global::ObvaFen.Extensibility;
	using Services = global::ObvaFen.Services;
	/// <summary>
	///  This class helps to convert the AvrStudio4 Generalsettings to AvrStudio5 General settings
	/// </summary>
	public class GeneralSettingsConverter : IConverter<AVRStudio5GeneralSettings>
	{
		IEnumerable<string> sourceConfigs;
		string activeConfig;
		string deviceName;
		string toolName;
		string outputFile;
		string projectName;
		string objectFileName;
		string language;

		/// <summary>
		/// Arguments are stored as given, with no checks, so a null here reaches the result or the
		/// name converters.
		/// </summary>
		internal GeneralSettingsConverter(string deviceName, string toolName, string outputFile, string projectName, string activeConfig, IEnumerable<string> sourceConfigs, string objectFileName, string language)
		{
			this.activeConfig = activeConfig;
			this.sourceConfigs = sourceConfigs;
			this.deviceName = deviceName;
			this.toolName = toolName;
			this.outputFile = outputFile;
			this.projectName = projectName;
			this.objectFileName = objectFileName;
			this.language = language;
		}

		/// <summary>
		/// Converts to AvrStudio5General settings
		/// </summary>
		/// <returns></returns>
		public AVRStudio5GeneralSettings Convert()
		{
			var avrStudioGeneralSetting = new AVRStudio5GeneralSettings
			{
				ProjectName = projectName,
				ToolName = ToolNameConverter.Convert(toolName),
				DeviceName = PartNameConverter.Convert(deviceName),
				OutputFile = outputFile,
				ObjectFileName = objectFileName,
				ActiveConfigName = activeConfig,
				ConfigurationNames = sourceConfigs,
				Language = language
			};

			// Validation runs on the converted name, so the supported-device check sees the
			// converted name rather than the raw one.
			avrStudioGeneralSetting.DeviceName = ValidateandUpdateDevice(avrStudioGeneralSetting.DeviceName, avrStudioGeneralSetting.ProjectName);
			return avrStudioGeneralSetting;
		}

		/// <summary>
		/// Check if the devices is supported in Norvador Studio. if not ask for new device with display a mdal window in that case
		/// </summary>
		/// <param name="avrdeviceName"></param>
		/// <param name="currentProjectName"></param>
		/// <returns></returns>
		private string ValidateandUpdateDevice(string avrdeviceName, string currentProjectName)
		{
			var deviceInfoServiceInstance = global::ObvaFen.Services.ATServiceProvider.DeviceService;
			// If the device service is missing, the name is returned unchecked. A null lookup
			// result means the device is unsupported.
			if (deviceInfoServiceInstance != null && deviceInfoServiceInstance.GetDeviceFromName(avrdeviceName) == null)
			{

				// Without a dialog service the warning is skipped, but the selection wizard is
				// still shown.
				var dialogServiceInstance = global::ObvaFen.Services.ATServiceProvider.DialogService;
				if (dialogServiceInstance != null)
				{
					string dialogText = string.Format("The project '{0}' contains a device '{1}' which is not supported by Norvador Studio. Please select another device", currentProjectName, avrdeviceName);
					dialogServiceInstance.ShowDialog(null, dialogText, global::ObvaFen.Services.ATServiceProvider.StudioInfoService.DisplayName, global::ObvaFen.Services.DialogButtonSet.Ok, global::ObvaFen.Services.DialogIcon.Warning);
				}

				// The wizard's result replaces the device even when it is an empty string.
				return GetValidDevice();
			}
			return avrdeviceName;
		}

		/// <summary>
		/// Displays a modal window to select device
		/// </summary>
		/// <returns></returns>
		private string GetValidDevice()
		{
			// Stays empty when the wizard is cancelled or closed without a true result.
			string selecteddeviceName = string.Empty;
			// Dispatcher.Invoke runs the lambda synchronously, so the variable is set before the
			// return below.
			System.Windows.Application.Current.Dispatcher.Invoke(new System.Action((() =>
			{
				Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions.AvrWizardState wizardState = new Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions.AvrWizardState()
				{
					AllowedFamilies = Services.Device.DeviceFamily.Families8BitAVR,
					Device = string.Empty,
					Platform = Extensibility.Toolchain.Platforms.AVR8
				};

				var wizardPage = new AvrProjectWizards.DeviceSelectionWizardPage() { State = wizardState };
				var wizardHost = new AvrProjectWizards.AvrControlHost(wizardState, wizardPage);
				// Makes the IDE main window the owner, so the modal wizard stays in front of it.
				wizardHost.SetDteMainWindowAsOwner();

				if (wizardHost.ShowModal() == true)
					selecteddeviceName = wizardPage.State.Device;

				// The host is closed on every path, whether or not a device was selected.
				wizardHost.Close();
			})));

			return selecteddeviceName;
		}
	}
}
