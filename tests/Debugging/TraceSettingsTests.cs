using System;
using System.Collections.Generic;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting;
using Tests.TargetService;
using Xunit;

namespace Tests.Debugging
{
    [Collection("ATServiceProvider")]
    public class TraceSettingsTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public TraceSettingsTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// The startup project's device: 4 KB of RAM at 0x20000000, with MTB or a software (Nano) trace buffer.
        /// </summary>
        private class Device : IDevicePropertyReader
        {
            private readonly bool mtb;

            public Device(bool mtb)
            {
                this.mtb = mtb;
            }

            public bool IsMtbSupported() => mtb;
            public bool IsNanoTraceSupported() => !mtb;
            public ulong GetRAMStartAddress() => 0x20000000;
            public ulong GetRAMSize() => 0x1000;
        }

        /// <summary>
        /// The selector that TraceSettingsSelectorFactory builds for the device (its first check, for the
        /// simulator, asks the Shell for the startup project, which can't run here).
        /// </summary>
        private TraceSettingsSelector Selector(Device device)
        {
            var expressions = new ExpressionValueCalculator(backend.Service);
            TraceSettingsValidator validator = device.IsMtbSupported() ? new MtbTraceSettingsValidator(device) : (TraceSettingsValidator)new NanoTraceSettingsValidator(device);
            var calculators = new List<ITraceSettingsCalculator> { new TraceSettingsCalculator(new STraceSettingsFinder(expressions), validator) };
            if (device.IsMtbSupported())
                calculators.Insert(0, new TraceSettingsCalculator(new LTraceSettingsFinder(expressions), validator));
            return new TraceSettingsSelector(calculators);
        }

        [Fact]
        public void EachTraceKindFindsItsBufferInTheProgramAndAMisfitBufferIsRefused()
        {
            using (var host = new DebugHost(backend))
            {
                Assert.Equal(30ul, new SimulatorTraceSettingsSelector().SelectTraceSettings()[TraceSettings.TraceSize]);

                // MTB: the linker script's section comes first.
                host.Launch("symbol _smtb 0x20000400 0", "symbol _emtb 0x20000800 0", "symbol __tracebuffer__ 0x20000100 0", "symbol __tracebuffersize__ 0x20000500 256");
                var settings = Selector(new Device(true)).SelectTraceSettings();
                Assert.Equal(0x20000400ul, settings[TraceSettings.StartAddress]);
                Assert.Equal(0x400ul, settings[TraceSettings.TraceSize]);

                // MTB without the section: the source code's buffer, which must be aligned to its size.
                host.Launch("symbol __tracebuffer__ 0x20000100 0", "symbol __tracebuffersize__ 0x20000500 256");
                settings = Selector(new Device(true)).SelectTraceSettings();
                Assert.Equal(0x20000100ul, settings[TraceSettings.StartAddress]);
                Assert.Equal(256ul, settings[TraceSettings.TraceSize]);

                // Nano trace: word-aligned buffer; one of 258 bytes is refused.
                host.Launch("symbol __tracebuffer__ 0x20000104 0", "symbol __tracebuffersize__ 0x20000500 258");
                var refused = Assert.Throws<AggregateException>(() => Selector(new Device(false)).SelectTraceSettings());
                Assert.Equal(TraceSettingsStatus.TraceSizeNotValid, ((TraceSettingsException)refused.InnerExceptions.Single()).Status);

                // A program without the symbols has no settings to find.
                host.Launch("symbol main 0x0000 0");
                refused = Assert.Throws<AggregateException>(() => Selector(new Device(false)).SelectTraceSettings());
                Assert.Equal(TraceSettingsStatus.SymbolsNotDefined, ((TraceSettingsException)refused.InnerExceptions.Single()).Status);
            }
        }

        [Fact]
        public void AnMtbBufferOfSizeZeroIsRefused()
        {
            using (var host = new DebugHost(backend))
            {
                host.Launch("symbol __tracebuffer__ 0x20000100 0", "symbol __tracebuffersize__ 0x20000500 0");

                var refused = Assert.Throws<AggregateException>(() => Selector(new Device(true)).SelectTraceSettings());
                Assert.Equal(TraceSettingsStatus.StartAddressNotValid | TraceSettingsStatus.TraceSizeNotValid,
                    ((TraceSettingsException)refused.InnerExceptions.Last()).Status);
            }
        }
    }
}
