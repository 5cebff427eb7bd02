/*
 * Declares two contracts for device access. The first drives loading in stages: a start and a wait
 * call fetch the high-level details, separate calls load the low-level details, and a last call
 * loads one device by name and family. The second reads the loaded devices, names and summaries,
 * either all at once or by name.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    public interface IDeviceLoadStrategyManager
    {
        void StartGetHighLevelDeviceDetails();
        void WaitForGettingHighLevelDeviceDetails();
        bool AreHighLevelDeviceDetailsLoaded();
        void LoadLowLevelDeviceDetails();
        bool AreLowLevelDeviceDetailsLoaded();
        void LoadLowLevelDevice(string deviceName, string deviceFamily);
    }
    public interface IDeviceLoader
    {
        IEnumerable<IDevice> GetDevices();
        IEnumerable<string> GetDeviceNames();
        IDevice GetDevice(string name);
        IEnumerable<IDeviceSummary> GetDeviceSummary();
        IDeviceSummary GetDeviceSummary(string name);
        IDictionary<string, Platforms> GetDeviceFamilyCoreMapper();
    }
}
