/*
 * Round-trips MemoryRanges through a CSV file. Two ranges are written with ToFile and read back
 * into a fresh instance with FromFile. Only the range with a non-zero size survives, with its
 * address, applet name, type and arguments intact.
 */
using System.IO;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Xunit;

namespace Tests.Programming
{
    public class MemoryRangesTests
    {
        [Fact]
        public void SavesAndLoadsTheRangesCsvKeepingOnlyValidRanges()
        {
            string file = Path.GetTempFileName();
            var ranges = new MemoryRanges();
            ranges.Ranges.Add(new MemoryRanges.MemoryRange(0x1000, 256, new MemoryRanges.Applet("qspi", "flash", "applets/qspi.bin"), "-v"));
            // A size of 0 makes this range invalid, so FromFile drops it and Assert.Single sees
            // only the first range.
            ranges.Ranges.Add(new MemoryRanges.MemoryRange(0x2000, 0, new MemoryRanges.Applet("empty", "flash", "applets/empty.bin"), ""));
            Assert.True(ranges.ToFile(file));

            var loaded = new MemoryRanges();
            Assert.True(loaded.FromFile(file));

            MemoryRanges.MemoryRange range = Assert.Single(loaded.Ranges);
            Assert.Equal(0x1000UL, range.StartAddress);
            Assert.Equal("qspi", range.Applet.Name);
            Assert.Equal("flash", range.Applet.Type);
            Assert.Equal("-v", range.Args);
        }
    }
}
