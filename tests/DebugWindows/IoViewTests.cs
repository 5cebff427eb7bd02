/*
 * Tests the data behind the I/O view. The first class reads a device's peripherals through the
 * device adapter inside a DeviceHost and checks registers, addresses and bitfield masks; an
 * unknown device gives an empty list. The second class loads a device into the model, then
 * installs a service container as the global service provider, holding the fixture's target
 * service and a status log, and launches a target. The controller, in break mode, reads and writes
 * registers while the log collects what it reports, and Dispose clears the global provider after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.IoView;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Tests.Device;
using Tests.TargetService;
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
                // The names are sorted before comparing, so the test pins which peripherals appear
                // but not their order.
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
                // An unknown device name gives an empty list rather than null or an exception.
                Assert.Empty(new DeviceAdapter(null).GetPeripheralsFromDevice("ATnone"));
            }
        }
    }

    // While the debugger is in break mode the controller reads registers from the current target's memory; it
    // writes them through the debugger's expression evaluator, the shell's automation object.
    [Collection("ATServiceProvider")]
    public class IoViewTargetTests : IClassFixture<BackendFixture>, IDisposable
    {
        private readonly BackendFixture backend;
        private readonly StatusLog status = new StatusLog();
        /// <summary>
        /// IsDebugBreak true makes the controller act as it does while the debugger is in break
        /// mode.
        /// </summary>
        private readonly IoController controller = new IoController(null) { IsDebugBreak = true };

        public IoViewTargetTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        public void Dispose()
        {
            // Clears the global provider so that later tests do not see this test's container.
            ATServiceProvider.SetServiceProvider(null);
        }

        // The model's register of a device, then the target service and a status service as the studio has them,
        // and a launched target.
        private RegisterInstance Register(string device, string name, out DebugTarget target)
        {
            var model = new IoModel(null);
            // The DeviceHost is needed only while the model loads, and it is disposed before the
            // target launches.
            using (new DeviceHost())
                model.ReloadPeripherals(device);
            var host = new ServiceContainer();
            host.AddService(typeof(STargetService), backend.Service);
            host.AddService(typeof(SStatusReportService), status);
            ATServiceProvider.SetServiceProvider(host);
            // Each call launches a new target on the fixture's single tool.
            target = backend.Service.GetTools().Single().CreateDebugTarget();
            IStatus launched;
            Assert.True(target.LaunchSuspended("app.elf", null, true, true, out launched, false, false));
            // Flattens peripherals into groups into registers and picks one by short name; Single
            // throws unless exactly one matches.
            return model.PeripheralGroups.SelectMany(p => p.RegisterGroups).SelectMany(g => g.Registers).Single(r => r.Shortname == name);
        }

        [Fact]
        public void OnABreakARegisterAndItsBitfieldsAreReadFromTheTarget()
        {
            DebugTarget target;
            RegisterInstance sreg = Register("ATmega328P", "SREG", out target);
            IStatus written;
            // Puts 0x82 into SREG's byte in data memory before the controller reads it.
            target.Memory.SetMemory("data", 0x5F, 1, 1, 0, new byte[] { 0x82 }, out written);

            controller.RefreshRegister(sreg);

            Assert.Equal(0x82u, sreg.Value);
            // 0x82 masked with 0x80 gives 0x80, which the view model reports as 1, the field's
            // value at its own bit position.
            Assert.Equal(1u, new RegisterBitfieldViewModel(null, sreg, sreg.Bitfields.Single(b => b.Name == "I")).MaskedValue);
            Assert.Empty(status.Messages);
        }

        [Fact]
        public void WithoutTheAutomationObjectABitfieldWriteIsReportedAndNothingIsWritten()
        {
            DebugTarget target;
            RegisterInstance sreg = Register("ATmega328P", "SREG", out target);

            // No automation object exists here, so the write is refused with a status message.
            controller.SetRegister(sreg, 0x80);

            Assert.Equal(new[] { "Could not get automation object." }, status.Messages);
            MemoryError[] errors;
            // SREG's byte still reads 0, so nothing reached the target.
            Assert.Equal(new byte[] { 0 }, target.Memory.GetMemory("data", 0x5F, 1, 1, 0, out errors));
        }

        [Fact]
        public void ARegisterInAMemoryTheTargetLacksIsReportedAndKeepsItsValue()
        {
            DebugTarget target;
            // This device's OUT register lives in a memory type, "base", that the launched target
            // does not have.
            RegisterInstance output = Register("ATSAMD10C13A", "OUT", out target);

            controller.RefreshRegister(output);

            Assert.Equal(new[] { "The requested memory type (base) was not found." }, status.Errors);
            // Updates stays 0 because the failed read never stores a value.
            Assert.Equal(0u, output.Updates);
        }
    }
}
