/*
 * Fixed unsigned command identifiers for the debugging extension's commands, shared so handlers
 * and command tables can match on one value.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
    static class PkgCmdIDList
    {
        public const uint cmdidDebugCommand = 0x100;
        /// <summary>
        /// The four memory type combo IDs run from 0x101 to 0x104, and each GetList ID below is the
        /// same value plus 0x10, so combo 1 (0x101) pairs with 0x111.
        /// </summary>
        public const uint cmdidMemeoryTypeCombo1 = 0x101;
        public const uint cmdidMemeoryTypeCombo2 = 0x102;
        public const uint cmdidMemeoryTypeCombo3 = 0x103;
        public const uint cmdidMemeoryTypeCombo4 = 0x104;
        public const uint cmdidMemeoryTypeComboGetList1 = 0x111;
        public const uint cmdidMemeoryTypeComboGetList2 = 0x112;
        public const uint cmdidMemeoryTypeComboGetList3 = 0x113;
        public const uint cmdidMemeoryTypeComboGetList4 = 0x114;
        public const uint cmdidDebugReset = 0x123;
        public const uint cmdidDebugDevice = 0x124;
        public const uint cmdidDebugTool = 0x125;
        public const uint cmdidToolHelp = 0x127;
        public const uint cmdidCheckUpgrade = 0x128;
        public const uint cmdidDebugDisableDW = 0x129;
        public const uint cmdidDebugGoandBreak = 0x130;
        public const uint cmdidWriteFlash = 0x131;
        public const uint cmdidWriteEeprom = 0x132;
        public const uint cmdidProgramProject = 0x133;
        public const uint cmdidCommandPrompt = 0x134;
        public const uint cmdidTeltarexGallery = 0x135;
        public const uint cmdidReportaBug = 0x136;
        public const uint cmdidDebugExecuteStimuliFile = 0x137;
        /// <summary>
        /// Declared out of numeric order, 0x139 here before 0x138, so check uniqueness by value.
        /// </summary>
        public const uint cmdidDebugSetStimuliFile = 0x139;
        public const uint cmdidTeltarexSpaces = 0x138;
        public const uint cmdidDebugAttach = 0x13A;
        public const uint cmdidProgrammingCenter = 0x13B;
        public const uint cmdidDeviceHelp = 0x300;
        /// <summary>
        /// This is the inclusive end of sixteen device help IDs, 0x300 through 0x30F.
        /// </summary>
        public const uint cmdidDeviceHelpEnd = (cmdidDeviceHelp + 15);
    };
}
