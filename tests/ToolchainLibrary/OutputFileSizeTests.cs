/*
 * Compiles a small AVR program with avr-gcc and checks the memory usage that OutputFileSize reads
 * through avr-size, keyed by section name. It also checks that naming a folder without the size
 * tool throws.
 */
using System.Diagnostics;
using System.IO;
using ObvaFen.Library.Toolchain;
using Xunit;

namespace Tests.ToolchainLibrary
{
    public class OutputFileSizeTests
    {
        // Needs the AVR toolchain (Debian: binutils-avr gcc-avr avr-libc) in /usr/bin.
        [Fact]
        public void SizeToolGivesFlashRamAndEepromOfTheBinary()
        {
            string folder = Path.Combine(Path.GetTempPath(), "OutputFileSizeTests");
            Directory.CreateDirectory(folder);
            string source = Path.Combine(folder, "main.c");
            string elf = Path.Combine(folder, "main.elf");
            // The program places 8 bytes in EEPROM and a 10-element int array in RAM. An int is 2
            // bytes on AVR, so RAM use is at least 20 bytes.
            File.WriteAllText(source, "#include <avr/eeprom.h>\nuint8_t EEMEM table[8] = {1,2,3,4,5,6,7,8};\nint buffer[10];\nint main(void) { buffer[1] = eeprom_read_byte(&table[1]); return 0; }\n");
            var gcc = Process.Start(new ProcessStartInfo("avr-gcc", "-mmcu=atmega328p -Os -o \"" + elf + "\" \"" + source + "\"") { UseShellExecute = false });
            gcc.WaitForExit();
            Assert.Equal(0, gcc.ExitCode);

            // The second and third arguments name the folder and the file of the size tool.
            var usage = OutputFileSize.GetMemoryUsage(elf, "/usr/bin", "avr-size");

            Assert.Equal(8UL, usage["eeprom"]);
            Assert.True(usage["ram"] >= 20);
            Assert.True(usage["flash"] > 0);
            // The temporary folder holds no avr-size, so the tool is not found.
            Assert.Throws<FileNotFoundException>(() => OutputFileSize.GetMemoryUsage(elf, folder, "avr-size"));
        }
    }
}
