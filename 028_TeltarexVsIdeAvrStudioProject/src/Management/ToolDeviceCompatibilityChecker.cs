/*
 * Decides whether a debug tool can be used with a device given by name. A pair passes when the
 * tool info service lists the device for the tool type and the tool is either a simulator or one
 * whose SDK reports that single device. Otherwise the target manager's HideUnsupportedCombos
 * option settles the result.
 */
using System.Windows;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class ToolDeviceCompatibilityChecker
    {
        readonly IToolInfoService toolInfoService;
        readonly IDeviceInfoService deviceService;
        private readonly string deviceName;

        public ToolDeviceCompatibilityChecker(IToolInfoService toolInfoService, IDeviceInfoService deviceService, string deviceName)
        {
            this.toolInfoService = toolInfoService;
            this.deviceService = deviceService;
            this.deviceName = deviceName;
        }

        /// <summary>
        /// Uses the device name given at construction.
        /// </summary>
        public bool IsToolCompatible(IKnownTool tool)
        {
            return AreCompatible(tool, this.deviceName);
        }

        public bool AreCompatible(IKnownTool tool, string deviceName)
        {
            // An unknown name throws rather than returning false.
            var iDevice = this.deviceService.GetDeviceFromName(deviceName);
            if (iDevice == null)
            {
                throw new System.InvalidOperationException("Unknown device name: " + deviceName);
            }

            string actualDeviceName = iDevice.Name;


            // A tool the service accepts but that is neither a simulator nor a matching
            // single-device tool falls through to the options check below.
            if (toolInfoService.IsDeviceCompatibleWithTool(tool.ToolInfo.Type, actualDeviceName))
            {
                if (tool.IsSimulator())
                {
                    return true;
                }

                string singleModeDeviceName;
                // The single-device name is compared with the name passed in, not the resolved
                // device name, ignoring case.
                if (tool.ToolSdk.IsEdbgOrPKoB() && tool.ToolSdk.GetSingleDevice(out singleModeDeviceName) && singleModeDeviceName.ToLower() == deviceName.ToLower())
                {
                    return true;
                }
            }

            // When HideUnsupportedCombos is not set, an incompatible pair shows a warning and still
            // returns true.
            if (!TargetService.GetTargetManagerOptions().HideUnsupportedCombos)
            {
                MessageBox.Show("The selected device is not supported by the current tool. Please select a different tool or device.", "Firmware Suite", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }

            return false;
        }
    }
}
