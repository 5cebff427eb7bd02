/*
 * Parses a device description file with the V3 parser for one named device of a family, and
 * returns null when parsing yields no device, or a device lacking a name or architecture.
 */
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
//using Teltarex.Stk.DeviceDescription;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    class DeviceFactory
    {
		internal static Device ParseDeviceFromFile(SubDeviceInfo deviceInfo, string filepath)
        {
			Device device = Parsers.V3Parser.Parse(deviceInfo.DeviceName, deviceInfo.DeviceFamilyName, filepath);
			if(!IsValidDevice(device))
				return null;
            return device;
        }

		internal static bool IsValidDevice(Device device)
		{
			return device != null && device.Name != null && device.Architecture != null;
		}
    }
}
