using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using XC8ToolchainOptions.C.ToolchainOptionsUtility;

namespace XC8ToolchainOptions.C
{
    /// <summary>
    /// This class is used to provide XC8 specific device support information.
    /// This includes details like include file name/path, device specific toolchain libary
    /// and friendly device name
    /// </summary>
    public class XC8LanguageDeviceSupportInformation : IDeviceSupportInformation
    {
        ToolchainPackage _package;
        public XC8LanguageDeviceSupportInformation()
        { }

        /// <summary>
        /// A package is needed for IsSupported to ever return true; the parameterless and path-only
        /// constructors leave it null.
        /// </summary>
        public XC8LanguageDeviceSupportInformation(ToolchainPackage _package)
        {
            this._package = _package;
        }

        public XC8LanguageDeviceSupportInformation(string compilerBasePath)
        {
            this.compilerBasePath = compilerBasePath;
        }

        /// <summary>
        /// This method returns include file to be included in compile command
        /// </summary>
        /// <param name="deviceName">Device name as string</param>
        /// <returns>IEnumerable of string to represent various incude file name</returns>
        public IEnumerable<string> GetIncludeFileNames(string deviceName)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// This method returns supported toolchain libraries for a given device.
        /// </summary>
        /// <param name="deviceName">Device name as string</param>
        /// <returns>IEnumerable of string to represent libraries which are device specific</returns>
        public IEnumerable<string> GetSupportedToolchainLibraries(string deviceName)
        {
            // The same single library is returned for every device; deviceName is not used.
            return supportedLibraries;
        }

        /// <summary>
        /// Get friendly device name for a device.
        /// </summary>
        /// <param name="name">Device name as string</param>
        /// <returns>Friendly device name as string</returns>
        public string GetToolchainFriendlyDeviceName(string name)
        {
            //XC8 doesn't have any dependency on avrdevice for platform/device specific information
            return name;
        }

        /// <summary>
        /// This method is used to check if the toolchain supports the current device
        /// </summary>
        /// <param name="deviceName">Device name as string</param>
        /// <returns>true if device is supported by the toolchain</returns>
        public bool IsSupported(string deviceName)
        {
            bool isSupported = false;
            IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
            // A null device service or a non-AVR8 platform gives false before the package or the
            // device table is checked.
            if (deviceInfoService != null && deviceInfoService.GetPlatform(deviceName) == Platforms.AVR8)
            {
                // A missing package or base path means the toolchain is not installed, so support
                // is reported false without asking the XC8 device table.
                if (_package != null && !string.IsNullOrEmpty(_package.BasePath))
                {
                    isSupported = new global::Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport.XC8DeviceSupport().isDeviceSupported(deviceName);
                }
            }
            return isSupported;
        }

        #region private
        private static readonly string[] supportedLibraries = { "libm" };
        private string compilerBasePath = string.Empty;
        #endregion
    }
}
