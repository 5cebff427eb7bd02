/*
 * Exercises the device service as DeviceHost installs it. The tests list the device descriptions
 * in the Devices folder and read one device's memories, fuses, registers and features. They also
 * merge adjacent address-space segments, check erase-type text, and expect null for unknown names
 * or for a description lacking a device element. Every test except the erase-type one works inside
 * a DeviceHost, whose disposal clears the global provider. The xUnit collection is shared with
 * GccToolchainTests, so these tests never replace that provider at the same time as those.
 */
using System;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using Xunit;

namespace Tests.Device
{
    [Collection("ATServiceProvider")]
    public class DeviceServiceTests
    {
        /// <summary>
        /// Read anew on each use, so it returns whatever device service the current global provider
        /// gives.
        /// </summary>
        private static IDeviceInfoService Service
        {
            get { return ATServiceProvider.DeviceService; }
        }

        [Fact]
        public void ListsTheShippedDevices()
        {
            using (new DeviceHost())
            {
                // Ordinal order puts "ATSAMD10C13A" first because uppercase 'S' sorts before
                // lowercase 'm'.
                Assert.Equal(new[] { "ATSAMD10C13A", "ATmega328P" }, Service.GetDevicesAsString().OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(new[] { "ATmega", "SAMD" }, Service.GetDevices().Select(d => d.Family).OrderBy(f => f));
                Assert.Equal(Platforms.ARM, Service.GetPlatform("ATSAMD10C13A"));
            }
        }

        [Fact]
        public void ReadsADeviceByName()
        {
            using (new DeviceHost())
            {
                // The lowercase name still finds ATmega328P, so lookup ignores case.
                IDevice device = Service.GetDeviceFromName("atmega328p");
                Assert.Equal("AVR8", device.Architecture);
                Assert.Equal(0x1E950Fu, device.Signature);
                Assert.Equal("prog", device.GetAddressSpace("flash").Id);
                Assert.Equal(0x8000ul, device.GetMemorySize("flash"));
                Assert.Equal(0x800ul, device.GetMemorySize("data"));
                Assert.Equal(new[] { "LOW", "HIGH" }, device.GetFuses().Single().Registers.Select(r => r.Name));
                // Registers[1] is the HIGH fuse register, given the LOW, HIGH order checked on the
                // previous line.
                IBitfield bootsz = device.GetFuses().Single().Registers[1].Bitfields[0];
                Assert.Equal(0x06u, bootsz.Mask);
                Assert.Equal(4, bootsz.Values.Value.Count);
                IRegister portb = device.Peripherals.Single(p => p.Name == "PORTB").RegisterGroups.Single().Registers[0];
                Assert.Equal(0x25u, portb.Address);
                Assert.True(device.HasRegister("Lockbits"));
                Assert.True(device.HasFeature(FeatureTypes.LastPc));

                IDevice sam = Service.GetDeviceFromName("ATSAMD10C13A");
                Assert.Equal("base", sam.GetAddressSpace("flash").Id);
                Assert.Equal(0x41004410u, sam.Peripherals.Single().RegisterGroups.Single().Registers[1].Address);
            }
        }

        [Fact]
        public void MergesNeighbouringSegments()
        {
            using (new DeviceHost())
            {
                var io = Service.GetDeviceFromName("ATmega328P").GetAddressSpaceSegmentsMerged("data", "io");
                // The io segments of the data space come back as one segment starting at 0x20 with
                // size 0xE0, so it ends at 0x100.
                Assert.Equal(new[] { 0x20ul, 0xE0ul }, new[] { io.Single().Start, io.Single().Size });

                var fuses = Service.GetDeviceFromName("ATSAMD10C13A").GetAddressSpaceSegmentsMerged("base", "fuses");
                // Three starts remain, so segments with gaps between them stay separate; only the
                // third one's size is checked.
                Assert.Equal(new ulong[] { 0x800000, 0x802000, 0x806000 }, fuses.Select(s => s.Start));
                Assert.Equal(0x10ul, fuses[2].Size);
            }
        }

        [Fact]
        public void GivesEraseTypesTheirText()
        {
            Assert.Equal("Erase Chip", new EraseType(EraseTypes.CHIPERASE).ToString());
            // Two different erase types share one description text.
            Assert.Equal(new EraseType(EraseTypes.XMEGA_USER_SIGNATURE).Description, new EraseType(EraseTypes.ARM_USERSIGNATURE).Description);
            Assert.Equal(-1, (int)EraseTypes.INVALID);
        }

        [Fact]
        public void UnknownDeviceIsNull()
        {
            using (new DeviceHost())
            {
                Assert.Null(Service.GetDeviceFromName("ATmega9999"));
                // An empty name gives null and does not throw.
                Assert.Null(Service.GetDeviceFromName(""));
            }
        }

        [Fact]
        public void DescriptionWithoutDeviceIsLeftOut()
        {
            string file = Path.Combine(Path.GetTempPath(), "ATbroken.xml");
            // The file has the root element but no devices/device element for the parser to read.
            File.WriteAllText(file, "<avr-tools-device-file><variants/></avr-tools-device-file>");
            using (new DeviceHost(DeviceHost.Entry("ATbroken", "ATmega", "AVR8", file)))
            {
                Assert.Null(Service.GetDeviceFromName("ATbroken"));
                // The broken entry is left out of the parsed devices, so only the two shipped ones
                // are counted, yet its name is still listed from the pack entry.
                Assert.Equal(2, Service.GetDevices().Count());
                Assert.Contains("ATbroken", Service.GetDevicesAsString());
            }
            File.Delete(file);
        }
    }
}
