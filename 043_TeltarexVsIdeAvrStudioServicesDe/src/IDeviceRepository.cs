using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
//using ObvaFen.Services.Interfaces;
using System.Collections.Generic;
using System.Linq;
//using Teltarex.Data.PartDescriptionFiles.Device;
namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// <see cref="IDeviceRepository"/> class holds all the devices installed and information about these devices like
    /// Device summary, Device Names and Device xml path.
    /// </summary>
    /// <remarks>
    /// <br/><see cref="IDeviceRepository"/> stores the device <b>loaded</b> from the device.xml files parsed by device service.
    /// </remarks>
    public interface IDeviceRepository
    {
        /// <summary>
        /// Low level devices are the fully parsed descriptions, stored by device name for later
        /// lookup.
        /// </summary>
        void AddLowLevelDevice(IDevice device);
        IDevice GetLowLevelDevice(string deviceName);
        IEnumerable<IDevice> GetLowLevelDevices();
        bool IsLowLevelDeviceExists(string deviceName);

        /// <summary>
        /// High level entries come from the pack listing and supply summaries, names and xml paths
        /// without parsing each description.
        /// </summary>
        void AddHighLevelDeviceInfo(PackDeviceInfo highLevelDevice);

        IEnumerable<IDeviceSummary> GetDeviceSummary();
        IDeviceSummary GetDeviceSummary(string deviceName);
        IEnumerable<string> GetDeviceNames();
        /// <summary>
        /// Gives the description file path, so a low level device can be created lazily by name
        /// when first requested.
        /// </summary>
        string GetDeviceXmlPath(string deviceName);
        IDictionary<string, Platforms> GetDeviceCoreAggregators();
    }
}
