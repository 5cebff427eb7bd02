using System.Collections.Generic;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Debugging.IoView;
using Tests.Device;
using Xunit;

namespace Tests.DebugWindows
{
    [Collection("ATServiceProvider")]
    public class IoViewTests
    {
        // The view's model and controller name the WPF view, which cannot load here: the peripheral tree is
        // built by the adapter they read it from.
        [Fact]
        public void TheDevicesPeripheralsAreListedWithTheirRegistersAndBitfields()
        {
            using (new DeviceHost())
            {
                IList<Peripheral> peripherals = new DeviceAdapter(null).GetPeripheralsFromDevice("ATmega328P");
                Assert.Equal(new[] { "CPU", "PORTB" }, peripherals.Select(p => p.Name).OrderBy(n => n));
                RegisterInstance sreg = peripherals.Single(p => p.Name == "CPU").RegisterGroups.Single().Registers.Single(r => r.Shortname == "SREG");
                Assert.Equal(0x5Fu, sreg.Address);
                Assert.Equal("data", sreg.AddressSpace.Name);
                Assert.Equal(0x80u, sreg.Bitfields.Single(b => b.Name == "I").Mask);
            }
        }

        [Fact]
        public void AnUnknownDeviceHasNoPeripherals()
        {
            using (new DeviceHost())
            {
                Assert.Empty(new DeviceAdapter(null).GetPeripheralsFromDevice("ATnone"));
            }
        }
    }
}
