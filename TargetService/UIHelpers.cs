// Helpers of the debug settings page: the JTAG daisy chain and the reset rules of Cortex-M targets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.UI.Helpers
{
    /// <summary>
    /// Converts a JTAG daisy chain between three forms and measures it around one selected device.
    /// The three forms are a list of devices with instruction register lengths, a
    /// "name:bits;name:bits" string, and the property dictionaries of detected devices. The chain's
    /// order is the list's order, and the selected device is given by its index in that list.
    /// ResetRuleImpl only fixes integer values for five reset rules.
    /// </summary>
    public enum ResetRuleImpl
    {
        Normal = 0,
        CoreOnly = 1,
        HwHalt = 2,
        VtorBreakpoint = 3,
        CheckBreakpoint = 4
    }

    public static class JtagDaisyChainHelper
    {
        /// <summary>
        /// One device in the chain and the length of its instruction register.
        /// </summary>
        public class JtagChainedDevice
        {
            public string Name { get; set; }
            public int InstructionBits { get; set; }

            public override string ToString()
            {
                // Gives e.g. "cpu (4 bits)"; a null Name prints as empty text.
                return Name + " (" + InstructionBits + " bits)";
            }
        }

        public class JtagChainProperties
        {
            public int devicesBefore;
            public int devicesAfter;
            public int instrBitsBefore;
            public int instrBitsAfter;
        }

        /// <summary>
        /// The devices before and after the selected one, and the sum of their instruction bits.
        /// </summary>
        public static JtagChainProperties GetChainedDevicesAsJtagChainProperties(int selectedIndex, IList<JtagChainedDevice> devices)
        {
            // With bits [4, 5, 8] and selectedIndex 1, the result is 1 device and 4 bits before,
            // and 1 device and 8 bits after. devicesAfter is held at 0 for an index at or past the
            // end; devicesBefore is the index as passed.
            return new JtagChainProperties
            {
                devicesBefore = selectedIndex,
                devicesAfter = Math.Max(0, devices.Count - selectedIndex - 1),
                instrBitsBefore = devices.Take(selectedIndex).Sum(d => d.InstructionBits),
                instrBitsAfter = devices.Skip(selectedIndex + 1).Sum(d => d.InstructionBits)
            };
        }

        /// <summary>
        /// name:bits pairs separated by ';'.
        /// </summary>
        public static string GetChainedDevicesAsString(IEnumerable<JtagChainedDevice> devices)
        {
            // Invariant culture keeps the digits independent of locale. The text parses back with
            // GetChainedDevicesFromString only while names contain neither ';' nor ':'.
            return string.Join(";", devices.Select(d => d.Name + ":" + d.InstructionBits.ToString(CultureInfo.InvariantCulture)));
        }

        public static ObservableCollection<JtagChainedDevice> GetChainedDevicesFromString(string text)
        {
            var devices = new ObservableCollection<JtagChainedDevice>();
            // Null text gives an empty collection, and empty items are dropped, so "a:4;;b:5;"
            // yields two devices.
            foreach (string item in (text ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split(':');
                int bits;
                // An item without ':', or with bits that do not parse as an integer, gets 0 bits
                // (e.g. "cpu" or "cpu:x"); text after a second ':' is ignored.
                devices.Add(new JtagChainedDevice { Name = parts[0], InstructionBits = parts.Length > 1 && int.TryParse(parts[1], out bits) ? bits : 0 });
            }
            return devices;
        }

        public static ObservableCollection<JtagChainedDevice> GetChainedDevicesFromDetectedDevicesPropertiesList(IEnumerable<Dictionary<string, object>> devices)
        {
            var chain = new ObservableCollection<JtagChainedDevice>();
            foreach (var properties in devices)
            {
                object name, bits;
                properties.TryGetValue("Name", out name);
                properties.TryGetValue("IrLength", out bits);
                // A missing "Name" key becomes an empty name through Convert.ToString, and a
                // missing "IrLength" becomes 0 bits; an IrLength that Convert.ToInt32 cannot
                // convert throws.
                chain.Add(new JtagChainedDevice { Name = Convert.ToString(name), InstructionBits = bits == null ? 0 : Convert.ToInt32(bits) });
            }
            return chain;
        }
    }
}
