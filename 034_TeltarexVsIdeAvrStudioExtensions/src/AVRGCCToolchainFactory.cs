namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC
{
	using AVRGCC.Toolchain;
	using AVRGCC.Toolchain.Gcc;
	using AVRGCC.Toolchain.Gcc32;
	using global::ObvaFen.Extensibility.Toolchain;
	using ToolchainHelper;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;

	/// <summary>
	/// AVRGCC Toolchain Factory
	/// </summary>
	[Export(typeof(IToolchainFactory))]
	internal class AVRGCCToolchainFactory : IToolchainFactory
	{
		#region Private members

		/// <summary>
		/// Packages locator
		/// </summary>
		private AVRGCCPackagesLocator locator;

		/// <summary>
		/// Packages manager instances cache
		/// </summary>
		private readonly Dictionary<string, IToolchainPackagesManager> packagesManagerCache;

		/// <summary>
		/// Mock mode, no default package is set
		/// </summary>
		private bool mock;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the AVRGCCToolchainFactory
		/// </summary>
		[ImportingConstructor]
		public AVRGCCToolchainFactory()
			: this(new AVRGCCPackagesLocator(), false)
		{
		}

		/// <summary>
		/// Global list of AVRGCC supported toolchains names
		/// </summary>
		private readonly List<string> _supportedToolchainNames =
			new List<string>(ToolchainNames.SupportedToolchainNames);

		/// <summary>
		/// Initializes a new instance of the AVRGCCToolchainFactory class
		/// </summary>
		/// <param name="locator">Package locator,mock is allowed</param>
		/// <param name="mock">Mock mode</param>
		internal AVRGCCToolchainFactory(AVRGCCPackagesLocator locator, bool mock)
		{
			this.mock = mock;
			this.locator = locator;
			this.packagesManagerCache = new Dictionary<string, IToolchainPackagesManager>();
		}

		#endregion

		#region IToolchainFactory Members

		/// <summary>
		/// Create toolchain implementation
		/// </summary>
		/// <param name="toolchainName">Toolchain name</param>
		/// <returns>IToolchain</returns>
		public IToolchain Create(string toolchainName)
		{
			// A null or empty name throws ArgumentException, with the empty name as the message.
			if (string.IsNullOrEmpty(toolchainName))
			{
				throw new ArgumentException(toolchainName);
			}

			// Only the four language-specific names can be created. The bare AVRGCC8/AVRGCC32
			// names the locator accepts throw here.
			switch (toolchainName)
			{
				case "com.Teltarex.AVRGCC8.C":
					return new C8BitToolchain();
				case "com.Teltarex.AVRGCC8.CPP":
					return new Cpp8BitToolchain();
				case "com.Teltarex.AVRGCC32.C":
					return new C32BitToolchain();
				case "com.Teltarex.AVRGCC32.CPP":
					return new Cpp32BitToolchain();
				default:
					throw new InvalidOperationException(
						string.Format("The toolchain factory cannot create a toolchain for the specified name {0}", toolchainName));
			}
		}

		/// <summary>
		/// Returns true if specified toolchain is supported by the factory
		/// </summary>
		/// <param name="toolchainName">Toolchain name</param>
		/// <returns>True if supported</returns>
		public bool Supported(string toolchainName)
		{
			if (string.IsNullOrEmpty(toolchainName))
			{
				throw new ArgumentException(toolchainName);
			}

			return _supportedToolchainNames.Contains(toolchainName);
		}

		/// <summary>
		/// Get a list of supported (creatable) toolchains
		/// </summary>
		/// <returns>List of names</returns>
		public IEnumerable<string> GetCreatableToolchainNames()
		{
			return _supportedToolchainNames;
		}

		/// <summary>
		/// A manager is reused from the cache only when every located package is found in it and is
		/// equal to the one found. Otherwise a new manager replaces the cached entry.
		/// </summary>
		public IToolchainPackagesManager GetPackagesManager(string toolchainName)
		{
			IToolchainPackagesManager packageMgr;
           
			bool packageChange = true;
			var newList = this.locator.GetPackages(toolchainName);
            
			if (packagesManagerCache.ContainsKey(toolchainName))
			{
				packageMgr = packagesManagerCache[toolchainName];

				//arrange a tupple of old package values and new package value in a IEnumerable.
				var n = newList.Select(package => new { package, packageFound = packageMgr.Find(package.Name) });

				//caluclating a Boolean , when installer removes a packages , packageManage or packages managers refreshes which is not handed by Gallery.
				packageChange = n.Where(e => e.packageFound == null || !e.package.Equals(e.packageFound)).Select(e => e.package).Any();
			}

			IToolchainPackagesManager packagesManager;
			if (packageChange)
			{
				packagesManager = new global::ObvaFen.Library.Toolchain.TeltarexToolchainPackagesManager(toolchainName, newList);
				packagesManagerCache[toolchainName] = packagesManager;
			}
			else
			{
				packagesManager = packagesManagerCache[toolchainName];
			}

			// Runs on every call, but only has an effect while the manager has no default package.
			SetDefault(packagesManager, newList);

			return packagesManager;
		}

		/// <summary>
		/// default Values when IDE launches for the first time.
		/// </summary>
		/// <param name="packageManager">Packages manager to set the default for</param>
		/// <param name="pkgList">Available packages</param>
		private void SetDefault(IToolchainPackagesManager packageManager, IEnumerable<ToolchainPackage> pkgList)
		{
			if (mock)
			{
				return;
			}

			// "Native" is preferred. Otherwise the first package becomes the default, and an empty
			// list leaves none.
			if (packageManager.DefaultPackage == null)
			{
				if (pkgList != null)
				{
					bool found = false;
					foreach (var package in pkgList)
					{
						if (package.Name == "Native")
						{
							found = true;
							packageManager.SetDefault(package.Name);
							break;
						}
					}

					if (!found && pkgList.Any())
					{
						var package = pkgList.First();

						packageManager.SetDefault(package.Name);
						return;
					}
				}
				else
				{
					// A null list throws. GetPackages never returns null, so this is only reached
					// through the internal constructor.
					throw new Exception("No default package set for the toolchain AVR GCC.");
				}
			} 
		}

		#endregion

	}

}
