/*
 * Maps a device architecture string to a Platforms value by case-insensitive substring tests.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    [ExcludeFromCodeCoverage]
    internal class DeviceUtil
    {
        internal static Platforms GetPlatformFromArch(string architecture)
        {
            if (null != architecture)
            {
                // Tests run in order and the first match wins, so a string containing "Cortex" or
                // "ARM" gives ARM even if it also names an AVR; null or no match gives NONE.
                if (architecture.IndexOf("Cortex", StringComparison.OrdinalIgnoreCase) >= 0
                    || architecture.IndexOf("ARM", StringComparison.OrdinalIgnoreCase) >= 0)
                    return Platforms.ARM;
                if (architecture.IndexOf("AVR32", StringComparison.OrdinalIgnoreCase) >= 0)
                    return Platforms.AVR32;
                if (architecture.IndexOf("AVR8", StringComparison.OrdinalIgnoreCase) >= 0)
                    return Platforms.AVR8;
            }
            return Platforms.NONE;
        }

    }
}
