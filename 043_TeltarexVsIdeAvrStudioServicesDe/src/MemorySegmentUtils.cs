using System.Diagnostics.CodeAnalysis;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Provides utility methods to deal with memory segments.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class MemorySegmentUtils
    {
        /// <summary>
        /// Converts the supplied memory type to a valid memory type defined by
        /// studio.For example for memory type in supplied device xml "PROG" and "FLASH"
        /// are valid memory types supplied by device xml file but for studio it's
        /// considered as "flash". Hence in such cases this method returns the string
        /// "flash". Similarly for memory type "SRAM","SRAMX","RAM","DATA" this method
        /// returns the string "ram" which is the valid name that studio understands.
        /// </summary>
        /// <param name="memoryType">Memory type read from the device xml</param>
        /// <returns>Converted memory type</returns>
        public static string GetValidMemorySegmentType(string memoryType)
        {
            // Matching ignores case, so "Flash" and "FLASH" both give "flash". A null memoryType
            // throws. Any unlisted name, such as "fuses", gives "unknown" rather than failing.
            switch (memoryType.ToLower())
            {
                // The names on the left map onto the lowercase names the rest of the IDE uses.
                case "prog":
                case "flash":
                    return "flash";

                case "sram":
                case "sramx":
                case "ram":
                case "data":
                    return "ram";

                case "eeprom":
                    return "eeprom";

                case "signatures":
                    return "signatures";

                case "user_signatures":
                    return "user_signatures";

                case "user_page":
                    return "user_page";

                case "io":
                    return "io";

                case "regs":
                    return "regs";

                default:
                    return "unknown";
            }
        }
    }
}
