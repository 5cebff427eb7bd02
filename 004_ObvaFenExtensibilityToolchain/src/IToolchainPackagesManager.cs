namespace ObvaFen.Extensibility.Toolchain
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This is the main interface that will allow us to add, delete, modify and retrieve
    /// a package information. This interface does not indicate itself as being public
    /// as we do not envision external consumption of this interface.
    /// 
    /// Packages managed through this interface will be stored in the registry as specified
    /// by Studio Guidelines. See the spec for details.
    /// </summary>
    public interface IToolchainPackagesManager
    {
        /// <summary>
        /// Add a package instance with desired values.
        /// </summary>
        void Add(ToolchainPackage package);

        /// <summary>
        /// Delete a package instance by the name specified.
        /// </summary>
        void Delete(string packageName);

        /// <summary>
        /// Modify a package that has the old values with another package
        /// that has the new values.
        /// </summary>
        void Modify(ToolchainPackage old, ToolchainPackage current);

        /// <summary>
        /// Set a package as being the default. This package will now be written
        /// to the location "Default" inside the corresponding root location for
        /// toolchains. The implied package will then be the default package to
        /// use by the corresponding toolchain.
        ///
        /// Note that this should not affect the other packages provided there.
        /// Meaning that if 3 different toolchains are installed, say T1, T2 and
        /// T3 and they had 2, 4 and 1 packages installed. If we then say set the
        /// 3rd toolchain T2 to use the 2nd package as the default, there should
        /// not be any change to the Default package setting for any other toolchain.
        /// </summary>
        void SetDefault(string packageName);

        /// <summary>
        /// Returns a package instance of the toolchain by the name specified. This is the
        /// name of the package, the same one used to set the default package.
        /// </summary>
        /// <param name="packageName">Name of the package to instantiate.</param>
        /// <returns>Package that operates on this toolchain, else null.</returns>
        ToolchainPackage Find(string packageName);

        /// <summary>
        /// This method returns all the package for a given toolchain as read from the registry.
        /// If there are no packages installed, then this method will return an empty IEnumerable.
        /// </summary>
        IEnumerable<ToolchainPackage> GetInstalledPackages();

        /// <summary>
        /// The current default package.
        /// </summary>
        ToolchainPackage DefaultPackage
        {
            // Scoped to this manager's toolchain; SetDefault on another toolchain's manager leaves
            // it unchanged. Packages compare equal by name ignoring case, so Equals cannot tell a
            // default whose base path changed from the old one. ToolchainPackageChanged carries
            // only the toolchain name, so listeners must read this property again.
            get;
        }

        /// <summary>
        /// An event that is fired when a package is changed (added, modified, deleted or its default flipped.)
        /// </summary>
        event System.EventHandler<PackageChangedEventArgs> ToolchainPackageChanged;
    }
}
