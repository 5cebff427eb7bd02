/*
 * Collects the packages registered under the environment's configuration registry root and
 * presents them as the "Packages" entry of the about dialog. LoadPackageList fills an instance
 * list once, and both Description and ComponentInfoControl call it before reading that list. Each
 * subkey of Packages that has a string CompanyName becomes a row unless its ProductName is in the
 * blacklist, and the rows end up sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;


namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.PackageInfo
{
    internal class PackagesInstalledComponentInfo : IInstalledComponentInfo
    {
        /// <summary>
        /// Matched against ProductName with exact, case-sensitive equality; a key with no
        /// ProductName value is not matched and so stays in.
        /// </summary>
        private static readonly string[] PackageBlacklist =
        {
            "DesignerConfigurationPackage", 
            "Microsoft DSL Tools",
            "Microsoft XML Editor",
            "Visual Studio Windows Presentation Foundation Designer",
            "VSDesignPackage",
            "VSWindowsFormsPackage",
            "WindowsFormsIntegrationDesignPackage",
            "wpfflavor",
            "XML Schema Designer"
        };

        /// <summary>
        /// Filled once and then reused; Description and the control both read this same instance.
        /// </summary>
        private readonly List<PackageListElement> _listPackageElements = new List<PackageListElement>();

        public string Name
        {
            get { return "Packages"; }
        }

        public string Description
        {
            get { return GetDescription(); }
        }

        public FrameworkElement ComponentInfoControl
        {
            get
            {
                LoadPackageList();
                var packageInfoControl = new PackageInfoControl();

                // The control gets this field list itself, not a copy.
                packageInfoControl.Initialize(_listPackageElements);
                
                return packageInfoControl;
            }
        }

        private string GetDescription()
        {
            LoadPackageList();

            var stringBuilder = new StringBuilder();

            foreach (var packageListElement in _listPackageElements)
            {
                stringBuilder.AppendLine(packageListElement.ToString());
                // Each element's text already ends in a line break, so this leaves blank lines
                // between packages.
                stringBuilder.AppendLine();
            }

            return stringBuilder.ToString();
        }

        private void LoadPackageList()
        {
            // An empty list counts as not loaded, so if no package qualifies, the registry is read
            // again on the next access.
            if (_listPackageElements.Count == 0)
            {
                var dte = ShellServices.DTE();

                // Without a DTE object, nothing is read and the list stays empty.
                if (dte != null)
                {
                    this._listPackageElements.Clear();
                    using (var packagesKey = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_Configuration).OpenSubKey("Packages"))
                    {
                        if (packagesKey != null)
                        {
                            foreach (var subKeyName in packagesKey.GetSubKeyNames())
                            {
                                using (var key = packagesKey.OpenSubKey(subKeyName))
                                {
                                    if (key == null)
                                    {
                                        // Failed to open reg key, so skip...
                                        continue;
                                    }

                                    var companyName = key.GetValue("CompanyName") as string;
                                    // Keys without a string CompanyName value are skipped,
                                    // whatever their other values.
                                    if (companyName!=null)
                                    {
                                        var productName = key.GetValue("ProductName") as string;
                                        if (!PackageBlacklist.Contains(productName))
                                        {
                                            // Builds the row from the key's values, where a
                                            // missing or non-string value becomes null. The GUID
                                            // is the text after the key path's last backslash; for
                                            // example, a path ending in Packages\{1234} gives
                                            // {1234}.
                                            var packageListElement = new PackageListElement(key.GetValue
                                                ("ProductName") as string,
                                                key.GetValue("ProductVersion") as string,
                                                key.GetValue("CompanyName") as string,
                                                key.GetValue("Assembly") as string,
                                                key.Name.Substring(key.Name.LastIndexOf("\\") + 1));

                                            _listPackageElements.Add(packageListElement);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Sorts by name using culture-aware comparison. A package with no ProductName
                    // has a null Name, which sorts first.
                    this._listPackageElements.Sort((f1, f2) => string.Compare(f1.Name, f2.Name));
                }
            }
        }
    }
}
