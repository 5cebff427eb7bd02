namespace Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// Represents a utility class to get the installed XC8 compilers
    /// </summary>
    public class XC8PackageLocator
    {
        /// <summary>
        /// This static list is never assigned in the shown code, so GetPackages always builds a
        /// fresh list for the XC8 compiler name.
        /// </summary>
        private static List<ToolchainPackage> _xc8PkgList = null;

        SortedDictionary<Version, XC8CompilerInfo> installedXC8Toolchains;

        private IRegistryParser parser;

        /// <summary>
        /// Constructor
        /// </summary>
        public XC8PackageLocator() : this(new XC8RegistryParser())
        {
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public XC8PackageLocator(IRegistryParser parser)
        {
            this.parser = parser;
            // Discovery runs once per locator, in the constructor; a failure in the registry
            // parser propagates to the caller.
            this.installedXC8Toolchains = parser.DiscoverInstalledXC8Toolchains();
        }
        
        /// <summary>
        /// Returns the list of installed XC8 toolchain package paths corresponding to toolchain flavor
        /// </summary>
        public List<ToolchainPackage> GetPackages(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                // The message is the offending name itself, which is null or empty here.
                throw new System.ArgumentException(toolchainName);
            }

            List<ToolchainPackage> packages = _xc8PkgList;
            ToolchainPackage defaultToolchainPackage = null;

            // For any other toolchain name the list stays null here and is replaced by an empty
            // list below.
            if (packages == null && toolchainName == ToolchainNames.xc8Compiler)
            {
                packages = new List<ToolchainPackage>();

                // Loop and add all version of XC8 toolchain packages
                foreach (KeyValuePair<Version, XC8CompilerInfo> element in this.installedXC8Toolchains)
                {
                    Version version = element.Key;
                    string toolchainFlavor = ToolchainNames.getXC8ToolChainFlavorName(version.ToString());
                    string toolchainPackagePath = element.Value.Location;

                    ToolchainPackage toolchainPackage = new ToolchainPackage(toolchainFlavor, toolchainPackagePath, true);

                    Version defaultGccVersion = new Version("2.31");

                    // Version 2.31 goes to the front of the list; other versions follow in
                    // ascending order, because the source dictionary is sorted.
                    if (version.Equals(defaultGccVersion))
                    {
                        defaultToolchainPackage = toolchainPackage;
                        packages.Insert(0, toolchainPackage);
                    }
                    else
                    {
                        packages.Add(toolchainPackage);
                    }
                }
            }

            if (packages == null)
            {
                packages = new List<ToolchainPackage>();
            }

            if (defaultToolchainPackage != null)
            {
                // With 2.31 installed, "Native" points at the 2.31 install.
                ToolchainPackage nativePackage = new ToolchainPackage("Native", defaultToolchainPackage.BasePath, true);
                packages.Add(nativePackage);
            }
            else if (packages.Count > 0)
            {
                // Otherwise "Native" points at the last entry, which is the highest installed
                // version.
                ToolchainPackage nativePackage = new ToolchainPackage("Native", packages.LastOrDefault().BasePath, true);
                // This Contains check relies on ToolchainPackage equality, which is not shown
                // here.
                if (!packages.Contains(nativePackage))
                {
                    packages.Add(nativePackage);
                }
            }

            return packages;
        }

        /// <summary>
        /// Returns the XC8 compiler info corresponding to latest version of installed XC8 toolchain package
        /// </summary>
        /// <returns></returns>
        public KeyValuePair<Version, XC8CompilerInfo> GetLatestInstalledXC8Toolchain()
        {
            // Returns the highest version because the dictionary is sorted by Version; with
            // nothing installed it returns a default pair with null key and value.
            return this.installedXC8Toolchains.LastOrDefault();
        }
    }
}
