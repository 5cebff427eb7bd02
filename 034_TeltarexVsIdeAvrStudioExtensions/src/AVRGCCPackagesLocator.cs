namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using ToolchainHelper;
	using global::ObvaFen.Extensibility.Toolchain;
	using Microsoft.VisualStudio.ExtensionManager;
	using Microsoft.VisualStudio.Shell;
	using global::ObvaFen.Library.Toolchain;

	/// <summary>
	/// AVRGCC Toolchains Locator
	/// </summary>
	internal class AVRGCCPackagesLocator
	{

		/// <summary>
		/// This Object Holds the PacakgesList. Since AVR GCC Toolchain is a special toolchain 
		/// in AVR Studio , we need to create AVR GCC Packages And Pass to Teltarex Studio.
		/// </summary>
		private static IVsExtensionManager _extnMgr;
		/// <summary>
		/// These lists are static and built once, so packages installed later are not seen until
		/// ClearList runs. They are shared by every locator instance.
		/// </summary>
		private static List<ToolchainPackage> _bit8PkgList;
		private static List<ToolchainPackage> _bit32PkgList;
		
		/// <summary>
		/// Constructs package locator
		/// </summary>
		public AVRGCCPackagesLocator()
		{
			this.getPackages = GetExtensionPackage;
		}

		/// <summary>
		/// For testing use
		/// </summary>
		internal void ClearList()
		{
			_bit32PkgList = null;
			_bit8PkgList = null;
		}
		
		/// <summary>
		/// Lets callers supply the (name, install path) source in place of the extension manager.
		/// </summary>
		internal AVRGCCPackagesLocator(Func<string, IEnumerable<Tuple<string, string>>> getPackageList)
		{
			getPackages = getPackageList;
		}

		/// <summary>
		/// Package gets created at the run time , So we will call This method to create packages.
		/// </summary>
		/// <param name="toolchainName">Toolchain name</param>
		/// <returns>List of toolchain packages</returns>
		private IEnumerable<ToolchainPackage> CreatePkgList(string toolchainName)
		{
			// Each source entry becomes a package rooted at <installPath>\avr8-gnu-toolchain\bin
			// or avr32. "Native" is appended and the others are inserted at the front, so the
			// extension packages come before Native.
			var toolchainpkgList = new List<ToolchainPackage>();
			var pkgList = getPackages(toolchainName);
			if(pkgList.Any())
			{
				// Assuming that there may be different packages for the different versions
				// of the AVR 8 bit and 32 bit GCC toolchains. The paths are different for each version of the GCC
				// toolchains and thus they need different packages. The criterion
				// to create new toolchain package is the availability of the extension
				// to some of the toolchains.
				foreach (var toolchainPackage  in pkgList)
				{
					string avrtoolChainPath = null;
					switch (toolchainName)
					{
						case "com.Teltarex.AVRGCC8.C":
						case "com.Teltarex.AVRGCC8.CPP":
						case "com.Teltarex.AVRGCC8":
							avrtoolChainPath = Path.Combine(toolchainPackage.Item2, "avr8-gnu-toolchain", "bin");
							break;
						case "com.Teltarex.AVRGCC32.C":
						case "com.Teltarex.AVRGCC32.CPP":
						case "com.Teltarex.AVRGCC32":
							avrtoolChainPath = Path.Combine(toolchainPackage.Item2, "avr32-gnu-toolchain", "bin");
							break;
						// An unknown toolchain name leaves the path null, and the package is still
						// added.
						default:
							break;
					}

					if ("Native" == toolchainPackage.Item1)
					{
						toolchainpkgList.Add(new ToolchainPackage(toolchainPackage.Item1, avrtoolChainPath, true));
					}
					else
					{
						toolchainpkgList.Insert(0, new ToolchainPackage(toolchainPackage.Item1, avrtoolChainPath, true));
					}
				}
			}
			else if( toolchainName == "com.Teltarex.AVRGCC8.C" || toolchainName == "com.Teltarex.AVRGCC8.CPP" ||
					toolchainName == "com.Teltarex.AVRGCC8")
			{
				// Attempting to use built-in toolchains if any.
				var avrtoolChainPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				                                    "avr8-gnu-toolchain", "bin");
				if(!Directory.Exists(avrtoolChainPath))
				{
					//in case of setup command line
					var installationPath = Environment.GetEnvironmentVariable("AVRSTUDIO_EXE_PATH");
					// Falls back to AVRSTUDIO_EXE_PATH. If that is unset, Path.Combine throws on
					// the null.
					avrtoolChainPath = Path.Combine(installationPath, "toolchain", "avr8", "avr8-gnu-toolchain", "bin");
				}
               
				string defaultPkgName = "Native";
				toolchainpkgList.Add(new ToolchainPackage(defaultPkgName, avrtoolChainPath, true));
			}
			else if(toolchainName == "com.Teltarex.AVRGCC32.C" || toolchainName == "com.Teltarex.AVRGCC32.CPP" 
				|| toolchainName == "com.Teltarex.AVRGCC32")
			{
				// Attempting to use built-in toolchains if any.
				var avrtoolChainPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
					"avr32-gnu-toolchain", "bin");
				if(!Directory.Exists(avrtoolChainPath))
				{
					//in case of setup command line
					var installationPath = Environment.GetEnvironmentVariable("AVRSTUDIO_EXE_PATH");
					avrtoolChainPath = Path.Combine(installationPath, "toolchain", "avr32", "avr32-gnu-toolchain", "bin");
				}

				string defaultPkgName = "Native";
				toolchainpkgList.Add(new ToolchainPackage(defaultPkgName, avrtoolChainPath, true));
			}
			return toolchainpkgList;				
		}

		/// <summary>
		/// Gets a list of toolchain packages for the speicif toolchain
		/// </summary>
		/// <param name="toolchainName">Toolchain name</param>
		/// <returns>List of toolchain packages</returns>
		public IEnumerable<ToolchainPackage> GetPackages(string toolchainName)
		{
			if (string.IsNullOrEmpty(toolchainName))
			{
				throw new ArgumentException(toolchainName);
			}
            
			// C and C++ share one cached list per bit width. It is always built under the bare
			// AVRGCC8/AVRGCC32 name, so extensions are queried by that name.
			switch (toolchainName)
			{
				case "com.Teltarex.AVRGCC8.C":
				case "com.Teltarex.AVRGCC8.CPP":

					if(_bit8PkgList == null)
						_bit8PkgList = (List<ToolchainPackage>) CreatePkgList("com.Teltarex.AVRGCC8");
					
					return _bit8PkgList;

				case "com.Teltarex.AVRGCC32.C":
				case "com.Teltarex.AVRGCC32.CPP":
					if(_bit32PkgList == null)
						_bit32PkgList = (List<ToolchainPackage>) CreatePkgList("com.Teltarex.AVRGCC32");

					return _bit32PkgList;
				default:
					// Unknown names give an empty list rather than null.
					return Enumerable.Empty<ToolchainPackage>();
			}
		}

		/// <summary>
		/// This methods queries for extension and Its installed directory.
		/// </summary>
		/// <param name="toolchainName">Toolchain name</param>
		/// <returns>Pairs of package name and install path</returns>
		/// <exception cref="Exception">The extension manager is not available.</exception>
		#pragma warning disable 1591
		private IEnumerable<Tuple<string, string>> GetExtensionPackage(string toolchainName)
		{
			//checking for the extensions.....
			//Get the installed Extension Manager service using package.GetGlobalService(typeof(SVsExtensionManager))
			_extnMgr = Package.GetGlobalService(typeof(SVsExtensionManager)) as IVsExtensionManager;
			if (_extnMgr == null)
			{
				// This throws from inside the iterator, so the error only appears once the result
				// is enumerated.
				throw new Exception("Extension Manager Object returns null");
			}
			IEnumerable<IInstalledExtension> extenstions = null;

			// Get all installed and enabled extensions.
			if (toolchainName != null)
			{
				extenstions = _extnMgr.GetEnabledExtensions(toolchainName);
			}

			foreach (IInstalledExtension extenstion in extenstions)
			{
				// The name comes from each "ToolchainType" content item's RelativePath. An
				// extension with several such items yields one tuple for each.
				var name = "Native";

				//Get a enumeration containing the meta information of the specified content type
				foreach (IExtensionContent content in extenstion.Content)
				{
					if (content.ContentTypeName == "ToolchainType")
					{
						name = content.RelativePath;

						// Get the installed path of the extenstion
						yield return Tuple.Create(name, extenstion.InstallPath);
					}
				}
			}
		}

		/// <summary>
		/// Extension package getter member
		/// </summary>
		private Func<string, IEnumerable<Tuple<string, string>>> getPackages;

		#pragma warning restore 1591
	}
}
