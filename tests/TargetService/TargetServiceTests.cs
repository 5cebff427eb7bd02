/*
 * Starts a back end executable on a free loopback port once per test class, attaches a backend
 * service and a target service to it, and drives the target service against it. The tests list
 * tools, launch a debug target, access memory and registers, stop at a breakpoint, send an unknown
 * command and hit a refused connection. All tests share one fixture, so each Launch makes a new
 * current target on the same back end. Dispose disconnects first and then kills the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.BackendService;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Xunit;

namespace Tests.TargetService
{
    /// <summary>
    /// The back end stand-in runs on a free loopback port; the backend service attaches to it through its options.
    /// </summary>
    public class BackendFixture : IDisposable
    {
        internal readonly BackendService Backends = new BackendService();
        public readonly IBackend Backend;
        public readonly Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService Service;
        private readonly Process process;

        public BackendFixture()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "atbackend.exe");
            // Binding port 0 lets the system choose a free port, which is read back and released;
            // nothing reserves it until the back end binds it.
            ushort port = FreePort();
            process = Process.Start(new ProcessStartInfo(path, "--port=" + port) { UseShellExecute = false, RedirectStandardOutput = true });
            Backend = Backends.CreateBackend(new BackendOptionsRemote("127.0.0.1", port));
            // Start must attach before any test uses the service.
            Assert.True(Backend.Start());
            Service = new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService(Backends);
        }

        public static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return (ushort)port;
        }

        public void Dispose()
        {
            // Disconnecting before the kill closes the link while the back end is still alive.
            Service.Disconnect();
            process.Kill();
            process.WaitForExit();
        }
    }

    public class TargetServiceTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture fixture;

        public TargetServiceTests(BackendFixture fixture)
        {
            this.fixture = fixture;
        }

        private DebugTarget Launch()
        {
            // The back end offers exactly one tool; Single throws if there are none or several.
            KnownTool tool = fixture.Service.GetTools().Single();
            DebugTarget target = tool.CreateDebugTarget();
            target.DeviceName = "ATmega328P";
            IStatus status;
            // If the launch fails, the status message becomes the assertion's message.
            Assert.True(target.LaunchSuspended("app.elf", null, true, true, out status, false, false), status.Message);
            return target;
        }

        [Fact]
        public void ConnectsToTheBackEndAndListsItsTools()
        {
            Assert.True(fixture.Backend.IsRunning);
            Assert.Equal("127.0.0.1", fixture.Backend.ConnectedHost);
            KnownTool tool = fixture.Service.GetTools().Single();
            Assert.Equal("Simulator", tool.ToolName);
            Assert.Equal("SIM-1", tool.ToolSerialNumber);
            Assert.True(tool.IsSimulator());
        }

        [Fact]
        public void StartsADebugTargetAndReadsAndWritesMemoryAndRegisters()
        {
            DebugTarget target = Launch();
            Assert.Same(target, fixture.Service.GetCurrentTarget());
            Assert.NotNull(target.ProcessesContextid);

            IStatus status;
            string data = target.GetMemType("SRAM");
            // Writes bytes 1, 2, 3 at 0x100; an empty error list means all three were written.
            Assert.Empty(target.Memory.SetMemory(data, 0x100, 1, 3, 0, new byte[] { 1, 2, 3 }, out status));
            MemoryError[] errors;
            Assert.Equal(new byte[] { 1, 2, 3 }, target.Memory.GetMemory(data, 0x100, 1, 3, 1, out errors));
            // A read starting at 0xFFFF fails: it gives null, and the first error carries that
            // start address.
            Assert.Null(target.Memory.GetMemory(data, 0xFFFF, 1, 4, 1, out errors));
            Assert.Equal(0xFFFFul, errors[0].addr);

            // Set returns true on success, and a fresh RefreshRegisters shows the new value.
            Assert.True(target.RefreshRegisters()["R16"].Set(0x5A));
            Assert.Equal(0x5Aul, target.RefreshRegisters()["R16"].m_val);
        }

        [Fact]
        public void StopsAtABreakpointAfterRun()
        {
            DebugTarget target = Launch();
            var halted = new ManualResetEvent(false);
            DebugTarget.TargetHaltedEventArgs args = null;
            // The listener is added before Resume so the halt event can't arrive unobserved.
            target.AddBreakedListener((sender, e) => { args = (DebugTarget.TargetHaltedEventArgs)e; halted.Set(); });
            Assert.True(target.BreakpointsProxy.Add(new BreakpointData(new Dictionary<string, object> { { "ID", "bp1" }, { "Location", 0x40 } })));

            IStatus status;
            Assert.True(target.Resume(0, 0, out status));
            // Waits up to five seconds for the halt at the breakpoint's location, 0x40.
            Assert.True(halted.WaitOne(5000));
            Assert.Equal(0x40u, args.PC);
            Assert.Equal("Breakpoint", args.Reason);
            Assert.Equal(0x40ul, target.RefreshRegisters()["PC"].m_val);
            Assert.True(target.BreakpointsProxy.Remove(new List<string> { "bp1" }));
        }

        [Fact]
        public void ACommandTheBackEndDoesNotKnowComesBackAsAnError()
        {
            IStatus status;
            KnownTool tool = fixture.Service.GetTools().Single();
            Assert.False(tool.CheckFirmware(out status));
            Assert.Equal(StatusSeverity.Error, status.Severity);
            Assert.Contains("not recognized", status.Message);
        }

        [Fact]
        public void ARefusedConnectionIsReportedAsNotConnected()
        {
            // FreePort returns a port nobody listens on, so the connect is refused; a
            // ConnectTimeout of 0 keeps the attempt short.
            var service = new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService("127.0.0.1", BackendFixture.FreePort()) { ConnectTimeout = 0 };
            IStatus status = service.Connect();
            Assert.False(status.IsOk());
            Assert.Equal((int)ServiceErrors.Target_StatusCode_NotConnected, status.StatusCode);
            // A service that isn't connected lists no tools rather than throwing.
            Assert.Empty(service.GetTools());
        }
    }
}
