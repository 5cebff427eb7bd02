//using Teltarex.Data.PartDescriptionFiles.Device;
//using Teltarex.Data.PartDescriptionFiles.Device.AVR8;
//using Teltarex.Data.PartDescriptionFiles.Device.AVR8RM;
//using Teltarex.Data.PartDescriptionFiles.Device.PIC;
//using Teltarex.Data.PartDescriptionFiles.Generation.AVR8RM;
using ObvaFen.Services.Device;
//using ObvaFen.Services.Interfaces;
using ObvaFen.Services.Pack;
//using ObvaFen.Toolchain.Interfaces;
//using ObvaFen.Extensibility.Attributes;
using ObvaFen.Extensibility.Toolchain;
using System.Collections.Generic;
//using Teltarex.Utilities.RegisterIo;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Produces device objects from installed packs; one factory serves both the pack listing and
    /// the per-device load.
    /// </summary>
    public interface IDeviceFactory
    { 
        IEnumerable<PackDeviceInfo> GetInstalledDevices();
        /// <summary>
        /// Builds one low level device from a single pack entry and the path of the device
        /// description file it is parsed from.
        /// </summary>
        IDevice CreateLowLevelDevice(SubDeviceInfo deviceInfo, string deviceXmlPath);
    }
}
