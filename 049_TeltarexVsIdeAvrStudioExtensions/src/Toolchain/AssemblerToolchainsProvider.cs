/*
 * MEF-exported factory for the assembly language. Create hands out one static
 * AvrAssemblerToolchain for the single supported name. GetPackagesManager asks the locator for
 * packages on every call and caches one package manager per toolchain name. It rebuilds that
 * manager when any located package is missing from the cached one or differs from it. It then
 * picks a default, preferring "Native" and otherwise the first listed package.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections;

using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Toolchain
{
	[Export(typeof(IToolchainFactory))]
	[SupportedLanguages(Language.ASSEMBLY)]
	public class AssemblerToolchainsProvider : IToolchainFactory
	{
		private static readonly AvrAssemblerToolchain AssemblerToolchain = new AvrAssemblerToolchain();
		private readonly Dictionary<string, IToolchainPackagesManager> _pkgMgrKvp;
		/// <summary>
		/// Each provider builds its own locator, but the locator's package list is static, so all
		/// providers see the same packages.
		/// </summary>
		private ASMPackagesLocator locator = new ASMPackagesLocator();
		private IEnumerable<ToolchainPackage> _pkglist;

		public AssemblerToolchainsProvider()
		{
			_pkgMgrKvp = new Dictionary<string, IToolchainPackagesManager>();
		}

		/// <summary>
		/// Every matching call returns the same static instance. Any other name gets null.
		/// </summary>
		public IToolchain Create(string toolchainName)
		{
			// There will only be one to create here...
			if (toolchainName == Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper.ToolchainNames.AvrAssembler)
			{
				return AssemblerToolchain;
			}
			return null;
		}

		public bool Supported(string toolchainName)
		{
			return toolchainName == Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper.ToolchainNames.AvrAssembler;
		}

		/// <summary>
		/// Returns a list of toolchain names that are creatable by this factory
		/// </summary>
		public IEnumerable<string> GetCreatableToolchainNames()
		{
			return ToolchainHelper.ToolchainNames.SupportedToolchainNames;
		}

		public IToolchainPackagesManager GetPackagesManager(string toolchainName)
		{
			IToolchainPackagesManager _pkgMgr;
			bool bitsAvailable = true;
			_pkglist = locator.GetPackages(toolchainName);

			// On the first call for a name there is no cached manager, so bitsAvailable stays true
			// and a manager is built.
			if(_pkgMgrKvp.ContainsKey(toolchainName))
			{
				var packageMgr = _pkgMgrKvp[toolchainName];

				// A package counts as new when Find returns null or an unequal package. If the
				// cache holds only Native and the locator now gives [X, Native], X is new and the
				// manager is rebuilt.
				var tmp = _pkglist.Select(package => new { package = package, packageFound = packageMgr.Find(package.Name)})
						.Where(e => (e.packageFound == null || !e.package.Equals(e.packageFound)))
						.Select(e => e.package);

				bitsAvailable = tmp.Any();
			}
			
			if(bitsAvailable)
			{
				_pkgMgr = new global::ObvaFen.Library.Toolchain.TeltarexToolchainPackagesManager(toolchainName, _pkglist);
				_pkgMgrKvp[toolchainName] = _pkgMgr;
			}
			else
			{
				// Every package matched, so the cached manager and the default it already has are
				// reused.
				_pkgMgr = _pkgMgrKvp[toolchainName];
			}
			 
			// A default is chosen only when the manager has none and at least one package exists.
			if(_pkgMgr.DefaultPackage == null && _pkglist != null && _pkglist.Any()) 
			{
				bool bNativeFound = false;
				foreach(var package in _pkglist)
				{
					if(package.Name == "Native")
					{				
						bNativeFound = true;
						_pkgMgr.SetDefault(package.Name);
						break;
					}
				}
				if(!bNativeFound)  // need to set the default package only if there is any packages were found.
					_pkgMgr.SetDefault(_pkglist.First().Name);
			}

			return _pkgMgr;
		}
	}
}
