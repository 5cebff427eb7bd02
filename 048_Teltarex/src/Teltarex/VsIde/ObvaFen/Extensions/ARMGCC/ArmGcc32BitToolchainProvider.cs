using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
using System.ComponentModel.Composition;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC
{
    /// <summary>
    /// Class <c>ArmGcc32BitToolchainProvider</c>
    /// Provide tool chain based on the interface
    /// </summary>
    [Export(typeof(IToolchainFactory))]
    [SuppressMessage("StyleCop.CSharp.NamingRules",
                "SA1305:FieldNamesMustNotUseHungarianNotation",
                Justification = "Reviewed."), SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1207:ProtectedMustComeBeforePublic", Justification = "Reviewed.")]
    public class ArmGcc32BitToolchainProvider : IToolchainFactory
    {
        /// <summary> List of all toolchains supported by this package. </summary>
        private readonly List<string> _supportedToolchainNames = new List<string>(ToolchainNames.SupportedToolchainNames);
        /// <summary>Store packages managers.</summary>
        private readonly Dictionary<string, IToolchainPackagesManager> _pkgMgrKvp;

        /// <summary> ToolchainPackage list. </summary>
        private IEnumerable<ToolchainPackage> _pkglist;

        /// <summary>
        /// Locator of the toolchain packages.
        /// </summary>
        private readonly ARMGCCPackagesLocator locator = new ARMGCCPackagesLocator();

        /// <summary>
        /// Initializes a new instance of the <see cref="ArmGcc32BitToolchainProvider" /> class
        /// </summary>
        public ArmGcc32BitToolchainProvider()
        {
            // Package managers are cached per toolchain name for the lifetime of this provider, so
            // repeated calls can reuse one when nothing changed.
            _pkgMgrKvp = new Dictionary<string, IToolchainPackagesManager>();
        }

        /// <summary>
        /// Return a tool chain Instance
        /// </summary>
        /// <param name="toolchainName">Tool Chain name to get the toolchain</param>
        /// <returns>Toolchain</returns>
        public IToolchain Create(string toolchainName)
        {
            // Any name other than the two handled cases yields null, so callers should check
            // Supported first.
            IToolchain toolchainInstance = null;
            switch (toolchainName)
            {
                case "com.Teltarex.ARMGCC.C":
                    toolchainInstance = new CCompilerToolchain(locator);
                    break;
                case "com.Teltarex.ARMGCC.CPP":
                    toolchainInstance = new CppCompilerToolchain(locator);
                    break;
            }

            return toolchainInstance;
        }

        /// <summary>
        /// Getter for the Supported property
        /// </summary>
        /// <param name="toolchainName">Tool Chain name</param>
        /// <returns>True if supported toolchainname</returns>
        public bool Supported(string toolchainName)
        {
            return _supportedToolchainNames.Contains(toolchainName);
        }

        /// <summary>
        /// Getter for the creatable tool chains
        /// </summary>
        /// <returns>List of all the names of the supported toolchains</returns>
        public IEnumerable<string> GetCreatableToolchainNames()
        {
            return _supportedToolchainNames;
        }

        /// <summary>
        /// Getter for the package manager
        /// </summary>
        /// <param name="toolchainName">Tool chain name</param>
        /// <returns>Package manager</returns>
        public IToolchainPackagesManager GetPackagesManager(string toolchainName)
        {
            IToolchainPackagesManager manager;
            bool hasChanged = true;

            // Get the packages
            _pkglist = locator.GetPackages(toolchainName);

            // The first request for a name has no cached manager, so hasChanged stays true and a
            // new manager is always created.
            if (_pkgMgrKvp.ContainsKey(toolchainName))
            {
                IToolchainPackagesManager packageMgr = _pkgMgrKvp[toolchainName];

                // Check if any changes exist.

                // Check if any packages have been added or changed
                hasChanged = _pkglist.Select(package => new { package, packageFound = packageMgr.Find(package.Name) })
                    .Where(e => e.packageFound == null || !e.package.Equals(e.packageFound)).Select(e => e.package).Any();
            }

            if (hasChanged)
            {
                // Something has changed, need to update the package list.
                // Create package manager
                manager = new TeltarexToolchainPackagesManager(toolchainName, _pkglist);

                _pkgMgrKvp[toolchainName] = manager;
            }
            else
            {
                // Reusing the cached manager keeps any default the user already picked.
                manager = _pkgMgrKvp[toolchainName];
            }

            //set the default here
            if (manager.DefaultPackage == null)
            {
                // The locator shown never returns null, but an empty list would make First throw
                // below.
                if (_pkglist != null)
                {
                    bool IsNativeCompilerSet = false;

                    foreach(var p in _pkglist)
                    {
                        // A package named "Native" is preferred as the default; otherwise the
                        // first listed package is used.
                        if(p.Name == "Native")
                        {
                            IsNativeCompilerSet = true;
                            manager.SetDefault(p.Name);
                            break;
                        }
                    }

                    if(!IsNativeCompilerSet)
                    {
                        manager.SetDefault(_pkglist.First().Name);
                    }
                }
                else throw new System.Exception("No default package set for the toolchain ARM GCC. else it's fubar.");
            }
            return manager;
        }
    }
}
