/*
 * Exposes the C toolchain to the host through composition and creates it only for the single
 * toolchain id it supports. Package discovery is lazy: the first GetPackagesManager call locates
 * installed packages, wraps them in a manager and picks a default, and later calls reuse that
 * cached manager. Create depends on this, because the new toolchain is built on whatever package
 * is the manager's default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ObvaFen.Library.Toolchain;
using ObvaFen.Extensibility.Toolchain;
using Toolchain.XC8ToolchainProvider.XC8Common;
using Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator;
using Toolchain.XC8ToolchainProvider.CLanguage;
using ObvaFen.Services;
using XC8ProjectWizard;

namespace Toolchain.XC8ToolchainProvider
{
    /// <summary>
    /// Discovered by the host through the exported factory interface and limited to the C language.
    /// </summary>
    [Export(typeof(IToolchainFactory))]
    [SupportedLanguages(Language.C)]
    public class XC8ToolchainFactory : IToolchainFactory
    {
        private IToolchainPackagesManager xc8PackageManager;

        public XC8ToolchainFactory()
        {
            // Leaving the manager null makes GetPackagesManager discover packages on first use;
            // the other constructor injects a ready manager and skips discovery.
            xc8PackageManager = null;
        }

        public XC8ToolchainFactory(IToolchainPackagesManager packageManager)
        {
            xc8PackageManager = packageManager;
        }

        public Platforms SupportedPlatform
        {
            get { return Platforms.AVR8; }
        }

        public IToolchain Create(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException(toolchainName);
            }

            if (toolchainName == "com.norvador.xc8")
            {
                // Goes through GetPackagesManager so a default package is chosen before the
                // toolchain is built.
                return new XC8CompilerToolchain(GetPackagesManager(toolchainName).DefaultPackage);
            }
            
            throw new InvalidOperationException(string.Format("Cannot create a toolchain for the specified name {0}", toolchainName));
        }

        public IEnumerable<string> GetCreatableToolchainNames()
        {
            return ToolchainNames.SupportedToolchainNames;
        }

        public IToolchainPackagesManager GetPackagesManager(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException(toolchainName);
            }
            // After the first call the cached manager is returned for any non-empty name.
            if (null == xc8PackageManager)
            {   
                List<ToolchainPackage> pkgList = new XC8PackageLocator().GetPackages(toolchainName);                

                xc8PackageManager = new TeltarexToolchainPackagesManager(toolchainName, pkgList);

                SetDefault(pkgList);
            }
            return xc8PackageManager;
        }

        void SetDefault(List<ToolchainPackage> pkgList)
        {
            // A default is chosen only when none exists or the current one is read-only.
            if (null == xc8PackageManager.DefaultPackage || xc8PackageManager.DefaultPackage.ReadOnly)
            {
                if((null!=pkgList)&&pkgList.Any())
                {
                    ToolchainPackage defaultPackage = null;
                    try
                    {
                         // Picks the package whose name matches the configured default flavour;
                         // First throws when none matches, which lands in the catch and leaves
                         // defaultPackage null.
                         defaultPackage = pkgList.Select(package => new { package, packageFound = package.Name.Equals(ToolchainNames.xc8DefaultToolchainFlavor) }).Where(v => v.packageFound).Select(v => v.package).First();                       
                    }
                    catch (Exception)
                    {
                        ATServiceProvider.StatusService.ReportError("Default version of XC8 toolchain is not installed");                      
                    }
                    if (null == defaultPackage)
                    {
                        ATServiceProvider.StatusService.ReportError("Default version of XC8 toolchain is not installed");                        
                        // Falls back to the last located package, so with packages "A" and "B" and
                        // no match, "B" becomes the default.
                        defaultPackage = pkgList.LastOrDefault();
                    }
                    xc8PackageManager.SetDefault(defaultPackage.Name);
                    return;
                }

                //Prompt message
                new FeedbackDialog("XC8 compiler is not installed, please install the latest XC8 compiler", "Install XC8 Compiler").ShowDialog();

                    //Setting empty xc8 package
                    xc8PackageManager.Add(new ToolchainPackage("NoPackage", @"//Please check whether XC8 compiler support is available", true));
                // With no packages found, the user is prompted and a placeholder package named
                // "NoPackage" is added and made default so later lookups still get a package.
                xc8PackageManager.SetDefault("NoPackage");
            }
        }

        public bool Supported(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException(toolchainName);
            }
            // Empty or null names throw; any other name is supported only if it equals the single
            // toolchain id.
            return toolchainName == "com.norvador.xc8";       
        }
    }
}
