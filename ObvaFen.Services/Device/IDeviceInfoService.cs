using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// Service type under which the device information service is registered.
    /// </summary>
    public interface SDeviceInfoService
    {
    }

    /// <summary>
    /// Answers device queries from the installed device descriptions.
    /// </summary>
    public interface IDeviceInfoService
    {
        IEnumerable<IDevice> GetDevices();
        IEnumerable<IDevice> GetDevices(DeviceSignatures signatures);
        IEnumerable<string> GetDevicesAsString();
        IDevice GetDeviceFromName(string name);
        IEnumerable<IDeviceSummary> GetDeviceSummaries();
        IDeviceSummary GetDeviceSummary(string deviceName);
        Platforms GetPlatform(string name);
    }

    /// <summary>
    /// Settings of the device service.
    /// </summary>
    public interface IDeviceServiceOptions
    {
    }
}
