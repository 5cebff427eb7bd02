using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Toolchain.XC8ToolchainProvider;
using Toolchain.XC8ToolchainProvider.CLanguage;
using Xunit;

namespace Tests.XC8
{
    /// <summary>
    /// The host swaps a process-wide service provider, so these tests share a collection, and xUnit
    /// does not run members of one collection in parallel.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class ToolchainTests : IDisposable
    {
        /// <summary>
        /// Instance fields initialize in declaration order, so the host has installed the WPF
        /// resolver and the services before the toolchain below is created.
        /// </summary>
        readonly XC8Host host = new XC8Host();
        readonly XC8CompilerToolchain toolchain = (XC8CompilerToolchain)new XC8ToolchainFactory(new XC8Host.Toolchains()).Create("com.norvador.xc8");

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void AsksItsCompilerForTheVersion()
        {
            Assert.Equal(new Version(2, 31), toolchain.Version);
        }

        [Fact]
        public void OptionsGoToTheProjectPropertyAndComeBackIntoTheCommandLine()
        {
            // Empty settings give the device's defaults; the changes below are then made to that
            // object.
            var options = toolchain.CreateProjectToolchainOptions(string.Empty, "ATmega328P");
            options.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            options.CCompiler.SymbolDefines.Add("NDEBUG");
            // Options without a named property are keyed by their option id and hold their values
            // as a list; this one shows up as -Wall in the command line.
            options.CCompiler.OtherProperties["com.norvador.xc8.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            options.Linker.Libraries = new List<string> { "libm" };

            // The project keeps the XML as an MSBuild property, which reads back with its escapes decoded.
            var project = new Project();
            // The project stores the value under "ToolchainSettings|Release"; reading it back
            // decodes escapes, so the XML must survive that round trip.
            project.SetProperty("ToolchainSettings", options.ToString(), "Release");
            var read = toolchain.CreateProjectToolchainOptions(project.GetProperty("ToolchainSettings", "Release"), "ATmega328P");

            Assert.Equal("Optimize for size (-Os)", read.CCompiler.OptimizationLevel);
            // The device macro placeholder stays first in the list, and the command line below
            // shows it as -D__ATmega328P__ before -DNDEBUG.
            Assert.Equal(new[] { "($DeviceMacro)", "NDEBUG" }, read.CCompiler.SymbolDefines);
            Assert.Equal("-D__ATmega328P__ -DNDEBUG  -Os -Wall  -mcpu=ATmega328P ", read.CCompiler.CommandLine);
            // The map-file argument names an MSBuild property rather than an option, so it is
            // removed before comparing.
            Assert.Equal("-Wl,-lm  -Os -Wl,--memorysummary,memoryfile.xml  -mcpu=ATmega328P ", read.Linker.CommandLine.Replace(Map, ""));
        }

        static readonly string Map = "-Wl,-Map=\"$(OutputFileName).map\" ";

        [Fact]
        public void ANewProjectGetsTheReleaseAndDebugDefaults()
        {
            var catalog = new AssemblyCatalog(typeof(XC8ToolchainFactory).Assembly);
            // Single also checks that the assembly exports exactly one project listener.
            var listener = new CompositionContainer(catalog).GetExportedValues<ATProjectListener>().Single();
            var project = new Project();

            // Creating the project writes settings for both configurations, which are then read
            // back separately.
            listener.OnProjectCreated(new ProjectCreatedEventArgs("ATmega328P", project, "AVR8"));

            var release = toolchain.CreateProjectToolchainOptions(project.GetProperty("ToolchainSettings", "Release"), "ATmega328P");
            var debug = toolchain.CreateProjectToolchainOptions(project.GetProperty("ToolchainSettings", "Debug"), "ATmega328P");
            Assert.Equal("-funsigned-char -funsigned-bitfields -mrelax -D__ATmega328P__ -DNDEBUG  -Os -fpack-struct -fshort-enums -Wall  -mcpu=ATmega328P ", release.CCompiler.CommandLine);
            Assert.Equal("-funsigned-char -funsigned-bitfields -D__ATmega328P__ -DDEBUG  -Og -fpack-struct -fshort-enums -g2 -Wall  -mcpu=ATmega328P ", debug.CCompiler.CommandLine);
            Assert.Equal("-Wa,-g  -mcpu=ATmega328P ", debug.Assembler.CommandLine);
        }

        [Fact]
        public void ANewProjectGetsItsDefaultsFromThePackageOfItsFlavour()
        {
            // Replaces the toolchain service with one whose packages manager has no default
            // package, so the listener can find the package only through the project's flavour.
            host.Services.RemoveService(typeof(SToolchainService));
            host.Services.AddService(typeof(SToolchainService), new WithoutDefaultPackage());
            var catalog = new AssemblyCatalog(typeof(XC8ToolchainFactory).Assembly);
            var listener = new CompositionContainer(catalog).GetExportedValues<ATProjectListener>().Single();
            var project = new Project();
            // No configuration is given, so the property is stored under the key
            // "ToolchainFlavour|".
            project.SetProperty("ToolchainFlavour", XC8Host.Package.Name);

            listener.OnProjectCreated(new ProjectCreatedEventArgs("ATmega328P", project, "AVR8"));

            Assert.Equal("Optimize for size (-Os)", toolchain.CreateProjectToolchainOptions(project.GetProperty("ToolchainSettings", "Release"), "ATmega328P").CCompiler.OptimizationLevel);
        }

        /// <summary>Packages whose default is not available, the project's flavour being installed.</summary>
        class WithoutDefaultPackage : XC8Host.Toolchains, IToolchainPackagesManager
        {
            /// <summary>
            /// The class lists IToolchainPackagesManager again, so the interface maps
            /// DefaultPackage to this hiding property, not to the base one.
            /// </summary>
            public new ToolchainPackage DefaultPackage { get { return null; } }
        }

        [Fact]
        public void ReadsTheMemoryUsageTheLinkerWrites()
        {
            // A unique folder per run keeps the tests from sharing files.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xc8" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "main.c"), "static volatile char buffer[10];\nint main(void) { buffer[1] = 3; return buffer[1]; }\n");
                Run("avr-gcc", "-mmcu=atmega328p -c main.c -o main.o", folder);
                var linker = toolchain.CreateProjectToolchainOptions(string.Empty, "ATmega328P").Linker;
                Run(toolchain.Linker.FullPath, linker.CommandLine.Replace(Map, "") + " -o app.elf main.o", folder);

                var usage = toolchain.GetMemoryUsage(Path.Combine(folder, "app.elf"));

                // The 10-byte static buffer is the program's only RAM data, so RAM usage is
                // exactly 10.
                Assert.Equal(10ul, usage["ram"]);
                Assert.True(usage["flash"] > 0);
            }
            finally
            {
                // Deletes the folder with its contents even when a step above fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ParsesCompilerAndLinkerLinesOfTheBuildLog()
        {
            var parser = toolchain.GetBuildInformationProvider().GetBuildLogOutputParser();

            var warning = parser.ParseLine("../main.c:12:5: warning: unused variable 'x'");
            // The linker reports the function on one line and the error on the next; only the
            // second line goes to the parser.
            var undefined = parser.ParseLine("main.o: In function `main':\nmain.c:(.text.main+0x8): undefined reference to `foo'".Split('\n')[1]);

            // The four fields are compared as one array, so a mismatch shows them all together.
            Assert.Equal(new object[] { 12, 5, true, "unused variable 'x'" }, new object[] { warning.LineNumber, warning.ColumnNumber, warning.IsWarning, warning.LogMessageText });
            Assert.True(undefined.IsError);
            Assert.Equal("undefined reference to `foo'", undefined.LogMessageText);
            Assert.False(parser.IsLineRecognized("Build succeeded."));
        }

        /// <summary>
        /// Starts a tool in a folder and fails the test unless it exits with 0.
        /// </summary>
        static string Run(string tool, string arguments, string folder)
        {
            var start = new ProcessStartInfo(tool, arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // Output is read to its end before waiting, so a full output pipe cannot block the
                // tool while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        /// <summary>
        /// A project as the project system keeps it: properties per configuration, read back with
        /// MSBuild's escapes decoded.
        /// </summary>
        internal class Project : IProjectHandle
        {
            /// <summary>
            /// Keys are "name|configuration"; a null configuration leaves the part after the bar
            /// empty.
            /// </summary>
            readonly Dictionary<string, string> properties = new Dictionary<string, string>();

            public string DeviceName { get { return "ATmega328P"; } }
            public string ToolchainName { get { return "com.norvador.xc8"; } }
            public string GetProperty(string propertyName, string configName)
            {
                string value;
                // A missing property reads as the empty string, the same value the tests pass for
                // default settings.
                return properties.TryGetValue(propertyName + "|" + configName, out value) ? Uri.UnescapeDataString(value) : string.Empty;
            }
            /// <summary>
            /// A property without configuration uses the same key as SetProperty called without
            /// one.
            /// </summary>
            public string GetProperty(string propertyName) { return GetProperty(propertyName, null); }
            public void SetProperty(string name, string value, string configuration = null) { properties[name + "|" + configuration] = value; }

            /// <summary>
            /// Members that throw NotSupportedException make any call to them fail the test.
            /// </summary>
            public void AddFile(string source, string destination, bool link, string buildSettings, string metadata, bool overwrite) { throw new NotSupportedException(); }
            public void AddFile(string source, string destination, bool link, string buildSettings, string metadata) { throw new NotSupportedException(); }
            public void AddFile(string source, string destination, bool link, string buildSettings) { throw new NotSupportedException(); }
            public void AddFile(string source, string destination, bool link) { throw new NotSupportedException(); }
            public void AddFile(string source, string destination) { throw new NotSupportedException(); }
            public void OpenFile(string fileName) { throw new NotSupportedException(); }
            public IEnumerable<string> GetFiles() { throw new NotSupportedException(); }
            public IEnumerable<string> GetAllFiles() { throw new NotSupportedException(); }
            public string GetPropertyUnevaluated(string propertyName, string configName) { throw new NotSupportedException(); }
            public string GetPropertyUnevaluated(string propertyName) { throw new NotSupportedException(); }
            public IVsProject3 GetUnderlyingProject() { throw new NotSupportedException(); }
            /// <summary>
            /// The two configurations the listener's defaults are checked for above.
            /// </summary>
            public IEnumerable<string> GetConfigNames() { return new[] { "Debug", "Release" }; }
            public string ProjectFolder { get { throw new NotSupportedException(); } }
            public string Name { get { return "App"; } }
            public Language Language { get { return Language.C; } }
            public BuildOutputArtifactType ArtifactType { get { return BuildOutputArtifactType.Executable; } }
            public void RemoveFile(string fileName, bool delete) { throw new NotSupportedException(); }
            public void RemoveFile(string fileName) { throw new NotSupportedException(); }
            public void SetPropertyForAllConfiguration(string name, string value) { throw new NotSupportedException(); }
            public void SetPropertyForCurrentConfiguration(string name, string value) { throw new NotSupportedException(); }
        }
    }
}
