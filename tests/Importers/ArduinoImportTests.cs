/*
 * Arduino import tests on a small installation that MakeInstallation writes to a temporary folder.
 * They read preferences and boards through the wizard context, list a library through
 * LibraryService, derive the ARDUINO version symbol, and import and build a sketch with its core
 * project. The first class sits in a collection with parallel runs turned off, because one test
 * sets XDG_CONFIG_HOME for the whole process. The build test joins the ATServiceProvider
 * collection, because it replaces global services.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Arduino.IDE;
using Arduino.IDE.Library;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Project.Arduino;
using ObvaFen.Services;
using HostObject = Tests.Debugging.DebugEngineTests.HostObject;
using Tests.GccToolchains;
using Tests.Packs;
using Tests.ProjectTypes;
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
        internal static string MakeInstallation(string dir)
        {
            // The installation lives in an "arduino" folder below dir, and its path is what the
            // method returns.
            var ide = Path.Combine(dir, "arduino");
            // The hardware/arduino/avr layout is where the board's Platform "avr" comes from.
            var avr = Directory.CreateDirectory(Path.Combine(ide, "hardware", "arduino", "avr")).FullName;
            // uno has a vid and pid and a single mcu. pro has neither at board level and gets its
            // two variants, 16 MHz and 8 MHz, from its cpu menu. The lines starting with # are
            // comments.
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
            // lib/version.txt supplies the IDE version, "1.8.19", and with it ARDUINO=10819.
            File.WriteAllText(Path.Combine(ide, "lib", "version.txt"), "1.8.19\n");
            // Servo uses the src layout: its header sits in src and its source in src/avr.
            var servo = Directory.CreateDirectory(Path.Combine(ide, "libraries", "Servo", "src", "avr")).FullName;
            File.WriteAllText(Path.Combine(ide, "libraries", "Servo", "src", "Servo.h"), "");
            File.WriteAllText(Path.Combine(servo, "Servo.cpp"), "");
            // The example sketch under examples must not become a compilation unit of the library.
            Directory.CreateDirectory(Path.Combine(ide, "libraries", "Servo", "examples", "Sweep"));
            File.WriteAllText(Path.Combine(ide, "libraries", "Servo", "examples", "Sweep", "Sweep.cpp"), "");
            // Keywords are tab-separated name and kind pairs after a # comment line.
            File.WriteAllText(Path.Combine(ide, "libraries", "Servo", "keywords.txt"), "# Servo\nServo\tKEYWORD1\nattach\tKEYWORD2\n");
            return ide;
        }

        [Fact]
        public void Sketch_context_reads_the_boards_and_variants_and_the_preferences_point_at_the_installation()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Kept so the finally block can restore the variable even when an assertion fails.
            var oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                var ide = MakeInstallation(dir);
                var sketch = Path.Combine(dir, "Blink", "Blink.ino");
                Directory.CreateDirectory(Path.GetDirectoryName(sketch));
                File.WriteAllText(sketch, "void setup() {}\nvoid loop() {}\n");

                // The preferences file is read from Arduino15 below the folder that
                // XDG_CONFIG_HOME points to.
                var config = Directory.CreateDirectory(Path.Combine(dir, "config", "Arduino15")).FullName;
                // InstallationPath is derived from the hardware path: ide/hardware gives ide.
                File.WriteAllLines(Path.Combine(config, "preferences.txt"), new[]
                {
                    "board=pro",
                    "last.ide.1.8.19.hardwarepath=" + Path.Combine(ide, "hardware"),
                    "recent.sketches=" + sketch,
                });
                // Set before ArduinoPreferences is constructed, so it reads this test's file.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
                var preferences = new ArduinoPreferences();
                Assert.Equal(ide, preferences.InstallationPath);
                Assert.Equal("pro", preferences.LastUsedBoardName);
                Assert.Equal(new[] { sketch }, preferences.RecentSketches);

                var context = new ArduinoWizardContext { FullPathToSketch = sketch };
                // With only a sketch and no IDE folder, the context still reports errors.
                Assert.True(context.HasErrors);
                // dir holds the installation in a subfolder but is not one itself, so setting it
                // throws.
                Assert.Throws<FileNotFoundException>(() => context.ArduinoIdeBaseDirectory = dir);

                context.ArduinoIdeBaseDirectory = preferences.InstallationPath;
                context.SelectedBoard = context.Boards.Single(b => b.Prefix == preferences.LastUsedBoardName);
                // The variants keep their boards.txt order.
                Assert.Equal(new[] { "16000000L", "8000000L" }, context.Variants.Select(v => v.F_CPU));
                // The first variant is selected when the board is selected.
                Assert.Equal("16000000L", context.SelectedVariant.F_CPU);
                Assert.False(context.HasErrors);

                // Board is matched on build.board, Prefix on the key before the first dot.
                var uno = context.Boards.Single(b => b.Board == "AVR_UNO");
                Assert.Equal("avr", uno.Platform);
                // uno has vid and pid entries, which the test expects to give HasUSB.
                Assert.True(uno.HasUSB);
                Assert.False(uno.SAM);
                // Without a cpu menu, uno has one variant, built from its build.mcu.
                Assert.Equal("atmega328p", uno.Variants.Single().Mcu);
                Assert.Equal("standard", context.Boards.Single(b => b.Prefix == "pro").BuildVariant.Dependency.Name);
            }
            finally
            {
                // Restores the previous value, null included, before the folder is deleted.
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
                // Single also checks that exactly one library, Servo, is found.
                var servo = new LibraryService(ide).EnumerateLibraries().Single();

                Assert.Equal("Servo", servo.Name);
                // Only src/avr/Servo.cpp counts as a compilation unit; examples/Sweep/Sweep.cpp is
                // left out.
                Assert.Equal(new[] { "Servo.cpp" }, servo.CompilationUnits.Select(Path.GetFileName));
                Assert.Equal(new[] { "Servo.h" }, servo.IncludeFiles.Select(Path.GetFileName));
                // Each keyword reads as name and kind joined by " = ", and the # line gives none.
                Assert.Equal(new[] { "Servo = KEYWORD1", "attach = KEYWORD2" }, servo.Keywords.Select(k => k.ToString()));
                // A null IDE folder is refused with ArgumentException.
                Assert.Throws<ArgumentException>(() => new Arduino.IDE.Info.Service.ArduinoIDE(null));
                // The version is the content of lib/version.txt without its newline.
                Assert.Equal("1.8.19", new Arduino.IDE.Info.Service.ArduinoIDE(ide).Version);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Sketch_symbols_give_the_ide_version_as_the_arduino_ide_does()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // No sketch is needed to derive the project symbols; only the installation and a
                // board are.
                var context = new ArduinoWizardContext { ArduinoIdeBaseDirectory = MakeInstallation(dir) };
                context.SelectedBoard = context.Boards.Single(b => b.Prefix == "uno");

                // 1.8.19 is 1 * 10000 + 8 * 100 + 19.
                var symbols = ObvaFen.Project.Arduino.ProjectImport.ArduinoProjectFlavour.CreateProjectFlavour(context).Symbols;
                Assert.Contains("ARDUINO=10819", symbols);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    // The import's projects are built on the toolchain and pack hosts, which swap the shell's global state.
    [Collection("ATServiceProvider")]
    public class ArduinoSketchImportTests
    {
        /// <summary>
        /// Sets up a full installation with a core and a variant, a fake IDE console, and a sketch.
        /// It loads the Core and Sketch templates as project nodes behind a fake DTE, lets
        /// ArduinoSolutionCreator fill them, and builds both with make and GCC.
        /// </summary>
        [Fact]
        public void Imported_sketch_and_core_projects_build_in_that_order_into_the_sketch_elf()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The try block sits inside both usings, so the folder is deleted before the hosts are
            // disposed.
            using (var gcc = new GccHost())
            using (var packs = new PackHost())
            try
            {
                var ide = ArduinoImportTests.MakeInstallation(dir);
                // The core's Arduino.h includes the variant's pins_arduino.h, and its main calls
                // the sketch's setup and loop.
                var core = Directory.CreateDirectory(Path.Combine(ide, "hardware", "arduino", "avr", "cores", "arduino")).FullName;
                File.WriteAllText(Path.Combine(core, "Arduino.h"), "#include <avr/io.h>\n#include \"pins_arduino.h\"\nvoid setup();\nvoid loop();\n");
                File.WriteAllText(Path.Combine(core, "main.cpp"), "#include \"Arduino.h\"\nint main() { setup(); for (;;) loop(); }\n");
                // The variant folder is named after uno's build.variant.
                var variant = Directory.CreateDirectory(Path.Combine(ide, "hardware", "arduino", "avr", "variants", "standard")).FullName;
                File.WriteAllText(Path.Combine(variant, "pins_arduino.h"), "#define LED_BUILTIN 13\n");
                // The IDE's console, asked for the sketch's libraries: it names none.
                File.WriteAllText(Path.Combine(ide, "arduino_debug.exe"), "#!/bin/sh\n");
                // chmod, run through Process, makes the script executable; the script prints
                // nothing, so the sketch gets no libraries.
                Process.Start("chmod", "+x \"" + Path.Combine(ide, "arduino_debug.exe") + "\"").WaitForExit();
                var sketch = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Blink")).FullName, "Blink.ino");
                // The sketch uses LED_BUILTIN from the variant header and register names from
                // avr/io.h, so it compiles only when the core and variant include paths reach it.
                File.WriteAllText(sketch, "void setup() { DDRB = 1 << (LED_BUILTIN - 8); }\nvoid loop() { PORTB ^= 0x20; }\n");
                var context = new ArduinoWizardContext { FullPathToSketch = sketch, ArduinoIdeBaseDirectory = ide };
                context.SelectedBoard = context.Boards.Single(b => b.Prefix == "uno");

                packs.InstallShipped();
                packs.AddDeviceService();
                // Wraps the current provider with one that also offers the gcc host's toolchains.
                ATServiceProvider.SetServiceProvider(new Tests.ProjectSystem.ProjectReloadTests.Toolchains(gcc, ATServiceProvider.GetServiceProvider()));
                ProjectBuildTests.ProjectFolder(dir); // make and the shell utilities of the system
                // The creator gets the dictionary by ref. The loop below then sets a project name
                // and a guid in it for each template.
                var replacements = new Dictionary<string, string>();
                var creator = new ArduinoSolutionCreator(context, ref replacements);
                // The solution's two projects from their templates, with the host's parameters.
                var nodes = new List<Teltarex.CPPProjectSystem.CPPProjectNode>();
                var projects = new List<EnvDTE.Project>();
                var solution = new Dictionary<string, object>();
                var dte = HostObject.Create<EnvDTE.DTE>(new Dictionary<string, object> { { "Solution", HostObject.Create<EnvDTE.Solution>(solution) } });
                // Core is loaded first, so nodes[0] is the core project and nodes[1] the sketch.
                foreach (var names in new[] { new[] { "Core", "ArduinoCore" }, new[] { "Sketch", "Blink" } })
                {
                    // A fresh guid for each project keeps the two projects' identities apart.
                    replacements["$guid1$"] = Guid.NewGuid().ToString();
                    replacements["$safeprojectname$"] = names[1];
                    var node = new Teltarex.CPPProjectSystem.CPPProjectNode();
                    node.SetSite(new GccHost.NoServices());
                    Guid iid = Guid.Empty;
                    int canceled;
                    // FromTemplate writes the template with the replacements applied into dir. The
                    // node is then loaded with Solution/<name> as its location and the clone flag.
                    node.Load(ProjectBuildTests.FromTemplate(Path.Combine("ArduinoSketch", names[0], names[0] + ".cppproj"), Path.Combine(dir, names[0] + ".cppproj"), replacements),
                        Path.Combine(dir, "Solution", names[1]), names[1], (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE, ref iid, out canceled);
                    nodes.Add(node);
                    projects.Add(HostObject.Create<EnvDTE.Project>(new Dictionary<string, object> { { "Object", node }, { "DTE", dte } }));
                }
                // The enumerator is made on each call, from the list as it stands then.
                solution["Projects"] = HostObject.Create<EnvDTE.Projects>(new Dictionary<string, object> { { "GetEnumerator", new Func<object>(() => projects.GetEnumerator()) } });
                solution["SolutionBuild"] = HostObject.Create<EnvDTE.SolutionBuild>();
                var services = ATServiceProvider.GetServiceProvider();
                // Only SDTE is answered with the fake DTE; every other service goes to the
                // provider captured just before.
                ATServiceProvider.SetServiceProvider(new GccHost.Provider(type => type == typeof(SDTE) ? dte : services.GetService(type)));

                // Fills the projects, turning Blink.ino into Blink.cpp in the sketch and copying
                // the core's files into ArduinoCore.
                creator.ProjectFinishedGenerating();
                // Saved so the builds below read the projects as the creator left them.
                nodes.ForEach(node => node.BuildProject.Save());

                Assert.Contains("Blink.cpp", ((IProjectHandle)nodes[1]).GetFiles());
                // The core's main.cpp is copied to src/core of the ArduinoCore project.
                Assert.True(File.Exists(Path.Combine(dir, "Solution", "ArduinoCore", "src", "core", "main.cpp")));
                var engine = new BuildEngine();
                // && builds the sketch only after the core succeeds, which is the order the
                // sketch's link needs. On failure, the message lists the engine's errors and
                // messages.
                Assert.True(ProjectBuildTests.BuildC(nodes[0].FileName, engine) && ProjectBuildTests.BuildC(nodes[1].FileName, engine), string.Join("\n", engine.Errors.Concat(engine.Messages)));
                Assert.True(File.Exists(Path.Combine(dir, "Solution", "Blink", "Debug", "Blink.elf")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
