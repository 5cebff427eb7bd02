/*
 * Finds the assembler toolchain packages among the enabled Visual Studio extensions and caches
 * them in a static list that every instance shares. Each constructor call refreshes the static
 * extension manager. Once the list is non-empty, later calls return it unchanged, whatever name is
 * passed.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Toolchain
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.VisualStudio.ExtensionManager;
	using Microsoft.VisualStudio.Shell;
	using global::ObvaFen.Extensibility.Toolchain;
using System.IO;
using System.Reflection;

	internal class ASMPackagesLocator
	{
		private static IVsExtensionManager _extnMgr;

		public ASMPackagesLocator()
		{
			_extnMgr = Package.GetGlobalService(typeof(SVsExtensionManager)) as IVsExtensionManager;
		}

		private static List<ToolchainPackage> _packagelist;

		public IEnumerable<ToolchainPackage> GetPackages(string toolchainName)
		{
			// A cached non-empty list is returned before toolchainName is looked at, so a second
			// name gets the first name's packages.
			if (null != _packagelist && _packagelist.Any())
			{
				return _packagelist;
			}

			_packagelist = new List<ToolchainPackage>();
            // This returns an empty list, and the same happens below when toolchainName is null,
            // so a later call searches again.
            if (null == _extnMgr)
				return _packagelist;

			IEnumerable<IInstalledExtension> toolchain_Extensions = null;
			if (null != toolchainName)
			{
				toolchain_Extensions = _extnMgr.GetEnabledExtensions(toolchainName);
			}
			else
			{
				return _packagelist;
			}

			if (null != toolchain_Extensions && toolchain_Extensions.Any())
			{
                foreach (var extn in toolchain_Extensions)
                {
					// An extension with no "ToolchainType" content keeps the name "Native".
					// Otherwise the RelativePath of the first such entry names the flavour.
					string bin_name="Native";
					foreach (var content in extn.Content)
					{
						if (content.ContentTypeName != "ToolchainType")
							continue;

						bin_name = content.RelativePath;
						break;						
					}
					string extnPath = Path.Combine(extn.InstallPath, "avrassembler");
					
					// "Native" goes at the end and named flavours go to the front. For example, a
					// Native extension followed by flavour X gives [X, Native].
					if ("Native" == bin_name)
						_packagelist.Add(new ToolchainPackage(bin_name, extnPath, true));
					else
						_packagelist.Insert(0, new ToolchainPackage(bin_name, extnPath, true));
                }
			}

			// When no extension matched, one "Native" package is added from the avrassembler
			// folder next to this assembly, or from the AVRSTUDIO_EXE_PATH tree if that folder is
			// missing.
			if (null != _packagelist && _packagelist.Count <= 0)
			{
				string VSIX_fullextnPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "avrassembler");
				if (Directory.Exists(VSIX_fullextnPath) == false)
				{
					//Debug path...
					VSIX_fullextnPath = Path.Combine(Environment.GetEnvironmentVariable("AVRSTUDIO_EXE_PATH"), "toolchain", "avr8", "avrassembler");					
				}
				string bin_name_VSIX = "Native";
				_packagelist.Add(new ToolchainPackage(bin_name_VSIX, VSIX_fullextnPath, true));

			}
			return _packagelist;
		}
	}
}
