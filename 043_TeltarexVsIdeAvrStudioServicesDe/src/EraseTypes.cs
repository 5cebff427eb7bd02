//using Teltarex.Data.PartDescriptionFiles.Device.AVR8;
//using Teltarex.Data.PartDescriptionFiles.Device.AVR8RM;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Each member carries a StringValue attribute with a display label. The numbers are not
    /// contiguous: they jump from 10 to 30 and from 34 to 50, so code must not treat the values as
    /// a dense range.
    /// </summary>
    public enum EraseTypes
    {
        /// <summary>
        /// A negative sentinel that lies below every real erase kind.
        /// </summary>
        [StringValue("Invalid")]
        INVALID = -1,
        [StringValue("Erase Chip")]
        CHIPERASE = 0,
        [StringValue("Erase Flash")]
        FLASH = 1,
        [StringValue("Erase Application")]
        XMEGA_APPLICATION = 2,
        [StringValue("Erase Boot")]
        XMEGA_BOOT_SECTION = 3,
        [StringValue("Erase EEPROM")]
        XMEGA_EEPROM = 4,
        [StringValue("Erase Application page")]
        XMEGA_APPLICATION_PAGE = 5,
        [StringValue("Erase EEPROM Page")]
        XMEGA_EEPROM_PAGE = 6,
        [StringValue("Erase Boot Page")]
        XMEGA_BOOT_PAGE = 7,
        /// <summary>
        /// This label is the same as the one on ARM_USERSIGNATURE, so the label alone cannot tell
        /// the two members apart.
        /// </summary>
        [StringValue("Erase UserSignature")]
        XMEGA_USER_SIGNATURE = 8,
        [StringValue("Erase UserPage")]
        UC3_USERPAGE = 9,
        [StringValue("Erase UserSignature")]
        ARM_USERSIGNATURE = 10,
        /// <summary>
        /// The group from 30 to 34 is separate from the other members: the labels on 30 to 32 mark
        /// each chip erase as CE0, CE1 or CE2, and 33 and 34 set DAL 0 or DAL 1.
        /// </summary>
        [StringValue("ChipErase Nonsecure (CE0)")]
        L11CHIPERASE0 = 30,
        [StringValue("ChipErase Secure (CE1)")]
        L11CHIPERASE1 = 31,
        [StringValue("ChipErase All (CE2)")]
        L11CHIPERASE2 = 32,
        [StringValue("Set DAL 0")]
        L11SDAL0 = 33,
        [StringValue("Set DAL 1")]
        L11SDAL1 = 34,
        [StringValue("Erase SPI Flash")]
        SPIFLASH = 50,
    }
}
