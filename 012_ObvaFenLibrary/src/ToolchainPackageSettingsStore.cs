/*
 * Keeps toolchain packages in the user-scope writable settings store under collection paths
 * ToolchainPackages\<toolchain>\<package>. Each package collection holds a BasePath string and a
 * ReadOnly boolean, and the toolchain collection holds a DefaultPackage string. The store is
 * obtained once, in the static constructor. Readers throw InvalidOperationException when a
 * collection is missing or the store is null, while Store and SetDefault quietly do nothing
 * without a store.
 */
namespace ObvaFen.Library
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using ObvaFen.Extensibility.Toolchain;
    using Microsoft.VisualStudio.Settings;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Settings;

    internal static class ToolchainPackageSettingsStore
    {
        static ToolchainPackageSettingsStore()
        {
            // Runs once, before the first use of any member, and every method after it uses this
            // one store.
            UserSettings = new ShellSettingsManager(ServiceProvider.GlobalProvider).GetWritableSettingsStore(SettingsScope.UserSettings);
        }

        internal static void Store(string toolchainName, ToolchainPackage package)
        {
            // Example: toolchain "tc" and package "pkgA" give the collection
            // "ToolchainPackages\tc\pkgA".
            var collection = CollectionName + @"\" + toolchainName + @"\" + package.Name;
            if (UserSettings == null)
            {
                return;
            }

            // An existing collection with this name means the package is already stored, so adding
            // it again is refused.
            if (UserSettings.CollectionExists(collection))
            {
                throw new InvalidOperationException("Package is already configured for this toolchain");
            }

            //// Create a new collection
            UserSettings.CreateCollection(collection);

            //// store the given value
            UserSettings.SetString(collection, BasePath, package.BasePath);
            UserSettings.SetBoolean(collection, ReadOnly, package.ReadOnly);
        }

        internal static ToolchainPackage Retrieve(string toolchainName, string packageName)
        {
            var collection = CollectionName + @"\" + toolchainName + @"\" + packageName;
            if (UserSettings != null)
            {
                if (!UserSettings.CollectionExists(collection))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, PackageDoesntExistError, packageName));
                }

                var basePath = UserSettings.GetString(collection, BasePath);
                var readOnly = UserSettings.GetBoolean(collection, ReadOnly);
                // A new package object is built from the stored BasePath and ReadOnly values.
                return new ToolchainPackage(packageName, basePath, readOnly);
            }

            // Reached only when there is no settings store at all.
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, PackageNoInformation, packageName));
        }

        internal static IEnumerable<ToolchainPackage> RetrieveAll(string toolchainName)
        {
            var mainCollection = CollectionName + @"\" + toolchainName;
            if (UserSettings != null)
            {
                if (!UserSettings.CollectionExists(mainCollection))
                {
                    throw new InvalidOperationException("Unable to locate the toolchain settings");
                }

                // Each subcollection name becomes a package name; DefaultPackage is a property of
                // the parent, not a subcollection, so it never shows up as a package.
                var names = UserSettings.GetSubCollectionNames(mainCollection);
                var packages = new List<ToolchainPackage>();
                foreach (var name in names)
                {
                    var collection = mainCollection +"\\" + name;

                    var basePath = UserSettings.GetString(collection, BasePath);
                    var readOnly = UserSettings.GetBoolean(collection, ReadOnly);
                    packages.Add(new ToolchainPackage(name, basePath, readOnly));
                }

                return packages;
            }

            throw new InvalidOperationException("Unable to get the package information");
        }

        /// <summary>
        /// Checks in order: the package exists, it is not read-only, it is not the default; only
        /// then is it deleted.
        /// </summary>
        internal static void Remove(string toolchainName, string packageName)
        {
            var collection = CollectionName + "\\" + toolchainName + "\\" + packageName;
            if (UserSettings != null)
            {
                if (!UserSettings.CollectionExists(collection))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, PackageDoesntExistError, packageName));
                }

                if (UserSettings.GetBoolean(collection, ReadOnly))
                {
                    throw new InvalidOperationException("The Package is read only. Cannot delete a ToolchainPackage that is set as Read-Only");
                }

                // The package collection exists here, so its parent exists too and reading its
                // default value is safe even when no default was ever set.
                if (UserSettings.GetString(CollectionName + "\\" + toolchainName, DefaultPackage, null) == packageName)
                {
                    throw new InvalidOperationException("The Package is a default. Cannot delete a ToolchainPackage that is set as Default");
                }

                // DeleteCollection reports failure through its return value, which is turned into
                // an exception here.
                if (!UserSettings.DeleteCollection(collection))
                {
                    throw new InvalidOperationException("Unable to remove Package ");
                }

                return;
            }

            throw new InvalidOperationException("Unable to get the package information");
        }

        internal static void SetDefault(string toolchainName, string packageName)
        {
            var collection = CollectionName + "\\" + toolchainName;
            if (UserSettings == null)
            {
                return;
            }

            // Creating the toolchain collection here lets a default be set before any package is
            // stored; the named package need not exist.
            if (!UserSettings.CollectionExists(collection))
            {
                UserSettings.CreateCollection(collection);
            }
                // set the default property
                UserSettings.SetString(collection, DefaultPackage, packageName);
        }

        internal static string GetDefault(string toolchainName)
        {
            var collection = CollectionName + "\\" + toolchainName;
            if (UserSettings != null)
            {
                if (!UserSettings.CollectionExists(collection))
                {
                    throw new InvalidOperationException("Unable to locate the toolchain settings");
                }

                // No fallback value is passed, unlike the reads in Remove and Modify.
                return UserSettings.GetString(collection, DefaultPackage);
            }

            throw new InvalidOperationException("Unable to get the package information");
        }

        /// <summary>
        /// Does nothing, and throws nothing, when there is no settings store.
        /// </summary>
        internal static void Modify(string toolchainName, ToolchainPackage old, ToolchainPackage current)
        {
            var collection = CollectionName + "\\" + toolchainName + "\\" + old.Name;
            if (UserSettings != null)
            {
                if (!UserSettings.CollectionExists(collection))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, PackageDoesntExistError, old.Name));
                }

                // Whether old was the default is read before its collection is deleted, so the
                // default can be moved to the new name afterwards; this comparison is
                // case-sensitive.
                bool isDefault = string.Equals(UserSettings.GetString(CollectionName + "\\" + toolchainName, DefaultPackage, null), old.Name);
                // The clash check is skipped when the names differ only in case, e.g. "PkgA" to
                // "pkga", so such a rename goes straight to delete and store.
                if (!string.Equals(current.Name, old.Name, StringComparison.OrdinalIgnoreCase) && UserSettings.CollectionExists(CollectionName + "\\" + toolchainName + "\\" + current.Name))
                {
                    throw new InvalidOperationException("Package is already configured for this toolchain");
                }

                if (!UserSettings.DeleteCollection(collection))
                {
                    throw new InvalidOperationException("Unable to remove the Package " + collection);
                }

                // A rename is a delete followed by a store. If current's name already exists as
                // another package, the rename is refused before the old entry is removed.
                Store(toolchainName, new ToolchainPackage(current.Name, current.BasePath, current.ReadOnly));
                // Points the default at the new name, since the old entry no longer exists.
                if (isDefault)
                {
                    SetDefault(toolchainName, current.Name);
                }
            }
        }

        /// <summary>
        /// Assigned only in the static constructor.
        /// </summary>
        private static readonly Microsoft.VisualStudio.Settings.WritableSettingsStore UserSettings;
        private const string CollectionName = "ToolchainPackages";
        private const string AppendCollection = @"\";
        private const string BasePath = "BasePath";
        private const string ReadOnly = "ReadOnly";
        private const string DefaultPackage = "DefaultPackage";
        /// <summary>
        /// Format template; {0} is the package name.
        /// </summary>
        private const string PackageDoesntExistError = "Flavour {0} does not exist. Please refer Teltarex Studio documentation to know about Flavour";
        private const string PackageNoInformation = "Unable to get the {0} Flavour information";
    }
}
