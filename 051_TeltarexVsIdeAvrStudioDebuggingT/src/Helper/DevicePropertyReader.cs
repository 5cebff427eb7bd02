using System;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper
{
    /// <summary>
    /// Reads the trace support and the RAM of the device named by the given source (the startup project's device).
    /// </summary>
    public class DevicePropertyReader : IDevicePropertyReader
    {
        private readonly Func<string> _deviceName;

        public DevicePropertyReader(Func<string> deviceName)
        {
            _deviceName = deviceName;
        }

        private IDevice Device
        {
            get
            {
                var deviceService = ATServiceProvider.DeviceService;
                var name = _deviceName();
                return deviceService == null || string.IsNullOrEmpty(name) ? null : deviceService.GetDeviceFromName(name);
            }
        }

        private IMemorySegment Ram
        {
            get
            {
                var device = Device;
                return device == null ? null : device.AddressSpaces.SelectMany(a => a.MemorySegments).FirstOrDefault(s => s.Type == "ram");
            }
        }

        /// <summary>
        /// A device with an MTB module traces into a RAM buffer through it.
        /// </summary>
        public bool IsMtbSupported()
        {
            var device = Device;
            return device != null && device.Peripherals.Any(p => p.Name == "MTB");
        }

        /// <summary>
        /// The 32-bit devices without MTB keep a software trace buffer.
        /// </summary>
        public bool IsNanoTraceSupported()
        {
            var device = Device;
            return device != null && !IsMtbSupported()
                && (device.Architecture.StartsWith("AVR32", StringComparison.OrdinalIgnoreCase) || device.Architecture.StartsWith("CORTEX", StringComparison.OrdinalIgnoreCase));
        }

        public ulong GetRAMStartAddress()
        {
            var ram = Ram;
            return ram == null ? 0 : ram.Start;
        }

        public ulong GetRAMSize()
        {
            var ram = Ram;
            return ram == null ? 0 : ram.Size;
        }
    }
}
