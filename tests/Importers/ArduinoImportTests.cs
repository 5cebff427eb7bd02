using System;
using System.IO;
using System.Linq;
using Arduino.IDE;
using Arduino.IDE.Library;
using ObvaFen.Project.Arduino;
using Xunit;

namespace Tests.Importers
{
    // The preferences test points the user's config folder elsewhere for a moment: nothing runs beside it.
    [CollectionDefinition("User folders", DisableParallelization = true)]
    public class UserFoldersCollection
    {
    }

    [Collection("User folders")]
    public class ArduinoImportTests
    {
        // A small Arduino installation: one AVR board with a cpu menu, one plain board, a library and a sketch.
        private static string MakeInstallation(string dir)
        {
            var ide = Path.Combine(dir, "arduino");
            var avr = Directory.CreateDirectory(Path.Combine(ide, "hardware", "arduino", "avr")).FullName;
            File.WriteAllLines(Path.Combine(avr, "boards.txt"), new[]
            {
                "# boards",
                "uno.name=Arduino Uno",
                "uno.vid.0=0x2341",
                "uno.pid.0=0x0043",
                "uno.build.mcu=atmega328p",
                "uno.build.f_cpu=16000000L",
                "uno.build.board=AVR_UNO",
                "uno.build.core=arduino",
                "uno.build.variant=standard",
                "pro.name=Arduino Pro",
                "pro.build.board=AVR_PRO",
                "pro.build.core=arduino",
                "pro.build.variant=eightanaloginputs",
                "pro.menu.cpu.16MHzatmega328=ATmega328P (5V, 16 MHz)",
                "pro.menu.cpu.16MHzatmega328.build.mcu=atmega328p",
                "pro.menu.cpu.16MHzatmega328.build.f_cpu=16000000L",
                "pro.menu.cpu.8MHzatmega328=ATmega328P (3.3V, 8 MHz)",
                "pro.menu.cpu.8MHzatmega328.build.mcu=atmega328p",
                "pro.menu.cpu.8MHzatmega328.build.f_cpu=8000000L",
            });
            Directory.CreateDirectory(Path.Combine(ide, "lib"));
            File.WriteAllText(Path.Combine(ide, "lib", "version.txt"), "1.8.19\n");
            var servo = Directory.CreateDirectory(Path.Combine(ide, "libraries", "Servo", "src", "avr")).FullName;
            File.WriteAllText(Path.Combine(ide, "libraries", "Servo", "src", "Servo.h"), "");
            File.WriteAllText(Path.Combine(servo, "Servo.cpp"), "");
            Directory.CreateDirectory(Path.Combine(ide, "libraries", "Servo", "examples", "Sweep"));
            File.WriteAllText(Path.Combine(ide, "libraries", "Servo", "examples", "Sweep", "Sweep.cpp"), "");
            File.WriteAllText(Path.Combine(ide, "libraries", "Servo", "keywords.txt"), "# Servo\nServo\tKEYWORD1\nattach\tKEYWORD2\n");
            return ide;
        }

        [Fact]
        public void Sketch_context_reads_the_boards_and_variants_and_the_preferences_point_at_the_installation()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                var ide = MakeInstallation(dir);
                var sketch = Path.Combine(dir, "Blink", "Blink.ino");
                Directory.CreateDirectory(Path.GetDirectoryName(sketch));
                File.WriteAllText(sketch, "void setup() {}\nvoid loop() {}\n");

                var config = Directory.CreateDirectory(Path.Combine(dir, "config", "Arduino15")).FullName;
                File.WriteAllLines(Path.Combine(config, "preferences.txt"), new[]
                {
                    "board=pro",
                    "last.ide.1.8.19.hardwarepath=" + Path.Combine(ide, "hardware"),
                    "recent.sketches=" + sketch,
                });
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
                var preferences = new ArduinoPreferences();
                Assert.Equal(ide, preferences.InstallationPath);
                Assert.Equal("pro", preferences.LastUsedBoardName);
                Assert.Equal(new[] { sketch }, preferences.RecentSketches);

                var context = new ArduinoWizardContext { FullPathToSketch = sketch };
                Assert.True(context.HasErrors);
                Assert.Throws<FileNotFoundException>(() => context.ArduinoIdeBaseDirectory = dir);

                context.ArduinoIdeBaseDirectory = preferences.InstallationPath;
                context.SelectedBoard = context.Boards.Single(b => b.Prefix == preferences.LastUsedBoardName);
                Assert.Equal(new[] { "16000000L", "8000000L" }, context.Variants.Select(v => v.F_CPU));
                Assert.Equal("16000000L", context.SelectedVariant.F_CPU);
                Assert.False(context.HasErrors);

                var uno = context.Boards.Single(b => b.Board == "AVR_UNO");
                Assert.Equal("avr", uno.Platform);
                Assert.True(uno.HasUSB);
                Assert.False(uno.SAM);
                Assert.Equal("atmega328p", uno.Variants.Single().Mcu);
                Assert.Equal("standard", context.Boards.Single(b => b.Prefix == "pro").BuildVariant.Dependency.Name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Library_service_lists_the_installation_libraries_with_sources_headers_and_keywords()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                var ide = MakeInstallation(dir);
                var servo = new LibraryService(ide).EnumerateLibraries().Single();

                Assert.Equal("Servo", servo.Name);
                Assert.Equal(new[] { "Servo.cpp" }, servo.CompilationUnits.Select(Path.GetFileName));
                Assert.Equal(new[] { "Servo.h" }, servo.IncludeFiles.Select(Path.GetFileName));
                Assert.Equal(new[] { "Servo = KEYWORD1", "attach = KEYWORD2" }, servo.Keywords.Select(k => k.ToString()));
                Assert.Throws<ArgumentException>(() => new Arduino.IDE.Info.Service.ArduinoIDE(null));
                Assert.Equal("1.8.19", new Arduino.IDE.Info.Service.ArduinoIDE(ide).Version);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
