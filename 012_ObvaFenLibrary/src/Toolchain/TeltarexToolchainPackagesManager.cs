/*
 * Manages the packages of one named toolchain: a fixed set of default packages given to the
 * constructor, treated as read-only, plus user packages kept in ToolchainPackageSettingsStore.
 * Add, Delete and Modify refuse any name found among the defaults, pass the rest to the store, and
 * raise ToolchainPackageChanged once the store call returns. Find and GetInstalledPackages consult
 * the defaults first and then the store. DefaultPackage reads the stored default name and, when
 * the store has none for this toolchain, picks the last default package and stores it.
 */
namespace ObvaFen.Library.Toolchain
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using ObvaFen.Extensibility.Toolchain;
    using ObvaFen.Services;

    public sealed class TeltarexToolchainPackagesManager : IToolchainPackagesManager
    {
        /// <summary>
        /// A null package list becomes an empty one, so later LINQ calls over the defaults need no
        /// null check.
        /// </summary>
        public TeltarexToolchainPackagesManager(string toolchainName, IEnumerable<ToolchainPackage> packages)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                // An empty name is refused too, with the same exception type.
                throw new ArgumentNullException("toolchainName");
            }

            if (packages == null)
            {
                this.defaultPackages = Enumerable.Empty<ToolchainPackage>();
            }
            else
            {
                this.defaultPackages = packages;
            }

            this.toolchainName = toolchainName;

            IStudioInfoService studioInfoService = ATServiceProvider.StudioInfoService;
            if (studioInfoService != null)
            {
                // The folder is under the user app data path, e.g. ...\packages\<toolchain>;
                // basePath stays null when the studio info service is unavailable.
                this.basePath = Path.Combine(studioInfoService.UserAppDataPath, "packages", toolchainName);
                if (!Directory.Exists(this.basePath))
                {
                    Directory.CreateDirectory(this.basePath);
                }
            }
        }

        public void Add(
            ToolchainPackage package)
        {
            CheckAndThrow(package);
            // A stored package may not share a name with a default one; the comparison is
            // case-sensitive, and the store itself rejects names already stored.
            if (this.defaultPackages.Any(existingPackage => existingPackage.Name.Equals(package.Name)))
            {
                throw new ArgumentNullException(@"package");
            }

            // If the store throws because the name is taken, the event is not raised; if the store
            // is unavailable, Store returns quietly and the event still fires.
            ToolchainPackageSettingsStore.Store(toolchainName, package);
            RaiseToolchainPackageChanged();
        }

        /// <summary>
        /// Rejects a null package, an empty name, or a name with a character that is invalid in
        /// file names, such as "a/b"; the message lists every invalid character, separated by
        /// commas.
        /// </summary>
        private static void CheckAndThrow(ToolchainPackage package)
        {
            if (package == null)
            {
                throw new ArgumentNullException(@"package");
            }

            if (string.IsNullOrEmpty(package.Name))
            {
                throw new ArgumentException(@"The package name is null or empty");
            }

            ////test that the name does not contain any invalid file name characters
            string name = package.Name;
            var invalidCharacters = Path.GetInvalidFileNameChars();
            string invalidCharacterList = string.Join(",", invalidCharacters);
            if (name.IndexOfAny(invalidCharacters) != -1)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The package name contains invalid characters. The characters {0} are not allowed", invalidCharacterList));
            }
        }

        public void Delete(
            string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                throw new InvalidOperationException("Package is already configured for this toolchain");
            }

            // Default packages cannot be deleted; the store then also refuses missing, read-only
            // or default-marked packages.
            if (this.defaultPackages.Any(existingPackage => existingPackage.Name.Equals(packageName)))
            {
                throw new InvalidOperationException("The Package is read only. Cannot delete a ToolchainPackage that is set as Read-Only");
            }

            ToolchainPackageSettingsStore.Remove(toolchainName, packageName);
            RaiseToolchainPackageChanged();
        }

        public void Modify(
            ToolchainPackage old,
            ToolchainPackage current)
        {
            // Only old's name is checked against the defaults; the store checks that current's
            // name does not clash with another stored package.
            if (this.defaultPackages.Any(existingPackage => existingPackage.Name.Equals(old.Name)))
            {
                throw new InvalidOperationException("The Package is read only. Cannot delete a ToolchainPackage that is set as Read-Only");
            }

            ToolchainPackageSettingsStore.Modify(toolchainName, old, current);
            RaiseToolchainPackageChanged();
        }

        public void SetDefault(
            string packageName)
        {
            // Any non-empty name is stored as the default; whether such a package exists is not
            // checked.
            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentNullException(packageName);
            }

            ToolchainPackageSettingsStore.SetDefault(toolchainName, packageName);
            RaiseToolchainPackageChanged();
        }

        public ToolchainPackage Find(
            string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentNullException(@"packageName");
            }

            // A default package wins over a stored one with the same name; otherwise Retrieve
            // throws InvalidOperationException when the name is stored nowhere.
            var packageNames = defaultPackages.Where(existingPackage => existingPackage.Name.Equals(packageName));

            if (packageNames.Any())
            {
                return packageNames.ElementAt(0);
            }

            return ToolchainPackageSettingsStore.Retrieve(toolchainName, packageName);
        }

        public IEnumerable<ToolchainPackage> GetInstalledPackages()
        {
            IEnumerable<ToolchainPackage> installedPackages;
            try
            {
                // RetrieveAll throws InvalidOperationException when the store is unavailable or
                // holds nothing for this toolchain; the defaults alone are returned then.
                installedPackages = ToolchainPackageSettingsStore.RetrieveAll(toolchainName);
            }
            catch (InvalidOperationException)
            {
                return defaultPackages;
            }

            // Union drops entries that ToolchainPackage's own equality treats as duplicates.
            return defaultPackages.Union(installedPackages);
        }

        public ToolchainPackage DefaultPackage
        {
            get
            {
                string defaultPackage = string.Empty;
                try
                {
                    // GetDefault throws when the store is unavailable or has no collection for
                    // this toolchain.
                    defaultPackage = ToolchainPackageSettingsStore.GetDefault(toolchainName);
                }
                catch (InvalidOperationException)
                {
                    if (defaultPackages.Any())
                    {
                        // The last default package becomes the default and is written to the
                        // store, which also raises ToolchainPackageChanged; with no defaults the
                        // result is null.
                        var package = defaultPackages.Last();
                        SetDefault(package.Name);
                        string logMessage = string.Format(CultureInfo.InvariantCulture, "Setting {0} Package as the default for the {1} toolchain", package.Name, toolchainName);
                        IStatusReportService reportService = ATServiceProvider.StatusService;
                        if (reportService != null)
                        {
                            reportService.ReportInformation(logMessage);
                        }

                        return package;
                    }

                    return null;
                }

                try
                {
                    // A stored default name found neither among the defaults nor in the store
                    // makes Find throw; that is reported as an error and null is returned.
                    return Find(defaultPackage);
                }
                catch (InvalidOperationException)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Default Toolchain Package {0} is not available for {1} toolchain, Verify Toolchain Settings in Options Page", defaultPackage, toolchainName);
                    IStatusReportService reportService = ATServiceProvider.StatusService;
                    if (reportService != null)
                    {
                        reportService.ReportError(message);
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Removing before adding means a handler subscribed twice is still called only once per
        /// change.
        /// </summary>
        public event EventHandler<PackageChangedEventArgs> ToolchainPackageChanged
        {
            add
            {
                toolchainPackageChanged -= value;
                toolchainPackageChanged += value;
            }

            remove
            {
                toolchainPackageChanged -= value;
            }
        }

        private void RaiseToolchainPackageChanged()
        {
            if (toolchainPackageChanged != null)
            {
                // The event arguments carry only the toolchain name, not which package changed.
                toolchainPackageChanged(this, new PackageChangedEventArgs(toolchainName));
            }
        }

        private string basePath;
        private string toolchainName;
        private IEnumerable<ToolchainPackage> defaultPackages;
        private EventHandler<PackageChangedEventArgs> toolchainPackageChanged;
    }
}
