/*
 * Compiles a small C program with the installed avr-gcc and runs RunOutputFileVerifyTask on the
 * ELF file it produces. The BuildEngine records whether the size check passed and what it
 * reported. The task always checks against the project's ATmega328P, whatever part the code was
 * compiled for, so a program linked for a larger part can exceed that device's flash.
 */
using System.Diagnostics;
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.Compiler;
using Tests.GccToolchains;
using Xunit;

namespace Tests.ProjectTypes
{
    [Collection("ATServiceProvider")]
    public class OutputFileVerifyTests
    {
        /// <summary>
        /// Builds Debug/app.elf from the source in the parent of the tool folder, then runs the
        /// verify task on it and returns whether the task succeeded.
        /// </summary>
        private static bool Verify(GccHost host, string mcu, string source, BuildEngine engine)
        {
            string directory = Path.GetDirectoryName(host.ToolFolder);
            Directory.CreateDirectory(Path.Combine(directory, "Debug"));
            File.WriteAllText(Path.Combine(directory, "main.c"), source);
            // avr-gcc must be on the path. The mcu argument decides only how the program is
            // linked, not the device the task checks against.
            var gcc = Process.Start(new ProcessStartInfo("avr-gcc", "-mmcu=" + mcu + " -Os -o Debug/app.elf main.c") { WorkingDirectory = directory, UseShellExecute = false });
            gcc.WaitForExit();
            // A failed compile stops the test here, before the task runs.
            Assert.Equal(0, gcc.ExitCode);

            var task = new RunOutputFileVerifyTask
            {
                BuildEngine = engine,
                OutputType = "Executable",
                OutputFileName = "app",
                OutputFileExtension = ".elf",
                Directory = directory,
                Configuration = "Debug",
                AvrDevice = "ATmega328P",
                ToolchainName = "com.Teltarex.AVRGCC8.C",
                Language = "C",
                ToolchainFlavour = "Native",
                Project = "app",
            };
            // Execute's result is returned, and its errors and messages are left in the engine.
            return task.Execute();
        }

        [Fact]
        public void FlashUsageAboveTheDevicesFlashFailsTheBuild()
        {
            using (var host = new GccHost())
            {
                var fits = new BuildEngine();
                // An empty endless loop fits easily, and the task still reports memory usage as a
                // message.
                Assert.True(Verify(host, "atmega328p", "int main(void) { for (;;) { } }\n", fits));
                Assert.Empty(fits.Errors);
                Assert.Contains(fits.Messages, m => m.Contains("Program Memory Usage"));

                // 40 KB of constants, linked for a 64 KB part, on the project's 32 KB device.
                var tooBig = new BuildEngine();
                // Two 20480-byte arrays come to 40960 bytes. That is more than the ATmega328P's 32
                // KB of flash but fits the 64 KB part used for linking.
                Assert.False(Verify(host, "atmega644p", "#include <avr/pgmspace.h>\nconst char a[20480] PROGMEM = { 1 };\nconst char b[20480] PROGMEM = { 2 };\nint main(void) { return pgm_read_byte(&a[0]) + pgm_read_byte(&b[0]); }\n", tooBig));
                // The size overrun gives exactly one error.
                Assert.Single(tooBig.Errors);
            }
        }
    }
}
