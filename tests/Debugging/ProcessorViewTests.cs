/*
 * Tests the processor view's rows against a launched target and against a fixed adapter. One test
 * reads PC before running, sets R26 and R27, runs to a breakpoint, then refreshes the model's
 * adapter and checks the PC and X rows; the other feeds a cycle count to the stop watch.
 */
using System.Collections.Generic;
using System.Threading;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.ProcessorView;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Tests.TargetService;
using Xunit;

namespace Tests.Debugging
{
    [Collection("ATServiceProvider")]
    public class ProcessorViewTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public ProcessorViewTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public void TheRegisterRowsShowTheTargetAsItStopped()
        {
            using (var host = new DebugHost(backend))
            {
                // An empty listing is enough, since only registers and a breakpoint are used.
                DebugTarget target = host.Launch();
                var model = new ProcessorModel();
                // Rows read the adapter's snapshot, so it is taken before the first Update.
                model.Adapter.Refresh();
                var pc = new RegisterListEntry("PC", "Program Counter", model.Adapter);
                var x = new CompositeRegisterListEntry("xregister", "X Register", new[] { "R26", "R27" }, model.Adapter);
                pc.Update();
                Assert.Equal("0x00000000", pc.Content);

                // Set by the target's break listener, so the test can wait for the stop.
                var halted = new ManualResetEvent(false);
                target.AddBreakedListener((s, e) => halted.Set());
                target.RefreshRegisters()["R26"].Set(0x34);
                target.RefreshRegisters()["R27"].Set(0x12);
                Assert.True(target.BreakpointsProxy.Add(new BreakpointData(new Dictionary<string, object> { { "ID", "pv" }, { "Location", 0x40 } })));
                IStatus status;
                Assert.True(target.Resume(0, 0, out status));
                Assert.True(halted.WaitOne(5000));

                // On a stop the view refreshes the snapshot and updates every row.
                model.Adapter.Refresh();
                pc.Update();
                x.Update();
                Assert.Equal(0x40ul, pc.Value);
                // PC was 0 at the earlier Update, so it is flagged as changed.
                Assert.True(pc.IsChanged);
                Assert.Equal("0x00000040", pc.Content);
                // R27 gives the high byte and R26 the low: 0x12, 0x34 give 0x1234.
                Assert.Equal(0x1234ul, x.Value);
                Assert.Equal("0x1234", x.Content);
                // Removed by its ID, so it does not stay on the shared fixture's target.
                target.BreakpointsProxy.Remove(new List<string> { "pv" });
            }
        }

        [Fact]
        public void TheStopWatchShowsTheTimeOfTheCycleCountAtTheFrequency()
        {
            // 1500 cycles at the default frequency, 1 MHz.
            var stopWatch = new StopWatchListEntry("stopwatch", "Stop Watch", new CycleCounter { Cycles = 1500 });

            stopWatch.Update();

            Assert.Equal("1500.000 µs", stopWatch.Content);
        }

        /// <summary>
        /// Answers every key with Cycles, at size 8, and is read-only.
        /// </summary>
        private sealed class CycleCounter : IProcessorAdapter
        {
            public ulong Cycles;
            public void Connect() { }
            public void Refresh() { }
            public string[] GetRegisterKeys() { return new[] { "CYCLE_COUNTER" }; }
            public uint GetRegisterSize(string key) { return 8; }
            public bool SetRegisterValue(string key, ulong value) { return false; }
            public ulong GetRegisterValue(string key) { return Cycles; }
            public bool IsWritable(string key) { return false; }
        }
    }
}
