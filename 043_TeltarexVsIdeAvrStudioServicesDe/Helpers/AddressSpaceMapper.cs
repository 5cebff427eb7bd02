/*
 * Both methods map a memory name, ignoring case, onto a name used by the device description. One
 * gives the address-space id and the other gives the segment type within that space. Null is read
 * as empty text and, like any unlisted name, yields "unknown".
 */
namespace Teltarex.AVRStudio.Internal.Device
{
    /// <summary>
    /// Maps the memory names the IDE uses onto the address-space ids and segment types of the
    /// device descriptions: "flash" lives in the "prog" space as segments of type "flash".
    /// </summary>
    public static class AddressSpaceMapper
    {
        public static string GetValidAddressSpaceType(string memoryType)
        {
            // Lowercasing makes "FLASH" and "Flash" match the same case; for example "SRAM" gives
            // "data".
            switch (memoryType == null ? string.Empty : memoryType.ToLower())
            {
                case "prog":
                case "flash":
                    return "prog";
                case "data":
                case "ram":
                case "sram":
                    return "data";
                case "eeprom":
                case "fuses":
                case "lockbits":
                case "signatures":
                case "user_signatures":
                case "prod_signatures":
                case "user_page":
                case "io":
                case "base":
                    // The listed spaces keep their own name, lowercased: "EEPROM" gives "eeprom".
                    return memoryType.ToLower();
                default:
                    return "unknown";
            }
        }

        public static string GetValidMemorySegmentType(string memoryType)
        {
            // Unlike the address-space mapping, "base" is not listed here and so yields "unknown",
            // and "flash" or "prog" give "flash" rather than "prog".
            switch (memoryType == null ? string.Empty : memoryType.ToLower())
            {
                case "prog":
                case "flash":
                    return "flash";
                case "data":
                case "ram":
                case "sram":
                    return "ram";
                case "eeprom":
                case "fuses":
                case "lockbits":
                case "signatures":
                case "user_signatures":
                case "prod_signatures":
                case "user_page":
                case "io":
                    return memoryType.ToLower();
                default:
                    return "unknown";
            }
        }
    }
}
