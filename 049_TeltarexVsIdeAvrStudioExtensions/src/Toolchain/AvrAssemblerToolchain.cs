using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.NavigationView;
using ObvaFen.Library.Toolchain;
using ToolchainSettings = ObvaFen.Extensibility.Toolchain.AssemblerToolchainOptions;

namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Toolchain
{    
	/// <summary>
	/// This is the class that contains all the information that ObvaFen will
	/// need to use the toolchain.
	/// </summary>
	public class AvrAssemblerToolchain : ToolchainComponentFactory, IAssemblerToolchain
	{
		#region Private Fields
        private ToolchainPackage _toolchainPackage;
		#endregion

		/// <summary>
		/// Starts with a "Native" package; Setup can later swap in the package the host selects.
		/// </summary>
		public AvrAssemblerToolchain()
		{
            _toolchainPackage	= new ToolchainPackage("Native", ToolBasePath, true);
		}

        /// <summary>
        /// Queries the locator on every read; falls back to this assembly's CodeBase, which is a
        /// URI rather than a plain path.
        /// </summary>
        protected string ToolBasePath
        {
            get
            {
				ASMPackagesLocator asmpackageslocator = new ASMPackagesLocator();
				IEnumerable<ToolchainPackage> _pkglist = asmpackageslocator.GetPackages(ToolchainHelper.ToolchainNames.AvrAssembler);

				if (_pkglist.Any())
					return _pkglist.First().BasePath;
				else
					return System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            }
        }
		public string BaseDirectory
        {
			get
            {
                return LocalPath.AssemblerToolchain;
            }
        }
		/// <summary>
		/// Always returns an empty dictionary; no memory usage is reported.
		/// </summary>
		public Dictionary<string, ulong> GetMemoryUsage(string outputFile)
		{
			return new Dictionary<string, ulong>();
		}

		/// <summary>
		/// Setup the toolchain's package manager so that if the package changes
		/// we return the correct path.
		/// </summary>
		public void Setup(ToolchainPackage package)
		{
            // Later tool paths, the version and device support all follow this package.
            _toolchainPackage = package;
		}


		/// <summary>
		/// Gets info describing this toolchain
		/// </summary>
		public ToolchainInfo Info
		{
			get
            {
                return new ToolchainInfo (ToolchainNames.AvrAssembler, this.Version, Platforms.AVR8, Language.ASSEMBLY, "AVR Assembler", "AVRASM");
            }
		}

		#region ITool implementation

		/// <summary>
		/// Resolved from the current package each read, so it changes after Setup.
		/// </summary>
		private Version Version	{ get { return GetVersion(GetToolFullPath("avrasm2.exe")); } }

		public ToolchainPackage PackageInfo
		{
            get {
                return _toolchainPackage;
            }
		}
		#endregion

		#region IToolchain implementation

		/// <summary>
		/// Gets an object that can provide information on supported devices
		/// </summary>
		public IDeviceSupportInformation GetDeviceSupportInformationProvider()
		{
			return new AvrAssemblerDeviceSupportInformation(_toolchainPackage.Name);
		}

		  /// <summary>
		/// Gets an object that can provide information for this toolchain's
		/// build activities
		/// </summary>
		public IBuildInformation GetBuildInformationProvider()
		{
			return new AvrAssemblerBuildInformation();
		}

		/// <summary>
		/// Gets an object that can provide instance data for the configured
		/// toolchain options control
		/// </summary>
		public IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
		{
			return new ToolchainOptionsControlProvider()
			{
				TemplateProvider = new AvrAssemblerToolchainOptionsXmlTemplateProvider(),
				HelpF1Keyword = Resource.HelpF1Keyword
			};
        }

		/// <summary>
		/// Gets an object that can provide information to the navigation view of ObvaFen's output window
		/// </summary>
		public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile)
		{
			return new AvrAssemblerNavigationView(outputDirectory, outputFile, outputType);
		}
		#endregion

		/// <summary>
		/// Returns information on what output files the compiler will generate
		/// for each source file given in the project
		/// </summary>
		public AssemblerToolInformation Assembler
		{
			get { return ToolchainComponentFactory.CreateAssemblerInformation(GetToolFullPath("avrasm2.exe"), new List<string> { ".asm", ".inc" }, ".obj", "Nordic Assembler", string.Empty); }
		}

		/// <summary>
		/// Helper function to get the path for a tool executable
		/// </summary>
		protected string GetToolFullPath(string toolName)
		{
			// Relative to the current package's base path, e.g. base "C:\X\avrassembler" gives
			// "C:\X\avrassembler\avrasm2.exe".
			return Path.Combine(PackageInfo.BasePath, toolName);
		}

		/// <summary>
		/// Gets the version of the command line compiler
		/// </summary>
		/// <param name="toolNameWithPath">Full path to the executable for which to return the version.</param>
		private static Version GetVersion(string toolNameWithPath)
		{
            // A cached version is used only while the executable still exists at that path.
            Version verFromCache = GetVersionFromCache(toolNameWithPath);
            if (null != verFromCache)
            {
                return verFromCache;
            }

			string output = global::ObvaFen.Library.Toolchain.ToolchainUtils.GetUtilityVersion(toolNameWithPath, "-v");

			if (!string.IsNullOrEmpty(output))
			{
				// Split keeps captured groups, so index 0 is any leading text, 1 the banner prefix
				// and 2 the version, e.g. "2.1.57".
				Regex regex = new Regex(@"(AVRASM: AVR macro assembler )([\d\.]*\d)");
				string[] versionstring = regex.Split(output);

				// If the output lacks the banner, the array has fewer than three entries and the
				// default version below is returned.
				if (versionstring.Length > 2)
				{
					Version ver = new Version(versionstring[2]);

					AddVersionToCache(toolNameWithPath, ver);
					return ver;
				}
			}
			
			// An empty or missing output yields version 0.0 and is not cached, so the tool is
			// queried again next time.
			return new Version();
		}

		#region Compiler Version Caching functions
		/* Compiler Version Caching functions */
        static IDictionary<string, Version> _assemblerVersionCache = new Dictionary<string, Version>();
        static object _lock = new object();

        /// <summary>
        /// Reads without taking the lock; only writes are serialised.
        /// </summary>
        private static Version GetVersionFromCache(string fullPathToTool)
        {
            if (!_assemblerVersionCache.ContainsKey(fullPathToTool) ||
                !File.Exists(fullPathToTool))
                return null;

            return _assemblerVersionCache[fullPathToTool];
        }
        private static void AddVersionToCache(string fullPathToTool, Version ver)
        {
            lock (_lock)
            {
                // The first version stored for a path wins; later results do not overwrite it.
                if (!_assemblerVersionCache.ContainsKey(fullPathToTool))
                {
                    _assemblerVersionCache.Add(fullPathToTool, ver);
                }
            }
        }
		#endregion

		public ToolchainSettings CreateAssemblerToolchainOptions(string assemblerOptions, string deviceName)
        {
			return AssemblerToolchainSettingsHelper.GetAsToolchainSettings(assemblerOptions, deviceName, _toolchainPackage);
		}


		/// <summary>
		/// Returns an empty string when the service, manager or named package is unavailable.
		/// </summary>
		protected string FlavouredToolBasePath(string flavourName)
		{
			string toolBasePath = string.Empty;
			var tc = ATServiceProvider.ToolchainService;
			if (tc != null)
			{
				var pkgMgr = tc.GetPackagesManager(this.Info.Name);
				if (pkgMgr != null)
				{
					var pkg = pkgMgr.Find(flavourName);
					if (pkg != null)
					{
						toolBasePath = pkg.BasePath;
					}
				}
			}

			return toolBasePath;
		}


		public List<string> IoHeaderFolderNames
		{
			get
			{
				return new List<string>();
			}
		}
	}
}
