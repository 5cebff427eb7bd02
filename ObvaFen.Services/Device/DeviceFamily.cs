/*
 * Keeps three fixed lists of family names, for 8-bit AVR, 32-bit AVR and 32-bit ARM, and answers
 * which list a family belongs to. The properties hand out those lists, and AllFamilies joins them
 * in that order. Every test is an exact, case-sensitive match of the whole name, so a family that
 * appears in no list is neither 8-bit nor 32-bit. GetDeviceFamily gets the family of a device name
 * from the summary held by the device service.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services.Device.Families;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// The device families by core, and which core a family has.
    /// </summary>
    public static class DeviceFamily
    {
        public static IEnumerable<string> Families8BitAVR
        {
            get { return FamilyNames.Avr8; }
        }

        public static IEnumerable<string> Families32BitAVR
        {
            get { return FamilyNames.Avr32; }
        }

        public static IEnumerable<string> Families32BitARM
        {
            get { return FamilyNames.Arm; }
        }

        public static IEnumerable<string> AllFamilies
        {
            get { return FamilyNames.Avr8.Concat(FamilyNames.Avr32).Concat(FamilyNames.Arm); }
        }

        /// <summary>
        /// The match is on whole names with case: "ATmega" is true, "atmega" and "ATmega328" are
        /// false, and null is false.
        /// </summary>
        public static bool Is8BitAVRDeviceFamily(string family)
        {
            return FamilyNames.Avr8.Contains(family);
        }

        public static bool Is32BitAVRDeviceFamily(string family)
        {
            return FamilyNames.Avr32.Contains(family);
        }

        public static bool Is32BitARMDeviceFamily(string family)
        {
            return FamilyNames.Arm.Contains(family);
        }

        /// <summary>
        /// True for a name in either 32-bit list: "UC3A" and "SAMD" are true, and "ATmega" is
        /// false.
        /// </summary>
        public static bool Is32BitDeviceFamily(string family)
        {
            return Is32BitAVRDeviceFamily(family) || Is32BitARMDeviceFamily(family);
        }

        /// <summary>
        /// The family of a device by its name, as the device service knows it; null when unknown.
        /// </summary>
        public static string GetDeviceFamily(string deviceName)
        {
            // Gives null when no device service is registered or when it has no summary for the
            // name.
            IDeviceSummary summary = ATServiceProvider.DeviceService == null ? null : ATServiceProvider.DeviceService.GetDeviceSummary(deviceName);
            return summary == null ? null : summary.Family;
        }

    }
}

namespace ObvaFen.Services.Device.Families
{
    internal static class FamilyNames
    {
        /// <summary>
        /// Entries are compared whole and never as prefixes, which is why "SAM4" and "SAM4L" each
        /// need their own entry.
        /// </summary>
        internal static readonly string[] Avr8 = { "ATtiny", "ATmega", "AT90", "XMEGA A", "XMEGA B", "XMEGA C", "XMEGA D", "XMEGA E", "tinyAVR", "megaAVR", "AVR DA", "AVR DB", "AVR DD", "AVR EA" };
        internal static readonly string[] Avr32 = { "UC3A", "UC3B", "UC3C", "UC3D", "UC3L" };
        internal static readonly string[] Arm = { "SAM3", "SAM4", "SAM4L", "SAMB", "SAMC", "SAMD", "SAMDA", "SAME", "SAMG", "SAMHA", "SAML", "SAMR", "SAMS", "SAMV" };
    }
}
