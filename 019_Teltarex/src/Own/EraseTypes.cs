/*
 * Defines the erase modes as enum values whose StringValue attributes give their display text, and
 * EraseType pairs a mode with that text for a list. Several modes have two names with the same
 * number and the same text, so either name converts to the same int for the erase command and
 * yields the same description.
 */
using Teltarex.VsIde.AvrStudio.Services.DeviceService;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The erase modes the programming pages offer and the programming logic hands to the chip
    /// erase command. The ERASE_ names are the logic's names for the same modes.
    /// </summary>
    public enum EraseTypes
    {
        /// <summary>
        /// The only negative value, below every real mode.
        /// </summary>
        [StringValue("Not set")] NOT_SET = -1,
        [StringValue("Erase Chip")] EraseChip = 0,
        /// <summary>
        /// Has the same value, 0, as EraseChip. Enum.ToString on 0 may return either name, so
        /// compare values, not names.
        /// </summary>
        [StringValue("Erase Chip")] ERASE_CHIP = 0,
        [StringValue("Erase Flash")] ERASE_FLASH = 1,
        [StringValue("Erase Application section")] EraseApps = 2,
        [StringValue("Erase Application section")] ERASE_APP = 2,
        [StringValue("Erase Bootloader flash")] BootloaderFlash = 3,
        [StringValue("Erase EEPROM")] EraseEeprom = 4,
        [StringValue("Erase EEPROM")] ERASE_EEPROM = 4,
        [StringValue("Erase Application page")] EraseAppsPage = 5,
        [StringValue("Erase Application page")] ERASE_APP_PAGE = 5,
        /// <summary>
        /// The numbers skip 6 and 7 and later jump to 30 and 50, so the values cannot serve as a
        /// contiguous index.
        /// </summary>
        [StringValue("Erase User Signature")] ERASE_USERSIG = 8,
        [StringValue("Erase User Row")] ERASE_USERROW = 9,
        [StringValue("Erase Calibration bits")] EraseCalibrationBits = 10,
        [StringValue("Erase Chip without reset")] ERASE_CHIPWITHOUTRESET = 11,
        [StringValue("Erase Device")] EraseDevice = 12,
        [StringValue("Change User Row signatures")] ChangeUrowSignatures = 13,
        [StringValue("Unlock regions")] UnlockRegions = 30,
        [StringValue("Lock regions")] LockRegions = 31,
        [StringValue("Program key region")] ProgramKeyRegion = 32,
        [StringValue("Program secure area")] ProgramSecureArea = 33,
        [StringValue("Change DAL")] ChangeDal = 34,
        [StringValue("Erase SPI Flash")] EraseSerialFlash = 50,
        /// <summary>
        /// Has the same value, 50, as EraseSerialFlash.
        /// </summary>
        [StringValue("Erase SPI Flash")] ERASE_SPIFLASH = 50
    }

    /// <summary>
    /// An erase mode with the text the erase list shows.
    /// </summary>
    public class EraseType
    {
        /// <summary>
        /// Each pair of twin names carries identical text, so whichever name the lookup resolves
        /// for a value, the description comes out the same.
        /// </summary>
        public EraseType(EraseTypes value)
            : this(value, StringEnum.GetStringValue(value))
        {
        }

        public EraseType(EraseTypes value, string description)
        {
            Value = value;
            Description = description;
        }

        public EraseTypes Value { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// A list control with no template shows this text.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
