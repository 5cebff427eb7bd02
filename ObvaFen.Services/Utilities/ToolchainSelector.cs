// Toolchain names: the name for a device and language, and the current name of an old one.
using System;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace ObvaFen.Utilities
{
    public static class ToolchainSelector
    {
        private const string AvrGcc8 = "com.Teltarex.AVRGCC8";
        private const string AvrGcc32 = "com.Teltarex.AVRGCC32";
        private const string ArmGcc = "com.Teltarex.ARMGCC";
        private const string AvrAssembler = "com.Teltarex.AVRAssembler";

        private static readonly string[] OldNames = { AvrGcc8, AvrGcc32, ArmGcc };

        /// <summary>
        /// An old toolchain name gets the language it compiles appended; any other name is
        /// current and returned as it is. Without a name the device chooses the toolchain.
        /// </summary>
        public static string GetToolchainNameByOldName(string oldName, string language, string deviceName)
        {
            if (string.IsNullOrEmpty(oldName))
            {
                return string.IsNullOrEmpty(deviceName) ? oldName : GetToolchain(deviceName, language);
            }

            string family = OldNames.FirstOrDefault(name => string.Equals(name, oldName, StringComparison.OrdinalIgnoreCase));
            return family == null ? oldName : family + "." + LanguageSuffix(language);
        }

        /// <summary>
        /// The GCC toolchain of the device's platform for the language; the assembler's for assembly.
        /// </summary>
        public static string GetToolchain(string deviceName, string language)
        {
            if (string.Equals(language, Language.ASSEMBLY.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return AvrAssembler;
            }
            Platforms platform = ATServiceProvider.DeviceService.GetPlatform(deviceName);
            string family = platform == Platforms.ARM ? ArmGcc : platform == Platforms.AVR32 ? AvrGcc32 : AvrGcc8;
            return family + "." + LanguageSuffix(language);
        }

        private static string LanguageSuffix(string language)
        {
            switch ((language ?? string.Empty).ToUpperInvariant())
            {
                case "CPP":
                case "C++":
                case "CXX":
                case "CPLUSPLUS":
                    return "CPP";
                default:
                    return "C";
            }
        }
    }
}
