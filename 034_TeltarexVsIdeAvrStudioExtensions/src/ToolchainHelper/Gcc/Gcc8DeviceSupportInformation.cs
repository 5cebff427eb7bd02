/*
 * Maps a project's device name to the name the compiler takes and lists the toolchain libraries
 * usable with the device's platform. The device name comes from the device service's mmcu
 * property, or else the lowercased input. The library list is the set of .a files found on disk,
 * kept only if ToolchainLibraries names them for this platform, and returned without the
 * extension.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services.Device;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc
{
    public class Gcc8DeviceSupportInformation : DeviceSupportInformation
    {
        private readonly Platforms _devicePlatform;

        public Gcc8DeviceSupportInformation(string toolchainName, string toolBasePath, Platforms platform)
            : base(toolchainName, toolBasePath)
        {
            this._devicePlatform = platform;


        }

        public override string GetToolchainFriendlyDeviceName(string deviceName)
        {
            // A null or empty name returns an empty string without asking the device service.
            if (string.IsNullOrEmpty(deviceName))
            {
                return string.Empty;
            }

            IDeviceSummary deviceInformation = null;
            if (ATServiceProvider.DeviceService != null)
            {
                deviceInformation = ATServiceProvider.DeviceService.GetDeviceSummary(deviceName);
            }
            // If the service is absent, knows no such device or has no mmcu property, the name is
            // lowercased, e.g. "ATmega328P" becomes "atmega328p".
            if (deviceInformation != null)
            {
                string finalAvrPart = deviceInformation.GetProperty("com.teltarex.gcc.options.mmcu");
                if (!string.IsNullOrEmpty(finalAvrPart))
                {
                    return finalAvrPart;
                }
            }
            return deviceName.ToLower();
        }

        public override IEnumerable<string> GetSupportedToolchainLibraries(string deviceName)
        {


            // The lib folder sits one level above the tool base path, e.g. "C:\t\bin" resolves to
            // "C:\t\" and is searched as "C:\t\avr\lib", including subfolders.
            var libraryNames = from file in Directory.EnumerateFiles(Path.Combine(Path.GetFullPath(Path.Combine(ToolBasePath, @"..\")), @"avr\lib"), "*.a", SearchOption.AllDirectories)
                               select Path.GetFileName(file);

            // GetLibrariesToInclude throws ArgumentException for a platform with no entry in the
            // library list.
            var libsSupportedByPlatform = ToolchainLibraries.GetLibrariesToInclude(_devicePlatform.ToString());
            // Intersect compares names exactly, so a file is kept only if its name matches a
            // platform entry character for character; Distinct merges files of the same name from
            // different subfolders.
            var libs = from library in libraryNames.Distinct().Intersect(libsSupportedByPlatform)
                       select Path.GetFileNameWithoutExtension(library);

            return libs;
        }

    }
}
