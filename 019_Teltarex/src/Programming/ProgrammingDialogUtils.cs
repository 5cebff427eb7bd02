/*
 * Formats memory sizes for display and pulls flash sizes from a device description: XMEGA flash as
 * application plus boot section text, and the SPI flash size from a peripheral parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObvaFen.Services.Device;

namespace Teltarex.Programming
{
    /// <summary>
    /// Helpers for showing memory sizes in the programming dialog.
    /// </summary>
    public static class ProgrammingDialogUtils
    {
        public static string GetMemorySizeInBytesOrKiloBytes(ulong memorySize)
        {
            if (memorySize < 1024)
            {
                return memorySize.ToString(CultureInfo.InvariantCulture) + Resources.Bytes;
            }

            // Integer division truncates: 1023 shows in bytes, while 1536 and 2047 both show as 1
            // in kilobytes.
            return (memorySize / 1024).ToString(CultureInfo.InvariantCulture) + Resources.KiloBytes;
        }

        public static string GetFlashSizeForXmegaDevices(IDevice device)
        {
            string flashSize = string.Empty;
            // Non-XMEGA devices get an empty string, and the family match is case-sensitive.
            if (device.Family.Contains("XMEGA"))
            {
                IList<IMemorySegment> segments = device.GetAddressSpace("prog").MemorySegments;
                ulong appSize = 0;
                ulong bootSize = 0;
                foreach (IMemorySegment segment in segments)
                {
                    if (segment.Name == Resources.BootSection)
                    {
                        bootSize = segment.Size;
                    }

                    if (segment.Name == Resources.AppSection)
                    {
                        appSize = segment.Size;
                    }
                }

                // A section that is not found keeps size 0 and shows as 0 bytes. An 8192-byte
                // application and a 2048-byte boot section give the kilobyte text for 8, then "+",
                // then for 2, then " BOOT".
                flashSize = GetMemorySizeInBytesOrKiloBytes(appSize);
                flashSize = flashSize + "+" + GetMemorySizeInBytesOrKiloBytes(bootSize) + " BOOT";
            }

            return flashSize;
        }

        public static ulong GetSpiFlashSizeForSambDevices(IDevice device)
        {
            List<IPeripheral> spiFlashes = device.Peripherals.Where(peripheral => peripheral.Name == "SPI_FLASH0").ToList();
            // Zero or several SPI_FLASH0 peripherals give 0, as does a missing FLASH_SIZE. The
            // value is parsed as a decimal number.
            if (spiFlashes.Count() != 1)
            {
                return 0;
            }

            string size;
            if (spiFlashes.ToList()[0].Parameters.TryGetValue("FLASH_SIZE", out size))
            {
                return Convert.ToUInt64(size);
            }

            return 0;
        }
    }
}
