/*
 * Tests code coverage over a debug session whose trace is recorded in memory. RecordedTrace acts
 * as the trace service, session and source together and hands out Jump records, each a
 * program-counter jump from one address to another. A test launches the debug host with a line
 * table of address, file, line and function, starts the coverage service, adds jumps, lets the
 * target stop and waits for CoverageChanged before reading line and function coverage. Other tests
 * check how statistics rows sum their children, name a file from the startup project's folder
 * taken from a DTE built with HostObject, and stop after a start the device refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Tests.TargetService;
using HostObject = Tests.Debugging.DebugEngineTests.HostObject;
using Xunit;

namespace Tests.Debugging
{
    // The store client's tracing library has an ITraceSource of its own in the global namespace.
    using ITraceSource = ObvaFen.Services.ITraceSource;

    /// <summary>
    /// xUnit runs the tests of one collection one at a time; these tests replace the shared service
    /// provider and the shell's global provider.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class CoverageTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public CoverageTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// A trace session that hands out the program-counter jumps recorded on the target.
        /// </summary>
        private class RecordedTrace : ITraceService, STraceService, ITraceSession, ITraceSource
        {
            /// <summary>
            /// Locked wherever it is read or written, because a test adds jumps while coverage may
            /// be polling.
            /// </summary>
            public readonly List<IEventRecord> Records = new List<IEventRecord>();
            /// <summary>The device has no trace: activating the source fails.</summary>
            public bool Unsupported;

            public ITraceSession CreateSession(ITarget2 traceTarget) => this;
            public void DestroySession(ITraceSession traceSession) { }
            public ICollection<ITraceSession> Sessions => new ITraceSession[] { this };
            public void SetProperties(Dictionary<string, object> sessionProperties) { }
            public Dictionary<string, object> GetProperties() => new Dictionary<string, object>();
            public ICollection<IEventRecord> GetTraceData(Dictionary<string, object> filter, ulong start, ulong size)
            {
                // start is taken as an index into Records, so a caller asking from the count it
                // already has gets only the newer records: with 6 records, start 2 returns the
                // last 4.
                lock (Records)
                    return Records.Skip((int)start).ToList();
            }
            /// <summary>
            /// Ignores size and returns the list itself, without the lock.
            /// </summary>
            public ICollection<IEventRecord> GetLatestTraceData(Dictionary<string, object> filter, ulong size) => Records;
            /// <summary>
            /// This overload succeeds even when Unsupported is set; only the overload with a status
            /// reports the refusal.
            /// </summary>
            public ITraceSource Activate(TraceSourceType type, Dictionary<string, object> properties) => this;
            public ITraceSource Activate(TraceSourceType type, Dictionary<string, object> properties, out IStatus status)
            {
                if (Unsupported)
                {
                    status = new Status(1, StatusSeverity.Error, "Trace is not supported");
                    // A refused start hands back no trace source.
                    return null;
                }
                status = new Status(0, StatusSeverity.None, string.Empty);
                return this;
            }
            public bool Deactivate(ITraceSource source) => true;
            public bool Deactivate(ITraceSource source, out IStatus status)
            {
                status = new Status(0, StatusSeverity.None, string.Empty);
                return true;
            }
            public ICollection<ITraceSource> TraceSources => new ITraceSource[] { this };
            public ICollection<TraceSourceType> SupportedTraceSourceTypes => new[] { TraceSourceType.Pc };
            public ITraceSession Session => this;
            public TraceSourceType TraceSourceType => TraceSourceType.Pc;
            public string Id => "pc";
        }

        private class Jump : INonSeqPCChangeEventRecord
        {
            public Jump(ulong from, ulong to)
            {
                ProgramCounter = from;
                BranchToAddress = to;
            }

            /// <summary>
            /// Only ProgramCounter and BranchToAddress carry data; index, cycle, time and exception
            /// fields are all 0.
            /// </summary>
            public uint Index => 0;
            public ulong Cycle => 0;
            public ulong ProgramCounter { get; }
            public ulong TimeOffsetMilliseconds => 0;
            public EventRecordType Type => EventRecordType.NonSequentialPc;
            public ulong BranchToAddress { get; }
            public bool IsExceptionRecord => false;
            public ulong ExceptionReturn => 0;
        }

        [Fact]
        public void TheLinesBetweenTracedJumpsAreCoveredWhenTheTargetStops()
        {
            // The source files are never read: the paths only name lines in the line table.
            string dir = Path.GetTempPath();
            string main = Path.Combine(dir, "main.c"), led = Path.Combine(dir, "led.c");
            var trace = new RecordedTrace();
            using (var host = new DebugHost(backend, trace))
            {
                DebugTarget target = host.Launch(
                    "line 0x0000 " + main + " 3 main", "line 0x0004 " + main + " 4 main", "line 0x0008 " + main + " 5 main",
                    "line 0x000C " + main + " 7 main", "line 0x0010 " + led + " 2 toggle", "line 0x0014 " + led + " 3 toggle",
                    "line 0x0018 " + led + " 4 toggle");
                var service = new CoverageService();
                ICoverageTracker tracker = service.GetCoverageTracker();
                var changed = new ManualResetEvent(false);
                tracker.CoverageChanged += (s, e) => { if (tracker.IsLineCovered(main, 4)) changed.Set(); };
                Assert.True(service.StartCoverage(new Dictionary<string, object>()));

                // main calls toggle at line 5, toggle returns to line 7, which loops on itself three times.
                lock (trace.Records)
                    trace.Records.AddRange(new[] { new Jump(0x0002, 0x0004), new Jump(0x0008, 0x0010), new Jump(0x0014, 0x000C),
                        new Jump(0x000C, 0x000C), new Jump(0x000C, 0x000C), new Jump(0x000C, 0x000C) });
                IStatus status;
                // A breakpoint at 0x20, past the whole line table, gives the resumed target a
                // place to stop; per the test's name, coverage is taken when it stops.
                Assert.True(target.BreakpointsProxy.Add(new BreakpointData(new Dictionary<string, object> { { "ID", "cov" }, { "Location", 0x20 } })));
                Assert.True(target.Resume(0, 0, out status));
                Assert.True(changed.WaitOne(5000));

                IFileCoverage mainCoverage = tracker.GetFileCoverage(main);
                Assert.False(mainCoverage.IsLineCovered(3));
                Assert.True(mainCoverage.IsLineCovered(4) && mainCoverage.IsLineCovered(5));
                Assert.Equal(3u, mainCoverage.GetLineHitCount(7));
                FunctionCoverage toggle = tracker.GetFileCoverage(led).GetFunctionCoverage("toggle");
                Assert.Equal(3, toggle.CompiledLines);
                Assert.Equal(2, toggle.CoveredLines);
                Assert.True(service.StopCoverage());
                // Breakpoints are removed by their ID.
                target.BreakpointsProxy.Remove(new List<string> { "cov" });
            }
        }

        [Fact]
        public void AFileRowWithoutCountsIsCountedOnceInTheRowAboveIt()
        {
            // A file row carries no counts of its own and sums its functions, as the statistics list builds it.
            var file = new StatisticsData("main.c", null);
            file.Items.Add(new StatisticsData("main", null, StatisticsType.Function, 3, 10));
            file.Items.Add(new StatisticsData("toggle", null, StatisticsType.Function, 5, 10));
            var folder = new StatisticsData("src", null);
            folder.Items.Add(file);

            // The folder counts the file's sums once: uncovered 3 + 5 = 8, compiled 10 + 10 = 20,
            // so 12 of 20 lines are covered, 60 percent.
            Assert.Equal(8, folder.UnCoveredLines);
            Assert.Equal(20, folder.TotalCompiledLines);
            Assert.Equal(60, folder.Percentage);
        }

        [Fact]
        public void TheStatisticsNameACoveredFileByItsPathInTheStartupProjectsFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "Blink"), main = Path.Combine(dir, "src", "main.c");
            var trace = new RecordedTrace();
            trace.Records.AddRange(new[] { new Jump(0x0002, 0x0004), new Jump(0x0006, 0x0004) });
            // Kept to be put back in the finally block, which runs before the host is disposed.
            object shell = ShellGlobalProvider.Field.GetValue(null);
            using (var host = new DebugHost(backend, trace))
            try
            {
                host.Launch("line 0x0000 " + main + " 3 main", "line 0x0004 " + main + " 4 main");
                var service = new CoverageService();
                ICoverageTracker tracker = service.GetCoverageTracker();
                var changed = new ManualResetEvent(false);
                tracker.CoverageChanged += (s, e) => changed.Set();
                Assert.True(service.StartCoverage(new Dictionary<string, object>()));
                Assert.True(changed.WaitOne(5000));
                Assert.True(service.StopCoverage());

                // The solution's startup project, Blink, whose folder holds the covered file.
                var blink = HostObject.Create<EnvDTE.Project>(new Dictionary<string, object> { { "UniqueName", "Blink.cppproj" }, { "Object", HostObject.Create<IProjectHandle>(new Dictionary<string, object> { { "ProjectFolder", dir } }) } });
                var dte = HostObject.Create<EnvDTE.DTE>(new Dictionary<string, object> { { "Solution", HostObject.Create<EnvDTE.Solution>(new Dictionary<string, object> {
                    { "IsOpen", true }, { "SolutionBuild", HostObject.Create<EnvDTE.SolutionBuild>(new Dictionary<string, object> { { "StartupProjects", new object[] { "Blink.cppproj" } } }) },
                    { "Projects", HostObject.Create<EnvDTE.Projects>(new Dictionary<string, object> { { "GetEnumerator", new Func<object>(() => new[] { blink }.GetEnumerator()) } }) } }) } });
                // The global provider now answers only the DTE.
                ShellGlobalProvider.Field.SetValue(null, new Microsoft.VisualStudio.Shell.ServiceProvider(new ShellGlobalProvider.OneService(typeof(EnvDTE.DTE), dte)));

                // The covered file is named by its path under the project folder, with a forward
                // slash.
                Assert.Equal("src/main.c", new StatisticsDataPopulator().GetStatisticsDataList(tracker).Single().Name);
            }
            finally
            {
                ShellGlobalProvider.Field.SetValue(null, shell);
            }
        }

        [Fact]
        public void StopReturnsAfterAStartTheDeviceRefused()
        {
            var trace = new RecordedTrace { Unsupported = true };
            using (var host = new DebugHost(backend, trace))
            {
                host.Launch("line 0x0000 " + Path.Combine(Path.GetTempPath(), "main.c") + " 3 main");
                var service = new CoverageService();
                // Activating the trace source fails with Unsupported set, so the start reports
                // false.
                Assert.False(service.StartCoverage(new Dictionary<string, object>()));

                // Stopping waits for the trace polling, which runs even though the start failed.
                Task<bool> stop = Task.Run(() => service.StopCoverage());
                Assert.True(stop.Wait(5000));
                Assert.True(stop.Result);
            }
        }
    }
}
