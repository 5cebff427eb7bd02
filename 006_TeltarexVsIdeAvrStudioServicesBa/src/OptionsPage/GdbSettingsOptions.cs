/*
 * Options page that lets each of the ARM, AVR8 and AVR32 architectures use its own gdb, shown in a
 * property grid through the Category, DisplayName and Description attributes. GetGdbPath packs the
 * three path and flag pairs into a dictionary keyed by architecture name, so callers can look them
 * up by string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService.OptionsPage
{
    /// <summary>
    /// Options on "Tools/Options" under "Debugger/GDB Settings": a custom gdb per architecture.
    /// </summary>
    [Guid("5B0F7E7C-3F0B-4F55-9D43-2E8C4C1B6A11")]
    public class GdbSettingsOptions : DialogPage
    {
        /// <summary>
        /// Both ARM settings are listed under the "GDB Settings" category, as are the other
        /// architectures' pairs.
        /// </summary>
        [Category("GDB Settings"), DisplayName("ARM gdb path"), Description("Path of a custom gdb for ARM devices.")]
        public string ArmGdbPath { get; set; }

        [Category("GDB Settings"), DisplayName("Use custom ARM gdb")]
        public bool ArmUseCustomGdb { get; set; }

        [Category("GDB Settings"), DisplayName("AVR8 gdb path"), Description("Path of a custom gdb for 8-bit AVR devices.")]
        public string Avr8GdbPath { get; set; }

        [Category("GDB Settings"), DisplayName("Use custom AVR8 gdb")]
        public bool Avr8UseCustomGdb { get; set; }

        [Category("GDB Settings"), DisplayName("AVR32 gdb path"), Description("Path of a custom gdb for 32-bit AVR devices.")]
        public string Avr32GdbPath { get; set; }

        [Category("GDB Settings"), DisplayName("Use custom AVR32 gdb")]
        public bool Avr32UseCustomGdb { get; set; }

        /// <summary>
        /// Per architecture: the gdb path and whether it overrides the toolchain's gdb.
        /// </summary>
        public Dictionary<string, Tuple<string, string, string, string>> GetGdbPath()
        {
            // A new dictionary is built on each call from the current property values, keyed
            // exactly "ARM", "AVR8" and "AVR32".
            return new Dictionary<string, Tuple<string, string, string, string>>
            {
                { "ARM", Entry(ArmGdbPath, ArmUseCustomGdb) },
                { "AVR8", Entry(Avr8GdbPath, Avr8UseCustomGdb) },
                { "AVR32", Entry(Avr32GdbPath, Avr32UseCustomGdb) }
            };
        }

        private static Tuple<string, string, string, string> Entry(string path, bool custom)
        {
            // Item1 is the path, empty when unset, Item2 is the flag as bool.ToString gives it
            // ("True" or "False"), and Item3 and Item4 are always empty. For example, a null AVR8
            // path with the flag set gives ("", "True", "", "").
            return new Tuple<string, string, string, string>(path ?? string.Empty, custom.ToString(), string.Empty, string.Empty);
        }
    }
}
