using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{

    /// <summary>
    /// Provides method to get installed Devices and read device information from device xml.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class DeviceFactoryEx : IDeviceFactory
    {
        /// <returns>
        /// Returns the installed devices. If the pack service or its device manager
        /// is null then returns an empty list.
        /// </returns>
        public IEnumerable<PackDeviceInfo> GetInstalledDevices()
        {
            // Pack Service should never be null
            return ATServiceProvider.PackService == null || ATServiceProvider.PackService.DeviceManager == null ?
                Enumerable.Empty<PackDeviceInfo>() : ATServiceProvider.PackService.DeviceManager.Devices;
        }

        /// <summary>
        /// Reads information about the supplied device from the device xml file.
        /// </summary>
        /// <param name="deviceInfo">Device information</param>
        /// <param name="deviceXmlPath">Path of the device xml file from which device information is read</param>
        /// <returns>
        /// The device read from the device xml file.
        /// </returns>
        public IDevice CreateLowLevelDevice(SubDeviceInfo deviceInfo, string deviceXmlPath)
        {
            // Parsing errors from the device xml pass straight to the caller.
            return DeviceFactory.ParseDeviceFromFile(deviceInfo, deviceXmlPath);
        }
    }
}
