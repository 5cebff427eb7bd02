using System.Collections.Generic;
using System.IO;
using System.Linq;

using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32
{
    /// <summary>
    /// Supplies library and device-name data for the 32-bit toolchain. The platform chosen when the
    /// object is built selects the device libraries.
    /// </summary>
    public class Gcc32DeviceSupportInformation : DeviceSupportInformation
    {
        private readonly Platforms _devicePlatform;

        public Gcc32DeviceSupportInformation(string toolchainName, string toolBasePath, Platforms platform)
            : base(toolchainName, toolBasePath) {
            _devicePlatform = platform;
        }

        /// <summary>
        /// Returns the device name that the toolchain is using to qualify the device.
        /// </summary>
        public override string GetToolchainFriendlyDeviceName(string deviceName) {
            return GetToolchainCompatibleDeviceName(deviceName);
        }

        /// <summary>
        /// Returns available library files for the toolchain in the current ObvaFen installation.
        /// </summary>
        public override IEnumerable<string> GetSupportedToolchainLibraries(string deviceName) {
            // The system libraries are the *.a files found under avr32\lib, one level above
            // ToolBasePath, in any subfolder. Only the file names are kept.
            var sysLibs = Directory.EnumerateFiles(Path.Combine(Path.GetFullPath(Path.Combine(ToolBasePath, "..\\")), "avr32\\lib"), "*.a", SearchOption.AllDirectories).Select((file) => {
                return Path.GetFileName(file);
            });
            var devLibs = ToolchainLibraries.GetLibrariesToInclude(_devicePlatform.ToString());
            // Only the ".a" extension is removed. For
            // example, "libfoa.a" becomes "libfoa".
            return sysLibs.Distinct().Intersect(devLibs).Select(library => Path.GetFileNameWithoutExtension(library));
        }

        private string GetToolchainCompatibleDeviceName(string deviceName) {
            if (string.IsNullOrEmpty(deviceName))
                return string.Empty;

            // The result is lower-cased. The prefix checks below work on the original name and
            // ignore case.
            string toolchainDevice = deviceName.ToLower();

            //If 32 bit processors, remove AT32
            if (deviceName.StartsWith("AT32", System.StringComparison.InvariantCultureIgnoreCase) && deviceName.IndexOf("UC3", System.StringComparison.InvariantCultureIgnoreCase) != -1)
                toolchainDevice = toolchainDevice.Remove(0, 4).Trim();
            else
                toolchainDevice = toolchainDevice.Remove(0, 2).Trim();

            return toolchainDevice;
        }
    }
}
