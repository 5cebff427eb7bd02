using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using XC8ToolchainOptions.C.ToolchainOptionsUtility;

namespace XC8ToolchainOptions.C.ToolchainOptions
{
    /// <summary>
    /// This class is used to provide default XC8 toolchain options. To create
    /// toolchain options, custom developer needs to provide toolchain settings as 
    /// string and the factory class will provide a strongly typed matching toolchain 
    /// option based on the toolchain settings
    /// </summary>
    public class XC8ProjectToolchainOptionsFactory
    {
        private string _toolchainSettings;
        private IProjectHandle _projectHandle;

        /// <summary>
        /// Constructor to set toolchain settings for which factory will provider toolchain option
        /// record
        /// </summary>
        /// <param name="projectHandle">Project for which the options are created</param>
        /// <param name="toolchainSettings">XML string to represent toolchain settings</param>
        public XC8ProjectToolchainOptionsFactory(IProjectHandle projectHandle, string toolchainSettings)
        {
            this._toolchainSettings = toolchainSettings;
            this._projectHandle = projectHandle;
        }

        /// <summary>
        /// This method creates an instance of the project toolchain options from the XML string
        /// passed when constructing this object
        /// </summary>
        /// <returns>ProjectToolchainOptions</returns>
        public ProjectToolchainOptions Create()
        {
            XC8ToolchainOptionsDeSerializer deserializer = new XC8ToolchainOptionsDeSerializer();
            // GetToolchainPackage returns null when the toolchain service or package manager is
            // missing, and then toolchainPackage.Name throws NullReferenceException.
            ToolchainPackage toolchainPackage = GetToolchainPackage(_projectHandle);
            IToolchain xc8Toolchain = GetToolchain(_projectHandle, toolchainPackage.Name);

            // Default include paths depend on both the device and the installed package location,
            // so a change of either needs Create to be called again.
            IList<string> defaultIncludePaths = new XC8DefaultIncludePathProvider().GetDefaultIncludePaths(_projectHandle.DeviceName, toolchainPackage.BasePath);
            XC8CompilerToolchainOptionsXmlTemplateProvider templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();
            return deserializer.GetAsToolchainSettings(this._toolchainSettings, _projectHandle.DeviceName, templateProvider, xc8Toolchain, defaultIncludePaths);
        }

        private ToolchainPackage GetToolchainPackage(IProjectHandle projectHandle)
        {
            ToolchainPackage package = null;

            // The flavour value is read but never used; the package always comes from the
            // manager's default.
            var toolchainFlavor = projectHandle.GetProperty("ToolchainFlavour");
            var toolchainService = ATServiceProvider.ToolchainService;

            if (toolchainService != null)
            {
                var packageManager = toolchainService.GetPackagesManager(projectHandle.ToolchainName);
                if (packageManager != null)
                {
                    package = packageManager.DefaultPackage;                             
                }
            }
            return package;
        }

        private IToolchain GetToolchain(IProjectHandle projectHandle, string packageName)
        {
            IToolchain xc8Toolchain = null;
            var toolchainFlavor = projectHandle.GetProperty("ToolchainFlavour");
            var toolchainService = ATServiceProvider.ToolchainService;

            if (toolchainService != null)
            {
                // The result may be null if the service knows no toolchain under this name and
                // package; it is passed on unchecked to the deserializer.
                xc8Toolchain = toolchainService.GetToolchain(projectHandle.ToolchainName, packageName);
            }
            return xc8Toolchain;
        }

    }
}
