/*
 * Collects string constants for finding and checking the GCC toolchains and make. They cover the
 * install sub-folder and registry locations, and the executable names of the 8-bit and 32-bit
 * compilers, archivers and assembler. They also hold the version probe argument and the markers to
 * look for, the user-facing error, tooltip and inherit texts, and the keys for stored path
 * settings. Being const, every value is compiled into each place that uses it.
 */
using System;
using System.ComponentModel.Composition;
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;

using System.IO;
using Microsoft.Win32;
using ObvaFen.Extensibility.Tuples;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{ 
    public static class AvrGccToolChainOptionsConstants
    {
        /// <summary>
        /// Relative folder of the toolchain binaries, written with a backslash as a Windows path
        /// fragment.
        /// </summary>
        public const string AvrStudioToolchainPath = @"AVR ToolChain\bin";
        public const string ToolChainRegistryKey = @"SOFTWARE\Teltarex\AVR Toolchain";
        /// <summary>
        /// Built from three constant pieces that are joined at compile time into one registry
        /// sub-key path.
        /// </summary>
        public const string AvrStudioBetaToolChainRegKey = @"Software\Teltarex\AvrStudio\5.0\" + @"DialogPage\" + @"Teltarex.VsIde.AvrStudio.Project.Gcc.GccToolChainOptionsPage";
        /// <summary>
        /// Registry value name for the install location.
        /// </summary>
        public const string RegEntryInstallDir = "InstallLocation";
        /// <summary>
        /// Executable file names, split into 8-bit (avr-) and 32-bit (avr32-) tools for C, C++,
        /// archiving and assembling.
        /// </summary>
        public const string EightBitGccToolChainForC = @"avr-gcc.exe";
        public const string EightBitArichiverToolForCandCpp = @"avr-ar.exe";
        public const string ThirtyTwoBitGccToolChainForC = @"avr32-gcc.exe";
        public const string ThirtyTwoBitArichiverToolCandCpp = @"avr32-ar.exe";
        public const string ThirtyTwoBitGccAssemblerCandCpp = @"avr32-as.exe";
        public const string EightBitGccToolChainForCpp = @"avr-g++.exe";
        public const string ThirtyTwoBitGccToolChainForCpp = @"avr32-g++.exe";
        public const string MakeUtilityName = @"make.exe";
        public const string MakeUiName = @"make";
        /// <summary>
        /// Text to look for in compiler output when the tool is run with VersionInfoArgs; gcc -v
        /// prints a line that starts with "gcc version".
        /// </summary>
        public const string GccToolChainversion = @"gcc version";
        public const string VersionInfoArgs = @"-v";
        /// <summary>
        /// Marker matching the version banner GNU make prints.
        /// </summary>
        public const string MakeUtilityVersion = "GNU Make";
        /// <summary>
        /// Each error text tells the user that, when the tool is not found, the environment path is
        /// used to find it instead.
        /// </summary>
        public const string EightBitVersionError = @"Failed to find the GCC 8-bit toolchain. Environment path settings would be used to locate the toolchain.";
        public const string ThritytwoBitVersionError = @"Failed to find the GCC 32-bit toolchain. Environment path settings would be used to locate the toolchain.";
        public const string MakeUtilityVersionError = @"Failed to find the MakeUtility. Environment path settings would be used to locate the toolchain.";
        public const string ToolTipTextToolChain = "Search and set the path of AVR toolchain if available at any default installed locations.";
        public const string ToolTipTextMakeUtility = "Search and set the path of Make Utility if available at any default installed locations.";
        public const string WinAvrName = "WinAVR";
        /// <summary>
        /// Shown where a project setting falls back to the global 8-bit or 32-bit path settings.
        /// </summary>
        public const string EightBitInheritMessage = "Inherit from Global Toolchain Path Settings (Tools -> Options -> AVR Toolchain -> GCC 8-bit)";
        public const string ThirtyTwoBitInheritMessage = "Inherit from Global Toolchain Path Settings (Tools -> Options -> AVR Toolchain -> GCC 32-bit)";
        /// <summary>
        /// Keys under which the 8-bit and 32-bit toolchain path settings are stored.
        /// </summary>
        public const string EightBitToolchainPathKey = "ToolChain8BitSettingsPath";
        public const string ThirtyTwoBitToolchainPathKey = "ToolChain32BitSettingsPath";
    }
}
