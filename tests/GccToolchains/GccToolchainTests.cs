/*
 * Drives the toolchain providers through GccHost against the avr and arm-none-eabi tools installed
 * on the machine. The tests cover option settings saved as XML and read back into command lines,
 * post-build commands and device-name mapping. They also cover the project listener's reaction to
 * creation and device changes, navigation data from assembler and GCC outputs, and version probes.
 * Each test builds and disposes its own GccHost, so exports and the tool folder are fresh every
 * time. The collection shared with the device tests keeps them from swapping the global service
 * provider concurrently.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Xunit;

namespace Tests.GccToolchains
{
    [Collection("ATServiceProvider")]
    public class GccToolchainTests
    {
        [Theory]
        [InlineData("com.Teltarex.AVRGCC8.C")]
        [InlineData("com.Teltarex.AVRGCC8.CPP")]
        [InlineData("com.Teltarex.AVRGCC32.C")]
        [InlineData("com.Teltarex.AVRGCC32.CPP")]
        [InlineData("com.Teltarex.ARMGCC.C")]
        [InlineData("com.Teltarex.ARMGCC.CPP")]
        public void OptionsGoToTheProjectPropertiesAndComeBack(string name)
        {
            using (var host = new GccHost())
            {
                var toolchain = host.Toolchain<IToolchain>(name);
                var c = toolchain as ICCompilerToolchain;
                // C and C++ toolchains expose CreateProjectToolchainOptions through different
                // interfaces, so the code uses whichever one the named toolchain implements,
                // starting from empty settings.
                ProjectToolchainOptions options = c != null ? c.CreateProjectToolchainOptions("", "ATmega328P") : ((ICppCompilerToolchain)toolchain).CreateProjectToolchainOptions("", "ATmega328P");
                // C++ toolchains fill CppCompiler; for C toolchains it is null and CCompiler is
                // used instead.
                CompilerOptions compiler = (CompilerOptions)options.CppCompiler ?? options.CCompiler;
                compiler.OptimizationLevel = "Optimize (-O1)";
                compiler.SymbolDefines.Add("F_CPU=8000000UL");

                // ToString gives the XML stored in the project, whose child elements carry the
                // option values.
                string settings = options.ToString();
                var back = c != null ? c.CreateProjectToolchainOptions(settings, "ATmega328P") : ((ICppCompilerToolchain)toolchain).CreateProjectToolchainOptions(settings, "ATmega328P");
                CompilerOptions backCompiler = (CompilerOptions)back.CppCompiler ?? back.CCompiler;

                // Only what differs from the template is stored.
                Assert.Contains("Optimize (-O1)", XElement.Parse(settings).Elements().Select(e => e.Value));
                Assert.Equal("Optimize (-O1)", backCompiler.OptimizationLevel);
                Assert.Contains("F_CPU=8000000UL", backCompiler.SymbolDefines);
                // The command line is rebuilt from the read-back options, so -O1 and the -D define
                // show the options took effect, not just the stored text.
                Assert.Contains("-O1", backCompiler.CommandLine);
                Assert.Contains("-DF_CPU=8000000UL", backCompiler.CommandLine);
            }
        }

        [Fact]
        public void AssemblerOptionsGoToTheProjectPropertiesAndComeBack()
        {
            using (var host = new GccHost())
            {
                var toolchain = host.Toolchain<IAssemblerToolchain>("com.Teltarex.AVRAssembler");
                // The assembler takes the short device name m328p, the name its device provider
                // gives for ATmega328P.
                var options = toolchain.CreateAssemblerToolchainOptions("", "m328p");
                options.IncludePaths = new System.Collections.Generic.List<string> { "../inc" };
                // The header is given as a full path; on reading back it splits into the file
                // name, m328pdef.inc, as IncludeFile and its folder, /packs, appended after ../inc
                // in IncludePaths.
                options.AddOptions(new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<string>> { { "header", new[] { "/packs/m328pdef.inc" } } });

                var back = toolchain.CreateAssemblerToolchainOptions(options.ToString(), "m328p");

                Assert.Equal("m328pdef.inc", back.IncludeFile);
                Assert.Equal(new[] { "../inc", "/packs" }, back.IncludePaths);
                // The expected line ends with the Include folder under ToolFolder, so it depends
                // on where the host linked the tools; the double spaces are part of the expected
                // text.
                Assert.Equal("-I \"../inc\" -I \"/packs\"  -i \"m328pdef.inc\" -fI -o \"$(OutputFileNameWithFullPath).hex\" -W+ie \"$(EntryFile)\"  -I \"" + Path.Combine(host.ToolFolder, "Include") + "\"", back.CommandLine);
            }
        }

        [Fact]
        public void PostBuildCommandLinesFollowTheOutputFileOptions()
        {
            using (var host = new GccHost())
            {
                var build = host.Toolchain<ICCompilerToolchain>("com.Teltarex.AVRGCC8.C").GetBuildInformationProvider();
                string objcopy = "\"" + Path.Combine(host.ToolFolder, "avr-objcopy.exe") + "\"";

                // With empty settings there are six default commands, among them the Intel hex
                // conversion and the size report.
                var all = build.GetCustomBuildActivities("", "ATmega328P").Select(a => a.GetActivityAsExecutableCommand()).ToList();
                Assert.Contains(objcopy + " -O ihex -R .eeprom -R .fuse -R .lock -R .signature -R .user_signatures \"$(OutputFileName).elf\" \"$(OutputFileName).hex\"", all);
                Assert.Contains("\"" + Path.Combine(host.ToolFolder, "avr-size.exe") + "\" \"$(OutputFileName).elf\"", all);
                Assert.Equal(6, all.Count);

                // Without the hex file and with an extra EEPROM segment.
                string settings = "<AvrGcc><avrgcc.common.outputfiles.hex>False</avrgcc.common.outputfiles.hex>"
                    + "<avrgcc.linker.memorysettings.Eeprom><ListValues><Value>.config=0x810040</Value></ListValues></avrgcc.linker.memorysettings.Eeprom></AvrGcc>";
                // Turning hex output off drops the objcopy command that writes .hex. The extra
                // EEPROM section .config is both selected with -j and moved to load address
                // 0x810040.
                var some = build.GetCustomBuildActivities(settings, "ATmega328P").Select(a => a.GetActivityAsExecutableCommand()).ToList();
                Assert.DoesNotContain(some, a => a.Contains(".hex\"") && a.StartsWith(objcopy));
                Assert.Contains(some, a => a.StartsWith(objcopy + " -j .eeprom   -j .config ") && a.Contains("--change-section-lma .config=0x810040"));
            }
        }

        [Fact]
        public void EachDeviceGetsTheNameItsCompilerUses()
        {
            using (var host = new GccHost())
            {
                // Each provider names a device its own way. 8-bit GCC lowercases it, 32-bit GCC
                // drops AT32 and lowercases, the assembler uses a short code, and ARM GCC gives
                // the CPU core.
                Assert.Equal("atmega328p", host.Toolchain<IToolchain>("com.Teltarex.AVRGCC8.C").GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName("ATmega328P"));
                Assert.Equal("uc3a0512", host.Toolchain<IToolchain>("com.Teltarex.AVRGCC32.C").GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName("AT32UC3A0512"));
                Assert.Equal("m328p", host.Toolchain<IToolchain>("com.Teltarex.AVRAssembler").GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName("ATmega328P"));
                Assert.Equal("tn85", host.Toolchain<IToolchain>("com.Teltarex.AVRAssembler").GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName("ATtiny85"));
                Assert.Equal("cortex-m0plus", host.Toolchain<IToolchain>("com.Teltarex.ARMGCC.C").GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName("ATSAMD10C13A"));
            }
        }

        [Fact]
        public void DeviceChangeToMoreThan28KFlashRelaxesBranches()
        {
            using (var host = new GccHost())
            {
                // A device the device service does not describe: its flash size is not known.
                var project = new GccProject("com.Teltarex.AVRGCC8.C", Language.C, "ATtiny85");
                // Single throws unless exactly one exported listener lives in a namespace
                // containing AVRGCC.
                var listener = host.Container.GetExportedValues<ATProjectListener>().Single(l => l.GetType().Namespace.Contains("AVRGCC"));

                // Creation writes ToolchainSettings for each configuration: Debug gets -O1, while
                // Release gets no RelaxBranches for ATtiny85.
                listener.OnProjectCreated(new ProjectCreatedEventArgs("ATtiny85", project, "AVR8"));
                Assert.Contains("<avrgcc.compiler.optimization.level>Optimize (-O1)</avrgcc.compiler.optimization.level>", project.GetProperty("ToolchainSettings", "Debug"));
                Assert.DoesNotContain("RelaxBranches", project.GetProperty("ToolchainSettings", "Release"));

                project.DeviceName = "ATmega328P";
                // ATmega328P has 0x8000 bytes of flash (32768, as the device tests read), above
                // 28K (28672), so after the change every configuration gets RelaxBranches.
                listener.OnDeviceChanged(new DeviceChangedEventArgs("ATtiny85", "ATmega328P", project));
                foreach (string config in project.GetConfigNames())
                {
                    Assert.Contains("<avrgcc.common.optimization.RelaxBranches>True</avrgcc.common.optimization.RelaxBranches>", project.GetProperty("ToolchainSettings", config));
                }
            }
        }

        [Fact]
        public void AssemblerListingGivesLabelsAndIncludes()
        {
            using (var host = new GccHost())
            {
                string dir = Path.GetDirectoryName(host.ToolFolder);
                // An empty app.hex exists so it can be listed as an output; app.obj is named in
                // the XML but never written.
                File.WriteAllText(Path.Combine(dir, "app.hex"), "");
                // The XML holds labels with file and line, the included files, and the hex and
                // object outputs.
                File.WriteAllText(Path.Combine(dir, "app.tmp"),
                    "<ASM><WORKING_DIR>" + dir + "</WORKING_DIR>"
                    + "<LABELS><RESET><FILE>" + dir + "/main.asm</FILE><LINE>12</LINE></RESET><loop><FILE>" + dir + "/main.asm</FILE><LINE>20</LINE></loop></LABELS>"
                    + "<INCLUDED_FILES><FILE>m328pdef.inc</FILE><FILE>/packs/macros.inc</FILE></INCLUDED_FILES>"
                    + "<HEX_FILES><FILE>app.hex</FILE></HEX_FILES><OBJECT_FILES><FILE>app.obj</FILE></OBJECT_FILES></ASM>");

                var view = host.Toolchain<IToolchain>("com.Teltarex.AVRAssembler").GetNavigationViewInformationProvider(dir, "Executable", "app.hex");

                Assert.Equal(new[] { "RESET:12", "loop:20" }, view.GetLabels().Select(l => l.Label + ":" + l.Line));
                // The relative m328pdef.inc resolves against WORKING_DIR, while the absolute
                // /packs/macros.inc is kept as given.
                Assert.Equal(new[] { Path.Combine(dir, "m328pdef.inc"), "/packs/macros.inc" }, view.GetExternalDependencyFiles().Select(d => d.AbsolutePath));
                // Only outputs that exist are listed.
                Assert.Equal(new[] { "app.hex" }, view.GetOutputFiles().Select(o => o.File));
            }
        }

        [Fact]
        public void GccDependenciesAreListedOnceWhenAskedAgain()
        {
            using (var host = new GccHost())
            {
                string dir = Path.GetDirectoryName(host.ToolFolder);
                // A make-style dependency file: main.o needs ../main.c and ../led.h, and the empty
                // ../led.h: rule names the header again. Only the header is expected, resolved
                // against dir.
                File.WriteAllText(Path.Combine(dir, "main.d"), "main.o: ../main.c ../led.h\n\n../led.h:\n");

                var toolchain = host.Toolchain<ICCompilerToolchain>("com.Teltarex.AVRGCC8.C");
                // The project's options are made first, as when the project opens.
                toolchain.CreateProjectToolchainOptions("", "ATmega328P");
                var view = toolchain.GetNavigationViewInformationProvider(dir, "Executable", "app.elf");

                var first = view.GetExternalDependencyFiles().Select(d => d.AbsolutePath).ToList();
                Assert.Equal(new[] { Path.GetFullPath(Path.Combine(dir, "../led.h")) }, first);
                // A second call returns the same single entry, not a duplicated list.
                Assert.Equal(first, view.GetExternalDependencyFiles().Select(d => d.AbsolutePath));
            }
        }

        [Fact]
        public void VersionProbeRunsTheInstalledTools()
        {
            using (var host = new GccHost())
            {
                // -dumpversion prints only the version, and Run trims the trailing newline.
                string gccVersion = Run("avr-gcc", "-dumpversion");
                var c = host.Toolchain<Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc.C8BitToolchain>("com.Teltarex.AVRGCC8.C");
                var cpp = host.Toolchain<Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc.Cpp8BitToolchain>("com.Teltarex.AVRGCC8.CPP");

                // Only a carriage return ends the first line, so the line feed stays on this system.
                Assert.Equal(gccVersion + "\n", c.GetToolVersion("avr-gcc"));
                Assert.Equal(gccVersion + "\n", cpp.GetToolVersion("avr-g++"));
                // Asking the C toolchain for avr-g++ gives an empty string, not the C++ compiler's
                // version.
                Assert.Equal("", c.GetToolVersion("avr-g++"));
                // The distribution's banner is not the packaged toolchain's, so no version is read from it.
                Assert.Equal(new System.Version(), c.Info.Version);

                var arm = host.Toolchain<Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.CompilerToolchainBase>("com.Teltarex.ARMGCC.C");
                // The ARM version text begins with a parenthesis and contains the version the
                // compiler dumps.
                Assert.StartsWith("(", arm.GetToolVersion("arm-none-eabi-gcc.exe"));
                Assert.Contains(Run("arm-none-eabi-gcc", "-dumpversion"), arm.GetToolVersion("arm-none-eabi-gcc.exe"));
                // ARM GCC's Info.Version matches the full version the installed compiler reports.
                Assert.Equal(new System.Version(Run("arm-none-eabi-gcc", "-dumpfullversion")), arm.Info.Version);
            }
        }

        [Fact]
        public void UnknownDeviceKeepsTheSettings()
        {
            using (var host = new GccHost())
            {
                var project = new GccProject("com.Teltarex.AVRGCC8.C", Language.C, "ATnothing");
                project.SetProperty("ToolchainSettings", "<AvrGcc />", "Debug");
                var listener = host.Container.GetExportedValues<ATProjectListener>().Single(l => l.GetType().Namespace.Contains("AVRGCC"));

                // The listener gets a change to a device the device service does not know and
                // leaves the stored Debug settings untouched.
                listener.OnDeviceChanged(new DeviceChangedEventArgs("ATmega328P", "ATnothing", project));

                Assert.Equal("<AvrGcc />", project.GetProperty("ToolchainSettings", "Debug"));
                // The assembler provider reports PIC16F84 as unsupported.
                Assert.False(host.Toolchain<IToolchain>("com.Teltarex.AVRAssembler").GetDeviceSupportInformationProvider().IsSupported("PIC16F84"));
            }
        }

        private static string Run(string tool, string arguments)
        {
            // Output redirection needs UseShellExecute false; the tool is found through PATH.
            var process = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading all output before WaitForExit keeps a full pipe from stalling the child
            // process.
            string output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            return output;
        }
    }
}
