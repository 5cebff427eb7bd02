/*
 * Shared base for the ARM GCC C and C++ toolchains. It works out where the tool executables live,
 * runs and caches tool version queries, and builds the providers for build information, device
 * support, navigation and memory usage. The parameterless constructor creates a "Native" package
 * at once from ToolBasePath. The locator constructor leaves the package null until Setup is
 * called, and members that read PackageInfo.BasePath need a package by then. Static state is
 * shared by every instance of both languages: a version cache keyed by full tool path, guarded by
 * a lock when written, and the first base path that GetDefaultIncludePaths sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using System.IO;
using System.Xml.Serialization;
using ObvaFen.Services;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
using ObvaFen.Extension;
namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain
{
    /// <summary>
    /// Implements <see cref="IToolchain" />
    /// </summary>
    public abstract class CompilerToolchainBase : IToolchain
    {
        /// <summary>
        /// Set by the parameterless constructor or by Setup. It stays null after the locator
        /// constructor until Setup runs.
        /// </summary>
        protected ToolchainPackage _package;
        internal IPackagesLocator _locator;
        /// <summary>
        /// Gets the info.
        /// </summary>
        /// <value>The info.</value>
        public abstract ToolchainInfo Info { get; }
        public abstract Version Version { get; }
        /// <summary>
        /// Gets the toolchain options control provider.
        /// </summary>
        /// <returns>IToolchainOptionsControlProvider.</returns>
        public abstract IToolchainOptionsControlProvider GetToolchainOptionsControlProvider();

        /// <summary>
        /// Maps a tool's full path to its parsed version. Entries are added under _lock and are
        /// never replaced or removed by this class.
        /// </summary>
        static IDictionary<string, Version> _gccVersionCache = new Dictionary<string, Version>();
        static object _lock = new Object();
        /// <summary>
        /// Holds the first non-empty package base path seen by GetDefaultIncludePaths and is never
        /// reset by this class.
        /// </summary>
        static string _toolchainbasepath = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="CompilerToolchainBase"/> class.
        /// </summary>
        protected CompilerToolchainBase()
        {
            // _package is still null while ToolBasePath is evaluated here, so the path always
            // comes from the first package the locator reports.
            _package = new ToolchainPackage("Native", ToolBasePath, true);
        }
        internal CompilerToolchainBase(IPackagesLocator locator)
        {
            // No package is created here, so Setup must supply one before PackageInfo.BasePath is
            // used.
            _locator = locator;
        }
        protected ToolchainPackage PackageInfo { get { return _package; } }
        public void Setup(ToolchainPackage package)
        {
            this._package = package;
        }
        /// <summary>
        /// Delegates to the metadata provider, which returns the directory of the enabled
        /// extension's content location, or the executing assembly's directory when the extension
        /// manager is unavailable.
        /// </summary>
        internal static string BaseDirectory
        {
            get
            {
                return ArmGccToolchainMetadataProvider.LocalPath();
            }
        }

        /// <summary>
        /// Creates an ARMGCCPackagesLocator lazily on first read if none has been assigned, so the
        /// fallback lookup always has a locator.
        /// </summary>
        internal IPackagesLocator Locator
        {
            get
            {
                if (_locator == null)
                {
                    _locator = new ARMGCCPackagesLocator();
                }
                return _locator;

            }
            set
            {
                _locator = value;
            }


        }
        /// <summary>
        /// Returns null until GetDefaultIncludePaths has run with a non-empty base path.
        /// </summary>
        internal static string ToolchainBasepath
        {
            get
            {
                return _toolchainbasepath;
            }
        }
        /// <summary>
        /// This returns the path to the folder which contains tool executables. 
        /// Falls back to the packages found by <see cref="ARMGCCPackagesLocator" />
        /// </summary>
        /// <value>The tool base path.</value>
        public string ToolBasePath
        {
            get
            {
                // A package with a null or empty base path falls through to the locator lookup.
                if (_package != null && !String.IsNullOrEmpty(_package.BasePath))
                    return _package.BasePath;

                // Always looks up the C toolchain id, even for the C++ toolchain. First() throws
                // InvalidOperationException if the locator returns no packages.
                return Locator.GetPackages("com.Teltarex.ARMGCC.C").First().BasePath;
            }
        }
        /// <summary>
        /// Gets Path of the tool with tool name
        /// </summary>
        /// <param name="toolName">Name of the tool</param>
        /// <returns>Path to the tool executable</returns>
        public string GetToolFullPath(string toolName)
        {
            // Returns an empty string when no package is set. It does not check whether the file
            // exists; for example, base "C:\tc\bin" and "arm-none-eabi-gcc.exe" give
            // "C:\tc\bin\arm-none-eabi-gcc.exe".
            if (PackageInfo == null)
            {
                return string.Empty;
            }
            return Path.Combine(PackageInfo.BasePath, toolName);
        }
        /// <summary>
        /// This method caches the version of the tool, if the version is already available in the
        /// cache then the version is returned, if not then the version is obtained and provided as the result as well as stored in the cache
        /// </summary>
        /// <param name="fullPathToTool">Full Path of the executable</param>
        /// <returns>Version of the executable</returns>
        protected Version GetVersion(string fullPathToTool)
        {
            // A cached version is used only while the tool file still exists at that path;
            // otherwise the tool is run again with "--version".
            Version version = GetVersionFromCache(fullPathToTool);
            if (version != null)
                return version;
            string returnString = ToolchainUtils.GetUtilityVersion(fullPathToTool, "--version");
            string verString = null;
            try
            {
                // Empty output, or an exception while extracting the version text, returns 0.0.0
                // before the cache step, so the next call runs the tool again.
                if (!string.IsNullOrEmpty(returnString))
                    verString = ToolchainUtilityHelper.GetVersionMatchedstring(returnString);
                else
                    return new Version("0.0.0");
            }
            catch (Exception)
            {
                return new Version("0.0.0");
            }

            Version ulongVersion = null;
            try
            {
                // Version needs two to four numeric parts. For example "9.3.1" parses to 9.3.1,
                // while "9" throws ArgumentException and becomes 0.0.0. A null string throws
                // ArgumentNullException, which the ArgumentException handler also catches.
                ulongVersion = new Version(verString);
            }
            catch (ArgumentException)
            {
                ulongVersion = new Version("0.0.0");
            }
            catch (FormatException)
            {
                ulongVersion = new Version("0.0.0");
            }
            catch (OverflowException)
            {
                ulongVersion = new Version("0.0.0");
            }
            // Parse failures reach this point as 0.0.0, so that value is cached for the path.
            AddVersionToCache(fullPathToTool, ulongVersion);
            return ulongVersion;
        }

        /// <summary>
        /// Keeps the first version stored for a path and ignores later adds for the same path.
        /// </summary>
        private static void AddVersionToCache(string fullPathToTool, Version ver)
        {
            lock (_lock)
            {
                if (!_gccVersionCache.ContainsKey(fullPathToTool))
                {
                    _gccVersionCache.Add(fullPathToTool, ver);
                }
            }
        }

        private static Version GetVersionFromCache(string fullPathToTool)
        {
            // If the tool file has been deleted, the cache is bypassed and GetVersion probes
            // again. The new result is returned, but the stored entry is not replaced.
            if (!_gccVersionCache.ContainsKey(fullPathToTool) || !File.Exists(fullPathToTool))
            {
                return null;
            }
            return _gccVersionCache[fullPathToTool];
        }
        /// <summary>
        /// Gets the version of the tool
        /// </summary>
        /// <param name="toolName">Name of the tool</param>
        /// <returns>Version of the tool</returns>
        public string GetToolVersion(string toolName)
        {
             // Reads the package base path directly, without the locator fallback that
             // ToolBasePath has.
             string basePath = PackageInfo.BasePath;
            
                string GCCVersion = string.Empty;

            // Only the gcc, as and ar executables are recognised; any other name returns an empty
            // string.
            switch (toolName)
            {
                case "arm-none-eabi-gcc.exe":
                    GCCVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "arm-none-eabi-gcc.exe"));
                    break;

                case "arm-none-eabi-as.exe":
                    GCCVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "arm-none-eabi-as.exe"));
                    break;

                case "arm-none-eabi-ar.exe":
                    GCCVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "arm-none-eabi-ar.exe"));
                    break;
            }
            return GCCVersion;

        }

        /// <summary>
        /// Uses ToolBasePath, including its locator fallback, together with the size executable
        /// name stored in the resources, to measure memory use for the output file.
        /// </summary>
        public Dictionary<string, ulong> GetMemoryUsage(string outputFile)
        {
            string basePath = ToolBasePath;
            string toolsizeExecutable = Resources.SizeExecutable;
            //calling toolchain utilities Common layer API for Memory statistics usage point of view
            return OutputFileSize.GetMemoryUsage(outputFile, basePath, toolsizeExecutable);
        }

        public IBuildInformation GetBuildInformationProvider()
        {
            // The build information is tied to the package base path and to the language reported
            // by the subclass's Info.
            return new ToolchainHelper.Gcc.ArmGccBuildInformation(PackageInfo.BasePath, Info.Language);
        }

        public IDeviceSupportInformation GetDeviceSupportInformationProvider()
        {
            // Device support information is built from the same base path and the platform
            // reported by Info.
            return new ToolchainHelper.ArmDeviceSupportInformation(PackageInfo.BasePath, Info.Platform);
        }

        public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile)
        {
            return new NavigationView.ArmGccNavigationView() 
            { OutputDirectory = outputDirectory,
              OutputFile = outputFile, 
              OutputType = outputType
            };
        }
        protected string FlavouredToolBasePath(string flavourName)
        {
            return _package.BasePath;
        }
        /// <summary>
        /// Returns the first subdirectory that is enumerated; if there are several, which one comes
        /// first depends on the file system. A missing directory or one with no subdirectories
        /// gives an empty string.
        /// </summary>
        internal string GetVersionDir(string libDir)
        {
            if (!Directory.Exists(libDir))
            {
                return string.Empty;
            }
            string verDir = Directory.EnumerateDirectories(libDir).FirstOrDefault();
            if (!string.IsNullOrEmpty(verDir))
            {
                return verDir;
            }
            return string.Empty;
        }
        /// <summary>
        /// Builds the toolchain's default header directories from the parent of the package base
        /// path. For base "C:/tc/bin/", the parent is "C:\tc", which gives
        /// "C:\tc\arm-none-eabi\include" plus "include" and "include-fixed" under the first version
        /// folder in "C:\tc\lib\gcc\arm-none-eabi". Missing paths are reported but still returned.
        /// Any exception returns a single empty string instead of a list.
        /// </summary>
        internal virtual IList<string> GetDefaultIncludePaths(string deviceName)
        {
            try
            {
                List<string> lsitOfIncludePaths = new List<string>();
                string baseDir = PackageInfo.BasePath;
                if (string.IsNullOrEmpty(_toolchainbasepath))
                {
                    _toolchainbasepath = baseDir;
                }
                // Trimming the trailing separator matters here: GetDirectoryName("C:\tc\bin\")
                // returns "C:\tc\bin" itself, not its parent.
                baseDir = baseDir.Replace("/", "\\");
                if (baseDir.EndsWith("\\"))
                {
                    baseDir = baseDir.Remove(baseDir.Length - 1, 1);
                }
                var parent = Path.GetDirectoryName(baseDir);
                // Path.GetDirectoryName returns null for a root path; in that case no paths are
                // added and an empty list is returned.
                if (parent != null)
                {


                    string tc_include = Path.Combine(parent, @"arm-none-eabi\include");
                    lsitOfIncludePaths.Add(tc_include);
                    //Allow the GCC include to enable to use tool chain header files.
                    string libDevSupportDir = Path.Combine(parent, @"lib\gcc\arm-none-eabi");
                    //Version directory is dynamically changing based on toolchain, hence added below logic
                    string libVersionDir = GetVersionDir(libDevSupportDir);
                    // If no version directory was found, libVersionDir is empty. Path.Combine then
                    // yields the relative paths "include" and "include-fixed", which are usually
                    // reported below as not found.
                    lsitOfIncludePaths.AddRange(new string[] {
                                
                                Path.Combine( libVersionDir, "include"),
                                Path.Combine( libVersionDir,"include-fixed")
                    });
                }
                lsitOfIncludePaths.ForEach(new Action<string>((path) =>
                      {
                          // A path counts as present if it exists as either a file or a directory;
                          // a missing one is reported as an error status but is not removed from
                          // the list.
                          if (!File.Exists(path) && !Directory.Exists(path))
                          {

                              ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Error,
                                  "Include Path not found : " + path.ToString()));
                          }
                      }));
                return lsitOfIncludePaths;
            }
            catch (Exception)
            {

            }
            // Reached only when an exception was caught above; callers get one empty entry rather
            // than a list of paths.
            return new string[] { string.Empty };

        }
    }
}
