using System.ComponentModel.Composition;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using ObvaFen.Services;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain
{
    /// <summary>
    /// Provides the location of the Toolchain
    /// </summary>
    public static class ArmGccToolchainMetadataProvider
    {
        /// <summary>
        /// Returns the path to the Toolchain
        /// </summary>
        /// <returns>Path to the Toolchain</returns>
        internal static string LocalPath()
        {
            string toolchainPath=string.Empty;
			//PlatformPackageService is obsolete in Teltarex Studio 7.0. need to use ExtensionManager to get the content located path.
            var mgr = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(Microsoft.VisualStudio.ExtensionManager.SVsExtensionManager)) as Microsoft.VisualStudio.ExtensionManager.IVsExtensionManager;
            if (mgr != null)
            {
                // Uses the folder containing the first content location registered under this key;
                // when there is none, GetDirectoryName receives null and returns null.
                string defaultsevaluepath = mgr.GetEnabledExtensionContentLocations("ARMGCC_TOOLCHAIN_32_Version").FirstOrDefault();
                toolchainPath= Path.GetDirectoryName(defaultsevaluepath);
            }
            else 
            {
                // Outside the IDE host, the folder of this assembly is used as the toolchain
                // location.
                toolchainPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            return toolchainPath;
        }
    }
}
