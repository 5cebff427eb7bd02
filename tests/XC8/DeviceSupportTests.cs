/*
 * Checks two things. First, XC8 device support for devices served through a DeviceHost. Second,
 * that the pack option and the mdfp existence check follow a pack description file placed in a
 * temporary pack folder. The environment variable named by XC8MdfpPathProvider selects that pack
 * for the whole process, so it is cleared in finally.
 */
using System;
using System.IO;
using ObvaFen.Services;
using Tests.Device;
using Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport;
using Toolchain.XC8ToolchainProvider.XC8Common.ToolchainOptionsHelper;
using XC8ToolchainOptions.C.ToolchainOptionsUtility;
using Xunit;

namespace Tests.XC8
{
    [Collection("ATServiceProvider")]
    public class DeviceSupportTests
    {
        [Fact]
        public void SupportsEightBitAvrDevicesOutsideTheExclusionList()
        {
            // Builds the path of the ATmega328P device file in the Devices folder next to the
            // device service assembly. The ATtiny12 entry below reuses this same file.
            string atmega = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Teltarex.VsIde.AvrStudio.Services.DeviceService.DeviceInfoService).Assembly.CodeBase).LocalPath), "Devices", "ATmega328P.xml");
            // ATtiny12 is registered as an AVR8 device of the tinyAVR family, so its refusal
            // cannot come from its architecture.
            using (new DeviceHost(DeviceHost.Entry("ATtiny12", "tinyAVR", "AVR8", atmega)))
            {
                var support = new XC8DeviceSupport();

                Assert.True(support.isDeviceSupported("ATmega328P"));
                // This device has no entry in the host and is refused.
                Assert.False(support.isDeviceSupported("ATSAMD10C13A"));
                Assert.False(support.isDeviceSupported("ATtiny12"));
            }
        }

        [Fact]
        public void ThePackOptionNamesTheDeviceFolderThePackDescriptionGives()
        {
            // Gives the folder shape tempRoot/ATmega_DFP/1.4.1, with an xc8 subfolder that the
            // option must point at.
            string pack = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xc8" + Guid.NewGuid().ToString("N"), "ATmega_DFP", "1.4.1")).FullName;
            Directory.CreateDirectory(Path.Combine(pack, "xc8"));
            // The description lists only ATmega328P, with an xc8 extension element.
            File.WriteAllText(Path.Combine(pack, "Teltarex.ATmega_DFP.pdsc"),
                "<package xmlns:mchp='http://crownking/pack-device-norvador-extension'><devices><family>" +
                "<device Dname='ATmega328P'><environment name='norvador'><mchp:extension><mchp:xc8 name='xc8'/></mchp:extension></environment></device>" +
                "</family></devices></package>");
            // Must be set before the helper and providers are created, since they read the pack
            // path from the environment.
            Environment.SetEnvironmentVariable(XC8MdfpPathProvider.PackPathEnvironmentVariableName, pack);
            try
            {
                var helper = new XC8ToolchainHelper();

                // The option is the quoted xc8 folder with one space before and one after.
                Assert.Equal(" -mdfp=\"" + Path.Combine(pack, "xc8") + "\" ", helper.GetPackOptions("ATmega328P"));
                Assert.True(new XC8MdfpPathProvider().IsMdfpPathExistsForCurrentPack("ATmega328P"));
                // ATmega4809 is not in the description, so no mdfp path exists for it.
                Assert.False(new XC8MdfpPathProvider().IsMdfpPathExistsForCurrentPack("ATmega4809"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(XC8MdfpPathProvider.PackPathEnvironmentVariableName, null);
                // Going two levels up from the version folder deletes the whole unique temp
                // folder.
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(pack)), true);
            }
        }
    }
}
