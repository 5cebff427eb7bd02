using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Project.Gcc;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain
{
    /// <summary>
    /// Implements <see cref="IToolchain" /> for the AVR GCC toolchains: package, tool paths and
    /// the cached compiler version.
    /// </summary>
    public abstract class ToolchainBase : ToolchainComponentFactory, IToolchain
    {
        static readonly IDictionary<string, Version> _gccVersionCache = new Dictionary<string, Version>();
        static readonly object _lock = new object();
        static string _toolchainbasepath;

        private ToolchainPackage _package;

        public abstract ToolchainInfo Info { get; }

        public abstract IToolchainOptionsControlProvider GetToolchainOptionsControlProvider();

        public abstract IBuildInformation GetBuildInformationProvider();

        public abstract IDeviceSupportInformation GetDeviceSupportInformationProvider();

        public abstract Dictionary<string, ulong> GetMemoryUsage(string outputFile);

        /// <summary>
        /// Name of the target folder under the toolchain root ("avr", "avr32").
        /// </summary>
        internal abstract string CompilerEquivalentPath { get; }

        /// <summary>
        /// The package Setup gave, else the "Native" package the locator finds first.
        /// </summary>
        public ToolchainPackage PackageInfo
        {
            get { return _package ?? (_package = new ToolchainPackage("Native", ToolBasePath, true)); }
        }

        /// <summary>
        /// Base path of the first toolchain that gave its default include paths.
        /// </summary>
        internal static string ToolchainBasepath
        {
            get { return _toolchainbasepath; }
        }

        /// <summary>
        /// Base path of the first package located for this toolchain's target.
        /// </summary>
        protected string ToolBasePath
        {
            get
            {
                string toolchainName = CompilerEquivalentPath == "avr32" ? ToolchainNames.AvrGcc32BitC : ToolchainNames.AvrGcc8BitC;
                return new AVRGCCPackagesLocator().GetPackages(toolchainName).First().BasePath;
            }
        }

        public void Setup(ToolchainPackage package)
        {
            _package = package;
        }

        public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile)
        {
            return new AvrGccNavigationView
            {
                OutputDirectory = outputDirectory,
                OutputType = outputType,
                OutputFile = outputFile
            };
        }

        protected string GetToolFullPath(string toolName)
        {
            return Path.Combine(PackageInfo.BasePath, toolName);
        }

        /// <summary>
        /// The compiler version from "--version", cached per executable while it exists.
        /// </summary>
        protected static Version GetVersion(string fullPathToTool)
        {
            lock (_lock)
            {
                Version version;
                if (_gccVersionCache.TryGetValue(fullPathToTool, out version) && File.Exists(fullPathToTool))
                {
                    return version;
                }
            }

            string output = ToolchainUtils.GetUtilityVersion(fullPathToTool, "--version");
            if (string.IsNullOrEmpty(output))
            {
                return new Version();
            }

            Version ver = ToolchainUtilityHelper.GetVersion(output);
            lock (_lock)
            {
                _gccVersionCache[fullPathToTool] = ver;
            }
            return ver;
        }

        /// <summary>
        /// The toolchain's own headers: &lt;root&gt;\&lt;target&gt;\include and the GCC version's
        /// include and include-fixed folders.
        /// </summary>
        internal virtual IList<string> GetDefaultIncludePaths(string deviceName)
        {
            var includePaths = new List<string>();
            string baseDir = PackageInfo.BasePath;
            if (string.IsNullOrEmpty(baseDir))
            {
                return includePaths;
            }
            if (string.IsNullOrEmpty(_toolchainbasepath))
            {
                _toolchainbasepath = baseDir;
            }

            string parent = Path.GetDirectoryName(baseDir.TrimEnd('\\', '/'));
            if (parent != null)
            {
                includePaths.Add(Path.Combine(parent, CompilerEquivalentPath, "include"));
                string libDir = Path.Combine(parent, "lib", "gcc", CompilerEquivalentPath);
                string versionDir = Directory.Exists(libDir) ? Directory.EnumerateDirectories(libDir).FirstOrDefault() ?? string.Empty : string.Empty;
                includePaths.Add(Path.Combine(versionDir, "include"));
                includePaths.Add(Path.Combine(versionDir, "include-fixed"));
            }
            return includePaths;
        }
    }
}
