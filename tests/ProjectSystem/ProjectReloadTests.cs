/*
 * Exercises loading, upgrading and opening AVR project files through CProjectNode. It also checks
 * which upgrader chain each file version gets, the refusal of a version above the latest one, and
 * the order in which gdb paths are chosen. Load and the object-file test swap the process-wide
 * ATServiceProvider for a Toolchains wrapper that answers toolchain and component-model requests
 * from a GccHost and passes every other request to the provider that was set before. Each
 * file-based test writes its project into a fresh temporary folder and deletes it afterwards. The
 * gdb test replaces the static GdbPathResolver.GdbPathGetter for its duration and sets it back to
 * null at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Microsoft.Build.Exceptions;
using Microsoft.VisualStudio.ComponentModelHost;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader;
using Xunit;

namespace Tests.ProjectSystem
{
    /// <summary>
    /// xUnit runs classes of one collection one after another, which keeps these tests from racing
    /// other classes that also set the shared ATServiceProvider.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class ProjectReloadTests
    {
        [Fact]
        public void AFileWithoutAVersionIsTakenThroughEveryUpgraderOnLoad()
        {
            // A GUID in "N" format gives a folder name with no dashes and no clash with leftovers
            // from earlier runs.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string file = Path.Combine(dir, "Blink.cproj");
            // The file has no ProjectVersion, so it is treated as older than every release.
            // OutputFile, the nested MemorySettings and the "Maximum (-g3)" debug level are
            // old-style values, and each assertion below checks what one upgrade step made of
            // them.
            File.WriteAllText(file, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup>" +
                "<avrdevice>ATtest1</avrdevice><Language>C</Language><ToolchainName>com.Teltarex.AVRGCC8</ToolchainName><OutputFile>blink.elf</OutputFile></PropertyGroup>" +
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \"><UsesExternalMakeFile>True</UsesExternalMakeFile><ToolchainSettings><AvrGcc>" +
                "<avrgcc.assembler.debugging.DebugLevel>Maximum (-g3)</avrgcc.assembler.debugging.DebugLevel></AvrGcc></ToolchainSettings>" +
                "<MemorySettings><MemorySettings><MemorySegment><Type>Flash</Type><Name>.boot</Name><Address>0x1000</Address></MemorySegment></MemorySettings></MemorySettings></PropertyGroup></Project>");
            // Loading runs the upgrade and writes the result back to the same path, so the file
            // read next is the upgraded one.
            Load(file, (node, packs) => Assert.Empty(packs.Errors));
            // Keying by local name ignores the MSBuild namespace, and Single() in the assertions
            // also checks that an element occurs exactly once.
            var saved = System.Xml.Linq.XDocument.Load(file).Descendants().ToLookup(e => e.Name.LocalName, e => e.Value);
            string[] files = Directory.GetFiles(dir).Select(Path.GetFileName).ToArray();
            // The folder is listed and deleted before any assertion runs, so a failing assertion
            // leaves nothing behind.
            Directory.Delete(dir, true);
            Assert.Equal("7.0", saved["ProjectVersion"].Single());
            // Beta 1 to 2: an output type; 5.0 to 5.1: a backup named after 5.0, the output file split, the
            // memory settings as linker options, the math library and a tool entry; 5.1 to 6.0: the
            // assembler's default debug level; 6.0 to 6.1: the math library by its new name and the
            // external makefile's targets; 6.2 to 7.0: the device's components and their properties.
            Assert.Equal("Executable", saved["OutputType"].Single());
            // The sort makes the comparison independent of the order in which Directory.GetFiles
            // returns names.
            Assert.Equal(new[] { "Blink.componentinfo.xml", "Blink.cproj", "Blink_5_0.cproj" }, files.OrderBy(f => f));
            // "blink.elf" is split at the extension into "blink" and ".elf", and the tool entry is
            // added with an empty value.
            Assert.Equal(new[] { "blink", ".elf", "" }, new[] { "OutputFileName", "OutputFileExtension", "avrtool" }.Select(n => saved[n].Single()));
            // Contains on a lookup tests for the key, so this checks that the old elements are
            // gone altogether and not just empty.
            Assert.False(saved.Contains("OutputFile") || saved.Contains("MemorySettings") || saved.Contains("UseGlobalToolchain"));
            // The Flash segment named .boot at 0x1000 is turned into the single "name=address"
            // value .boot=0x1000.
            Assert.Equal(".boot=0x1000", saved["avrgcc.linker.memorysettings.Flash"].Single());
            Assert.Equal("Default (-Wa,-g)", saved["avrgcc.assembler.debugging.DebugLevel"].Single());
            Assert.Equal("libm", saved["avrgcc.linker.libraries.Libraries"].Single());
            Assert.Equal("all", saved["BuildTarget"].Single());
            // No value in the source file gives 0x100, so this property comes from the upgrade
            // itself.
            Assert.Equal("0x100", saved["StartupStackSize"].Single());
        }

        [Fact]
        public void TurningTheExternalMakefileOffTakesTheOutputDirectoryBackFromTheCommonGroup()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string file = Path.Combine(dir, "Blink.cproj");
            // The file is already at version 7.0, so loading applies no upgrade. The Debug group
            // uses an external makefile in "sub" and sets its own OutputDirectory.
            File.WriteAllText(file, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup>" +
                "<ProjectVersion>7.0</ProjectVersion><avrdevice>ATtest1</avrdevice><Language>C</Language><ToolchainName>com.Teltarex.AVRGCC8.C</ToolchainName></PropertyGroup>" +
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \"><UsesExternalMakeFile>True</UsesExternalMakeFile><ExternalMakeFilePath>sub\\Makefile</ExternalMakeFilePath>" +
                "<OutputDirectory>$(MSBuildProjectDirectory)\\sub</OutputDirectory></PropertyGroup></Project>");
            // The try/finally removes the folder even when Load or the check throws.
            try
            {
                Load(file, (node, packs) =>
                {
                    // The check runs inside Load's callback, while the toolchain and pack hosts
                    // are still alive.
                    var debug = node.ConfigProvider.GetConfig("Debug").Properties;
                    debug.UsesExternalMakeFile = false;
                    Assert.False(debug.UsesExternalMakeFile);
                    // After the external makefile is turned off, the configuration reports an
                    // empty output directory instead of the "sub" path it had before.
                    Assert.Equal("", debug.OutputDirectory);
                });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Loads the project as the shell does, on the installed AVR GCC and the test pack's devices,
        /// and runs the check while they are in place.
        /// </summary>
        private static void Load(string file, Action<Teltarex.CProjectSystem.CProjectNode, Tests.Packs.PackHost> check)
        {
            // Both hosts are disposed when the using blocks end, so the check must finish all of
            // its work inside the callback.
            using (var gcc = new Tests.GccToolchains.GccHost())
            using (var packs = new Tests.Packs.PackHost("1.0.0"))
            {
                packs.AddDeviceService();
                // The wrapper takes the provider that is set now as its fallback, so services it
                // does not answer still resolve.
                ATServiceProvider.SetServiceProvider(new Toolchains(gcc, ATServiceProvider.GetServiceProvider()));
                Guid iid = Guid.Empty;
                int canceled;
                var node = new Teltarex.CProjectSystem.CProjectNode();
                // This is the COM-style load signature: no parent or flags, an empty interface id,
                // and a cancel flag that the test ignores.
                node.Load(file, null, null, 0, ref iid, out canceled);
                check(node, packs);
            }
        }

        /// <summary>
        /// The shell's component model with the toolchain providers' exports, the toolchain
        /// service on the installed AVR GCC (one package, the default one) and the studio events.
        /// </summary>
        internal sealed class Toolchains : IServiceProvider, IToolchainService, SToolchainService, IToolchainPackagesManager, IComponentModel, SComponentModel
        {
            /// <summary>
            /// The test host that supplies the MEF container, the one toolchain package and the
            /// toolchain lookups.
            /// </summary>
            private readonly Tests.GccToolchains.GccHost gcc;
            /// <summary>
            /// The fallback for every service type that this class does not answer itself.
            /// </summary>
            private readonly IServiceProvider host;
            /// <summary>
            /// One events instance serves every request for SStudioEventsService.
            /// </summary>
            private readonly Teltarex.EventsService.StudioEventsServiceImpl events = new Teltarex.EventsService.StudioEventsServiceImpl();

            public Toolchains(Tests.GccToolchains.GccHost gcc, IServiceProvider host)
            {
                this.gcc = gcc;
                this.host = host;
            }

            /// <summary>
            /// SToolchainService and SComponentModel resolve to this object, SStudioEventsService
            /// resolves to the events field, and every other type is passed on to the previous
            /// provider.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(SToolchainService) || serviceType == typeof(SComponentModel) ? this
                : serviceType == typeof(SStudioEventsService) ? events : host.GetService(serviceType);
            /// <summary>
            /// Every catalog, export and composition request is answered from the GccHost
            /// container, whatever catalog name is asked for.
            /// </summary>
            public ComposablePartCatalog DefaultCatalog => gcc.Container.Catalog;
            public ExportProvider DefaultExportProvider => gcc.Container;
            public ICompositionService DefaultCompositionService => gcc.Container;
            public ComposablePartCatalog GetCatalog(string catalogName) => gcc.Container.Catalog;
            public IEnumerable<T> GetExtensions<T>() where T : class => gcc.Container.GetExportedValues<T>();
            T IComponentModel.GetService<T>() => gcc.Container.GetExportedValue<T>();
            /// <summary>
            /// Every toolchain name gets this same object as its packages manager.
            /// </summary>
            public IToolchainPackagesManager GetPackagesManager(string toolchainName) => this;
            /// <summary>
            /// The single gcc.Package is the default, the result of every Find, and the only
            /// installed package.
            /// </summary>
            public ToolchainPackage DefaultPackage => gcc.Package;
            public ToolchainPackage Find(string packageName) => gcc.Package;
            public IEnumerable<ToolchainPackage> GetInstalledPackages() => new[] { gcc.Package };
            /// <summary>
            /// The package set is fixed, so every change request throws NotSupportedException.
            /// </summary>
            public void Add(ToolchainPackage package) => throw new NotSupportedException();
            public void Delete(string packageName) => throw new NotSupportedException();
            public void Modify(ToolchainPackage old, ToolchainPackage current) => throw new NotSupportedException();
            public void SetDefault(string packageName) => throw new NotSupportedException();
            /// <summary>
            /// Handlers are discarded and the event is never raised, because the package set never
            /// changes.
            /// </summary>
            public event EventHandler<PackageChangedEventArgs> ToolchainPackageChanged { add { } remove { } }
            /// <summary>
            /// Lookups ignore the package name and select only by toolchain name from the host.
            /// </summary>
            public ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName) => gcc.Toolchain<ICCompilerToolchain>(toolchainName);
            public ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName) => gcc.Toolchain<ICppCompilerToolchain>(toolchainName);
            public IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName) => gcc.Toolchain<IAssemblerToolchain>(toolchainName);
            public IEnumerable<IToolchain> GetAllToolchains() => throw new NotSupportedException();
            public IToolchain GetToolchain(string toolchainName, string packageName) => gcc.Toolchain<IToolchain>(toolchainName);
            public IToolchain GetDefaultToolchain(string toolchainName) => gcc.Toolchain<IToolchain>(toolchainName);
        }

        [Fact]
        public void AnObjectFileProjectOpensOnItsDeviceAndToolchain()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // An empty file is enough, because the object file only has to exist at the path the
            // creator is given.
            File.WriteAllText(Path.Combine(dir, "blink.elf"), "");
            using (var gcc = new Tests.GccToolchains.GccHost())
            using (var packs = new Tests.Packs.PackHost("1.0.0"))
            {
                packs.AddDeviceService();
                ATServiceProvider.SetServiceProvider(new Toolchains(gcc, ATServiceProvider.GetServiceProvider()));
                var creator = new Teltarex.VsIde.AvrStudio.Project.ObjProjects.ObjProjectsCreator(new Teltarex.VsIde.AvrStudio.Project.ObjProjects.CreationParameters
                {
                    ProjectName = "Blink", ProjectParentFolderLocation = dir, ObjectFilePath = Path.Combine(dir, "blink.elf"), AVRDeviceName = "ATtest1",
                }) { IAmFromIntegrationTest = true };
                // CreateObjProject returns the path of the project file it wrote, which is loaded
                // next.
                string file = creator.CreateObjProject();
                Guid iid = Guid.Empty;
                int canceled;
                var node = new Teltarex.CProjectSystem.CProjectNode();
                // The node is given a site before Load, which is not done in the Load helper.
                node.SetSite(new Tests.GccToolchains.GccHost.NoServices());
                node.Load(file, null, null, 0, ref iid, out canceled);

                Assert.Empty(packs.Errors);
                // The created project names the C flavour of the AVR GCC 8 toolchain.
                Assert.Equal("com.Teltarex.AVRGCC8.C", node.GetProjectProperty("ToolchainName"));
                Assert.NotNull(node.GetCurrentToolchain());
            }
            // The folder is deleted after both hosts have been disposed.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void EachOlderVersionIsUpgradedStepByStepToTheCurrentOne()
        {
            // Files before Beta2 (1.0, or no version at all) start with the Beta1 to Beta2 step.
            var steps = new[] { "1.0", "1.1", "5.0", "5.1", "6.0", "6.1", "6.2" };
            // Each starting version maps to the number of leading steps it skips. For example,
            // "5.0" skips 2, so its chain must start at 5.0 and run through 6.2. The empty version
            // and "1.0" both skip none.
            var skipped = new Dictionary<string, int> { { "", 0 }, { "1.0", 0 }, { "1.1", 1 }, { "5.0", 2 }, { "5.1", 3 }, { "6.0", 4 }, { "6.1", 5 }, { "6.2", 6 } };
            foreach (var version in skipped)
            {
                // The false flag is passed for every older version, while the latest version below
                // is checked with true.
                List<IProjectFileUpgrader> chain = AvrProjectUpgraderFactory.GetRequiredUpgraders(new AvrProjectVersion(version.Key), false).ToList();
                Assert.Equal(steps.Skip(version.Value), chain.Select(u => u.OldVersion.ToString()));
                // The version key is the failure message, so a broken case names its start
                // version.
                Assert.True(chain.Last().NewVersion == AvrProjectVersion.LatestProjectVersion, version.Key);
                // Only the first step of each chain asks for a backup, which matches the single
                // Blink_5_0.cproj backup made when a file with no version is loaded.
                Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, chain.Count - 1)), chain.Select(u => u.RequiresBackup));
            }
            // A file already at the latest version needs no upgrader.
            Assert.Empty(AvrProjectUpgraderFactory.GetRequiredUpgraders(AvrProjectVersion.LatestProjectVersion, true));
        }

        [Fact]
        public void AProjectFileNewerThanTheProgramIsRefusedOnLoad()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cproj");
            // 7.1 is one step above the latest version, 7.0.
            File.WriteAllText(file, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup>" +
                "<ProjectVersion>7.1</ProjectVersion><avrdevice>ATmega8</avrdevice></PropertyGroup></Project>");
            try
            {
                Guid iid = Guid.Empty;
                int canceled;
                // Load throws InvalidProjectFileException before any toolchain or pack host is
                // needed, so none is set up here.
                var error = Assert.Throws<InvalidProjectFileException>(() => new Teltarex.CProjectSystem.CProjectNode().Load(file, null, null, 0, ref iid, out canceled));
                Assert.Contains("Incorrect project version (7.1)", error.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheGdbOfTheGlobalOverrideWinsOverTheToolchainsUnlessTheProjectNamesItsOwn()
        {
            // The project tuple carries a path and "True", and it is both the getter's project
            // value and the argument passed in.
            var project = Tuple.Create(@"C:\proj\gdb.exe", "True", "", "");
            var getter = new Getter { Project = project, Global = Tuple.Create(@"C:\global\gdb.exe", "True", "", "") };
            GdbPathResolver.GdbPathGetter = getter;
            try
            {
                // When the project supplies its own path with "True", that tuple is returned
                // unchanged, even though a global override is set.
                Assert.Equal(project, GdbPathResolver.GetGdbEnvironment("com.Teltarex.AVRGCC8.C", "Native", Platforms.AVR8, project));
                var noProject = Tuple.Create("", "False", "", "");
                // A project with an empty path and "False" gives way to the global override.
                Assert.Equal(getter.Global, GdbPathResolver.GetGdbEnvironment("com.Teltarex.AVRGCC8.C", "Native", Platforms.AVR8, noProject));
                getter.Global = Tuple.Create(" ", "False", "", "");
                // A global path of only a space, with "False", falls through to the toolchain's
                // gdb, even with no toolchain name or flavour and the ARM platform.
                Assert.Equal(getter.Toolchain, GdbPathResolver.GetGdbEnvironment(null, null, Platforms.ARM, noProject));
            }
            finally
            {
                // The getter is static, so resetting it in finally keeps it from leaking into
                // other tests.
                GdbPathResolver.GdbPathGetter = null;
            }
        }

        /// <summary>
        /// Returns fixed tuples from each source. Global is a mutable field so a test can change it
        /// between calls.
        /// </summary>
        private sealed class Getter : IGdbPathGetter
        {
            public Tuple<string, string, string, string> Project;
            public Tuple<string, string, string, string> Global;
            public readonly Tuple<string, string, string, string> Toolchain = Tuple.Create(@"C:\flavour\bin\arm-none-eabi-gdb.exe", "false", "", "");

            public Tuple<string, string, string, string> GetGdbPathFromGlobalOverride() => Global;
            public Tuple<string, string, string, string> GetGdbPathFromToolChain() => Toolchain;
            public Tuple<string, string, string, string> GetGdbPathFromProject() => Project;
        }
    }
}
