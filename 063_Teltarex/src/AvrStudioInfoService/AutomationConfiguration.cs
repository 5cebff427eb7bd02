/*
 * Exposes the toolchain package manager to COM automation clients. Each method looks up the
 * package manager for a toolchain name through the shared service provider, then reads or changes
 * its packages, which are called flavours here. The two getters return an empty string when there
 * is no manager or no default package, so callers can test for empty instead of catching errors.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Teltarex.AvrStudioInfoService
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AutomationConfiguration
    {
        public string GetDefaultFlavour(string toolchainName)
        {
            var toolchainConfiguration = ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);
            if (toolchainConfiguration != null && toolchainConfiguration.DefaultPackage != null)
            {
                return toolchainConfiguration.DefaultPackage.Name;
            }
            return string.Empty;
        }

        public string GetDefaultFlavourBasePath(string toolchainName)
        {
            var toolchainConfiguration = ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);
            if (toolchainConfiguration != null && toolchainConfiguration.DefaultPackage != null)
            {
                return toolchainConfiguration.DefaultPackage.BasePath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps each installed package's name to its base path. Dictionary.Add throws
        /// ArgumentException if two installed packages share a name.
        /// </summary>
        public Dictionary<string, string> GetAllFlavours(string toolchainName)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (ObvaFen.Extensibility.Toolchain.ToolchainPackage package in ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).GetInstalledPackages())
            {
                result.Add(package.Name, package.BasePath);
            }
            return result;

        }

        public void SetDefault(string toolchainName, string flavourName)
        {
            ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).SetDefault(flavourName);
        }
    }
}
