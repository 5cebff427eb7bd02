namespace ObvaFen.Services.Device
{
    /// <summary>
    /// Memory type names as the programming pages use them.
    /// </summary>
    public static class MemoryTypes
    {
        public static string GetPresentationName(string memoryType)
        {
            switch (memoryType == null ? null : memoryType.ToLower())
            {
                case "prog":
                case "flash":
                    return "Flash";
                case "eeprom":
                    return "EEPROM";
                case "fuses":
                    return "Fuses";
                case "lockbits":
                    return "Lock bits";
                case "signatures":
                    return "Signature";
                case "user_signatures":
                    return "User signature";
                case "user_page":
                    return "User page";
                case "spiflash":
                    return "SPI flash";
                default:
                    return memoryType;
            }
        }

        /// <summary>
        /// True for memories outside the chip, such as a SPI flash beside it.
        /// </summary>
        public static bool IsMemoryExternal(string memoryType)
        {
            return memoryType != null && memoryType.ToLower() == "spiflash";
        }
    }
}
