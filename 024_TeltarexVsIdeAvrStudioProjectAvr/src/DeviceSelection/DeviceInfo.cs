/*
 * Turns a device summary into plain string properties, with each null text replaced by an empty
 * string. It also attaches the compatible debuggers and the device books, both looked up by the
 * device name. The constructor sets Name before it builds DebuggerInfo and calls GetDeviceBooks,
 * because both of those read it.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection
{
    public class DeviceInfo
    {
        public DeviceInfo() { }

        public DeviceInfo(IDeviceSummary device)
        {
            Name = device.Name ?? string.Empty;
            // The memory, EEPROM and speed entries are read through their Value; a null Value
            // becomes an empty string.
            ProgramMemory = device.ProgMemory.Value ?? string.Empty;
            DataMemory = device.DataMemory.Value ?? string.Empty;
            Eeprom = device.Eeprom.Value ?? string.Empty;
            Speed = device.Speed.Value ?? string.Empty;
            Vcc = device.Vcc ?? string.Empty;
            Family = device.Family ?? string.Empty;
            DebuggerInfo = new DebuggerInfo(Name);
            DeviceBooks = GetDeviceBooks();
        }

        public string Name { get; set; }

        public string ProgramMemory { get; set; }

        public string DataMemory { get; set; }

        public string Eeprom { get; set; }

        public string Speed { get; set; }

        public string Vcc { get; set; }

        public string Family { get; set; }

        public DebuggerInfo DebuggerInfo { get; set; }

        public IEnumerable<IDeviceBook> DeviceBooks { get; private set; }

        private IEnumerable<IDeviceBook> GetDeviceBooks()
        {
            var books = Enumerable.Empty<IDeviceBook>();
            // The summary is fetched again from the device service by Name rather than taken from
            // the constructor argument. When no summary is found, the result is an empty sequence,
            // not null.
            var deviceInfo = ATServiceProvider.DeviceService.GetDeviceSummary(Name);
            if (deviceInfo != null)
            {
                books = deviceInfo.DeviceBooks;
            }
            return books;
        }
    }
}
