/*
 * Runs the makefile generator end to end on a small C project written to a fresh temporary folder.
 * The project has a main file that includes a header under src and the source that implements it.
 * One test generates a makefile with a stub GNU toolchain and runs make in the Debug folder. It
 * checks that a header edit rebuilds the object including that header. The other test checks that
 * a project with no items throws and reports one status error. The nested classes are the minimal
 * build item and toolchain types the generator is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.MakeBuilderService;
using Xunit;

namespace Tests.CoreServices
{
    [Collection("ATServiceProvider")]
    public class MakeFileBuilderTests : IDisposable
    {
        private readonly CoreHost host = new CoreHost();
        /// <summary>
        /// A new GUID for each test instance keeps runs from sharing or reusing a folder.
        /// </summary>
        private readonly string projectDir = Path.Combine(Path.GetTempPath(), "Blink-" + Guid.NewGuid().ToString("N"));

        public MakeFileBuilderTests()
        {
            Directory.CreateDirectory(Path.Combine(projectDir, "src"));
            // main.c reaches the header through src from the project folder, while led.c includes
            // it from beside itself and also pulls in the device headers.
            File.WriteAllText(Path.Combine(projectDir, "main.c"), "#include \"src/led.h\"\nint main(void) { for (;;) toggle(); }\n");
            File.WriteAllText(Path.Combine(projectDir, "src", "led.h"), "void toggle(void);\n");
            File.WriteAllText(Path.Combine(projectDir, "src", "led.c"), "#include <avr/io.h>\n#include \"led.h\"\nvoid toggle(void) { PORTB ^= 1; }\n");
        }

        public void Dispose()
        {
            host.Dispose();
            // The recursive delete also removes the Debug folder and everything make built there.
            Directory.Delete(projectDir, true);
        }

        // What the project's build task hands the service: its items, folders and settings.
        private AVRTaskInfo TaskInfo(params string[] content)
        {
            // Each spec is relative to projectDir and resolves to a full path through Item; the
            // src folder is listed in every case, and the Debug configuration is where the tests
            // expect the output and makefile.
            return new AVRTaskInfo
            {
                Project = "Blink",
                ProjectFile = "Blink.cproj",
                Directory = projectDir,
                Configuration = "Debug",
                Device = "ATmega328P",
                OutputFile = "Blink.elf",
                OutputType = "Executable",
                Language = Language.C,
                ContentList = content.Length == 0 ? null : content.Select(c => (ITaskItem)new Item(projectDir, c)).ToArray(),
                FolderList = new ITaskItem[] { new Item(projectDir, "src") },
                ReplaceableProjectProperties = new Dictionary<string, string>(),
            };
        }

        [Fact]
        public void AHeaderChangeRebuildsTheFileThatIncludesIt()
        {
            // The first build must succeed before any timestamps are changed.
            new MakeFileBuilderServiceImpl(null).GenerateMakeFile(new GccToolchain(), TaskInfo("main.c", "src/led.c", "src/led.h"));
            Assert.Equal(0, Make("all"));

            // The object is newer than its source, older than the header changed since.
            string led = Path.Combine(projectDir, "Debug", "src", "led.o");
            // Setting times by hand keeps the result independent of clock resolution after a fast
            // first build; since only the header is newer than led.o, a rebuild shows the
            // generated rules make led.o depend on led.h.
            File.SetLastWriteTimeUtc(Path.Combine(projectDir, "src", "led.c"), DateTime.UtcNow.AddHours(-2));
            File.SetLastWriteTimeUtc(led, DateTime.UtcNow.AddHours(-1));
            File.AppendAllText(Path.Combine(projectDir, "src", "led.h"), "void blink(void);\n");
            Assert.Equal(0, Make("all"));

            // A rebuilt object has a write time of now, while one left alone stays an hour old, so
            // ten minutes separates the two cases.
            Assert.True(File.GetLastWriteTimeUtc(led) > DateTime.UtcNow.AddMinutes(-10));
        }

        [Fact]
        public void AProjectWithNoSourcesFailsAndIsReported()
        {
            // The build task leaves an empty item list unset.
            var service = new MakeFileBuilderServiceImpl(null);
            // Generation must both throw and report exactly one status error; a second report or
            // none makes Single fail.
            Assert.Throws<MakeFileGenFailureException>(() => service.GenerateMakeFile(new GccToolchain(), TaskInfo()));
            Assert.Equal("Failed to Generate Make File", host.Errors.Single());
        }

        private int Make(string target)
        {
            // Runs whatever make is found on the PATH inside the Debug folder, with both streams
            // captured.
            var start = new ProcessStartInfo("make", target)
            {
                WorkingDirectory = Path.Combine(projectDir, "Debug"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var make = Process.Start(start))
            {
                // Both streams are drained before waiting, and printed so a failing build's
                // messages appear in the test output.
                string output = make.StandardOutput.ReadToEnd() + make.StandardError.ReadToEnd();
                make.WaitForExit();
                Console.WriteLine(output);
                // Zero means make succeeded.
                return make.ExitCode;
            }
        }

        /// <summary>
        /// A project item as the build hands it over: its spec relative to the project and its full path.
        /// </summary>
        private class Item : ITaskItem
        {
            private readonly string projectDir;

            public Item(string projectDir, string spec)
            {
                this.projectDir = projectDir;
                ItemSpec = spec;
            }

            public string ItemSpec { get; set; }
            public ICollection MetadataNames { get { return new string[0]; } }
            public int MetadataCount { get { return 0; } }

            public string GetMetadata(string metadataName)
            {
                // Only FullPath is answered, by joining projectDir with the spec, so "src/led.c"
                // gives projectDir/src/led.c; every other name yields an empty string and the
                // metadata setters below discard their input.
                return string.Equals(metadataName, "FullPath", StringComparison.OrdinalIgnoreCase) ? Path.Combine(projectDir, ItemSpec) : string.Empty;
            }

            public void SetMetadata(string metadataName, string metadataValue) { }
            public void RemoveMetadata(string metadataName) { }
            public void CopyMetadataTo(ITaskItem destinationItem) { }
            public IDictionary CloneCustomMetadata() { return new Hashtable(); }
            public override string ToString() { return ItemSpec; }
        }

        /// <summary>
        /// The GNU toolchain for 8-bit devices, as Debian installs it.
        /// </summary>
        private class GccToolchain : ToolchainComponentFactory, ICCompilerToolchain, IDeviceSupportInformation
        {
            /// <summary>
            /// Every tool points at a fixed absolute path, with one driver for compiling, linking
            /// and both assemblers; only .c sources occur in this project.
            /// </summary>
            public CCompilerToolInformation Compiler => CreateCCompilerInformation("/usr/bin/avr-gcc", new[] { ".c" }, ".o", "AVR/GNU C Compiler");
            public LinkerToolInformation Linker => CreateLinkerInformation("/usr/bin/avr-gcc", new[] { ".o" }, ".elf", "AVR/GNU Linker", "");
            public AssemblerToolInformation Assembler => CreateAssemblerInformation("/usr/bin/avr-gcc", new[] { ".s" }, ".o", "AVR/GNU Assembler", "");
            public PreprocessingAssemblerToolInformation PreprocessingAssembler => CreatePreprocessingAssemblerInformation("/usr/bin/avr-gcc", new[] { ".S" }, ".o", "AVR/GNU Preprocessing Assembler");
            public ArchiverToolInformation Archiver => CreateArchiverInformation("/usr/bin/avr-ar", new[] { ".o" }, ".a", "AVR/GNU Archiver", "lib");
            public ToolchainInfo Info => new ToolchainInfo("avrgcc", new Version(5, 4, 0), Platforms.NONE, Language.C, "AVR GCC", "avrgcc");

            /// <summary>
            /// The settings string is ignored; the device name is lowercased into the -mmcu flag
            /// for compiler and linker, so ATmega328P gives -mmcu=atmega328p, and only the compiler
            /// also gets -Os.
            /// </summary>
            public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
            {
                return new Options
                {
                    CCompiler = new CompilerFlags("-mmcu=" + deviceName.ToLowerInvariant() + " -Os"),
                    Linker = new LinkerFlags("-mmcu=" + deviceName.ToLowerInvariant()),
                };
            }

            /// <summary>
            /// The toolchain is its own device support provider: it accepts any device, reports no
            /// include files or libraries, and returns null for the remaining providers.
            /// </summary>
            public IDeviceSupportInformation GetDeviceSupportInformationProvider() => this;
            public string GetToolchainFriendlyDeviceName(string name) => name.ToLowerInvariant();
            public IEnumerable<string> GetIncludeFileNames(string deviceName) => new string[0];
            public bool IsSupported(string deviceName) => true;
            public IEnumerable<string> GetSupportedToolchainLibraries(string deviceName) => new string[0];
            public IBuildInformation GetBuildInformationProvider() => null;
            public IToolchainOptionsControlProvider GetToolchainOptionsControlProvider() => null;
            public void Setup(ToolchainPackage package) { }
            public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile) => null;
            public Dictionary<string, ulong> GetMemoryUsage(string outputFile) => null;
        }

        /// <summary>
        /// Options renders as an empty string, and only its compiler and linker flags carry command
        /// lines.
        /// </summary>
        private class Options : ProjectToolchainOptions
        {
            public override string ToString() => string.Empty;
        }

        private class CompilerFlags : CCompilerOptions
        {
            private readonly string commandLine;
            public CompilerFlags(string commandLine) { this.commandLine = commandLine; }
            /// <summary>
            /// Returns the command line fixed at construction.
            /// </summary>
            public override string CommandLine => commandLine;
        }

        private class LinkerFlags : LinkerOptions
        {
            private readonly string commandLine;
            public LinkerFlags(string commandLine) { this.commandLine = commandLine; }
            public override string CommandLine => commandLine;
        }
    }
}
