/*
 * Builds the environment the pack tests run in. PackHost points the PackRepoDir variable at a
 * fresh repository folder and copies chosen versions of the test pack into it. It then builds a
 * PackService from the pack manager factory's providers and registers it, with a Toolchains
 * instance, on a CoreHost. Disposing it restores the variable and deletes the folder. Toolchains
 * serves one XC8 C compiler for any toolchain name, and TestProject keeps a project in a temporary
 * folder, with a property table per configuration held in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.ObvaFen.PackManagerService;
using Tests.CoreServices;
using Tests.XC8;
using Toolchain.XC8ToolchainProvider;

namespace Tests.Packs
{
    /// <summary>
    /// The host the pack service runs in: the status service, and the pack service made as its
    /// package makes it, on a pack repository folder laid out from tests/Packs/Repository.
    /// </summary>
    internal sealed class PackHost : IDisposable
    {
        /// <summary>
        /// The repository folder the pack reader is pointed at through the PackRepoDir setting.
        /// </summary>
        public static readonly string Repository = Path.Combine(Path.GetTempPath(), "pack-repo-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The test packs deployed beside the test assembly under TestPacks; Install reads from
        /// here, and InstallShipped reads from its sibling packs folder.
        /// </summary>
        private static readonly string Source = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PackHost).Assembly.CodeBase).LocalPath), "TestPacks");

        private readonly CoreHost core = new CoreHost();
        /// <summary>
        /// Read during field initialization, before the constructor overwrites the variable, so
        /// Dispose can put back the value the process had.
        /// </summary>
        private readonly string previousSetting = Environment.GetEnvironmentVariable("PackRepoDir");

        public PackHost(params string[] packVersions)
        {
            // The variable is set before any pack service is built, so the managers created below
            // read this repository. The folder is one per process and shared by every PackHost, so
            // any leftover copy is wiped first.
            Environment.SetEnvironmentVariable("PackRepoDir", Repository);
            if (Directory.Exists(Repository))
            {
                Directory.Delete(Repository, true);
            }
            Directory.CreateDirectory(Repository);
            // The versions named here are on disk before the service is made; Install can add more
            // later, as the upgrade tests do.
            foreach (string version in packVersions)
            {
                Install(version);
            }

            // Both managers take their providers from the factory's shared Instance.
            var deviceManager = new Teltarex.VsIde.ObvaFen.PackManagerService.DeviceManager.DeviceManager(PackServiceFactory.Instance.PackDeviceProvider);
            var repoManager = new Teltarex.VsIde.ObvaFen.PackManagerService.PackRepoManager.PackRepoManager(PackServiceFactory.Instance.PackRepoProvider);
            PackService = new PackService(deviceManager, repoManager, new PackComponentInfoFinder());
            // Registered under their service types on the core host, for code that looks them up
            // there.
            core.Services.AddService(typeof(SPackService), PackService);
            core.Services.AddService(typeof(SToolchainService), new Toolchains());
        }

        public PackService PackService { get; }

        /// <summary>
        /// The device service, which lists its devices through the pack service.
        /// </summary>
        public void AddDeviceService()
        {
            // Added only on request, with null constructor arguments.
            core.Services.AddService(typeof(ObvaFen.Services.Device.SDeviceInfoService), new Teltarex.VsIde.AvrStudio.Services.DeviceService.DeviceInfoService(null, null));
        }

        public List<string> Errors => core.Errors;

        /// <summary>
        /// Installs a version of the test pack: its folder is copied into the repository.
        /// </summary>
        public void Install(string version)
        {
            string from = Path.Combine(Source, "Teltarex", "Test_DFP", version);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Substring(from.Length + 1) keeps the path below the version folder without its
                // leading separator: from …/Test_DFP/1.0.0 and the file …/1.0.0/atdf/ATtest2.atdf,
                // it gives atdf/ATtest2.atdf, placed under the same version in the repository.
                string to = Path.Combine(Repository, "Teltarex", "Test_DFP", version, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                // Files are copied without overwrite, so installing a version that is already
                // present throws.
                File.Copy(file, to);
            }
        }

        /// <summary>
        /// Installs the packs shipped with the program: their folders are copied into the repository.
        /// </summary>
        public void InstallShipped()
        {
            string shipped = Path.Combine(Path.GetDirectoryName(Source), "packs");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                // Here the separator is kept: file.Substring(shipped.Length) starts with it, so
                // plain concatenation onto Repository gives the matching path, for example
                // /Teltarex/Devices_DFP/… under Repository.
                Directory.CreateDirectory(Path.GetDirectoryName(Repository + file.Substring(shipped.Length)));
                File.Copy(file, Repository + file.Substring(shipped.Length));
            }
        }

        public void Dispose()
        {
            // The core host goes first, then the variable is restored and the repository deleted
            // with everything in it.
            core.Dispose();
            Environment.SetEnvironmentVariable("PackRepoDir", previousSetting);
            Directory.Delete(Repository, true);
        }
    }

    /// <summary>
    /// The toolchain service of the project's toolchain: the XC8 C compiler on its compiler stand-in.
    /// </summary>
    internal sealed class Toolchains : IToolchainService, SToolchainService
    {
        /// <summary>
        /// One compiler object per Toolchains instance, created by the XC8 factory for the
        /// project's toolchain name.
        /// </summary>
        private readonly ICCompilerToolchain compiler = (ICCompilerToolchain)new XC8ToolchainFactory(new XC8Host.Toolchains()).Create(TestProject.Toolchain);

        public IToolchainPackagesManager GetPackagesManager(string toolchainName) => new XC8Host.Toolchains();
        /// <summary>
        /// Every getter ignores the names passed in; C++ and assembler toolchains are null.
        /// </summary>
        public ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName) => compiler;
        public IToolchain GetDefaultToolchain(string toolchainName) => compiler;
        public ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName) => null;
        public IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName) => null;
        public IEnumerable<IToolchain> GetAllToolchains() => new IToolchain[] { compiler };
        public IToolchain GetToolchain(string toolchainName, string packageName) => compiler;
    }

    /// <summary>
    /// A C project in a folder of its own: files added to it are copied into its folder, and its
    /// properties are kept per configuration.
    /// </summary>
    internal sealed class TestProject : IProjectHandle, IDisposable
    {
        /// <summary>
        /// Keys join the property name and configuration with |, for example
        /// ToolchainSettings|Release; a property set without a configuration is stored under an
        /// empty one, as ProjectVersion| is.
        /// </summary>
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public TestProject(string deviceName)
        {
            DeviceName = deviceName;
            // Each project gets a new folder under the temp path, which Dispose deletes.
            ProjectFolder = Path.Combine(Path.GetTempPath(), "pack-project-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ProjectFolder);
            SetProperty("ProjectVersion", "7.0");
        }

        public string ProjectFolder { get; }
        public string Name => "Blinky";
        public string DeviceName { get; }
        public const string Toolchain = "com.norvador.xc8";

        public string ToolchainName => Toolchain;
        public Language Language => Language.C;
        public BuildOutputArtifactType ArtifactType => BuildOutputArtifactType.Executable;

        /// <summary>
        /// The file the component manager keeps its record in; the tests read recorded versions and
        /// component names from it.
        /// </summary>
        public string StoreFile => Path.Combine(ProjectFolder, "Blinky.componentinfo.xml");

        /// <summary>
        /// The copy lands at ProjectFolder/destination/&lt;source file name&gt;, or in the project
        /// folder itself when destination is null. Only source, destination and overwrite affect
        /// the result; link, buildSettings and metadata are ignored.
        /// </summary>
        public void AddFile(string source, string destination, bool link, string buildSettings, string metadata, bool overwrite)
        {
            string target = Path.Combine(ProjectFolder, destination ?? string.Empty, Path.GetFileName(source));
            // Nothing is copied when source already is the target; both paths are made full and
            // compared ordinally.
            if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.Ordinal))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // With overwrite false, an existing target makes File.Copy throw.
                File.Copy(source, target, overwrite);
            }
        }

        public void AddFile(string source, string destination, bool link, string buildSettings, string metadata) => AddFile(source, destination, link, buildSettings, metadata, false);
        public void AddFile(string source, string destination, bool link, string buildSettings) => AddFile(source, destination, link, buildSettings, null, false);
        public void AddFile(string source, string destination, bool link) => AddFile(source, destination, link, null, null, false);
        public void AddFile(string source, string destination) => AddFile(source, destination, false, null, null, false);

        /// <summary>
        /// Only the disk is touched, and only when delete is true: a file, or a whole folder, under
        /// the project folder is deleted, and a missing path is ignored.
        /// </summary>
        public void RemoveFile(string fileName, bool delete)
        {
            string path = Path.Combine(ProjectFolder, fileName);
            if (delete && File.Exists(path)) File.Delete(path);
            if (delete && Directory.Exists(path)) Directory.Delete(path, true);
        }

        public void RemoveFile(string fileName) => RemoveFile(fileName, false);
        public void OpenFile(string fileName) { }
        public IEnumerable<string> GetFiles() => Directory.GetFiles(ProjectFolder, "*", SearchOption.AllDirectories);
        public IEnumerable<string> GetAllFiles() => GetFiles();
        public IVsProject3 GetUnderlyingProject() => null;
        public IEnumerable<string> GetConfigNames() => new[] { "Debug", "Release" };

        public string GetProperty(string propertyName, string configName)
        {
            string value;
            // A missing key yields an empty string, never null; the tests use this to see a
            // removed property as empty.
            return properties.TryGetValue(propertyName + "|" + configName, out value) ? value : string.Empty;
        }

        public string GetProperty(string propertyName) => GetProperty(propertyName, string.Empty);
        public string GetPropertyUnevaluated(string propertyName, string configName) => GetProperty(propertyName, configName);
        public string GetPropertyUnevaluated(string propertyName) => GetProperty(propertyName);
        public void SetProperty(string name, string value, string configuration = null) => properties[name + "|" + (configuration ?? string.Empty)] = value;
        public void SetPropertyForAllConfiguration(string name, string value) { foreach (var c in GetConfigNames()) SetProperty(name, value, c); }
        /// <summary>
        /// The current configuration is always Debug.
        /// </summary>
        public void SetPropertyForCurrentConfiguration(string name, string value) => SetProperty(name, value, "Debug");

        public void Dispose()
        {
            Directory.Delete(ProjectFolder, true);
        }
    }
}
