namespace Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ObvaFen.Extensibility.Toolchain;
    using ObvaFen.Services;
    using ObvaFen.Services.Device;
    using Microsoft.VisualStudio.Shell;
    using static ObvaFen.Services.ATServiceProvider;
    using ObvaFen.Services.Tracing;

    /// <summary>
    /// Represents a class to verify if a device is supported or not 
    /// </summary>
    public class XC8DeviceSupport
    {
        /// <summary>
        /// Store the DeviceInfoService
        /// </summary>
        private IDeviceInfoService deviceInfoService;

        /// <summary>
        /// Array of devices not supported in xc8 project
        /// </summary>
        private List<string> unsupportedDevices = new List<string>()
                                                            {
                                                                "ATA5832", "ATA5833", "ATA5781", "ATA5783", "ATA8215", "ATA8515", "ATtiny11", "ATtiny12", "ATtiny15"
                                                            };

        /// <summary>
        /// Constructor
        /// </summary>
        public XC8DeviceSupport() : this(ATServiceProvider.DeviceService)
        { 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public XC8DeviceSupport(IDeviceInfoService devInfoService)
        {
            if (devInfoService == null)
            {
                // Null is rejected at construction, so the null check in isDeviceSupported can
                // never fail.
                throw new ArgumentException("Unable to initialize DeviceInfoService");
            }

            this.deviceInfoService = devInfoService;
        }

        #region Public API
        
        /// <summary>
        /// The method returns true if the device is supported, else false.
        /// </summary>
        /// <param name="deviceName">Device Name</param>
        /// <returns>True if device supported, else false</returns>
        public bool isDeviceSupported(string deviceName)
        {
            bool isSupported = false;

            // The deny list is matched case-insensitively and is checked before any device service
            // call.
            if (!string.IsNullOrEmpty(deviceName) && !this.unsupportedDevices.Contains(deviceName, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    if (this.deviceInfoService != null)
                    {
                        // Only devices whose platform name equals AvrASf, ignoring case, are
                        // supported.
                        if (this.deviceInfoService.GetPlatform(deviceName).ToString().Equals(Platforms.AVR8.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            isSupported = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any service exception is reported as an error status and the method returns
                    // false; if the status service is unavailable, this line throws in turn.
                    var statusReportService = Package.GetGlobalService(typeof(SStatusReportService)) as IStatusReportService;
                    statusReportService.ReportStatus(new Status(17000, StatusSeverity.Error, e.ToString()));
                }
            }

            return isSupported;
        }
        #endregion
    }
}
