using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.TargetView;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Tests.TargetService;
using Xunit;

namespace Tests.DebugWindows
{
    public class TargetViewTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public TargetViewTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public void ToolsOnASerialPortAndOnTheNetworkAreAddedAndSelfTested()
        {
            // As the add-target dialog adds them: the chosen port, or host:port, with no host.
            KnownTool serial = backend.Service.AddNonDetectableTarget("com.teltarex.avrdbg.tool.stk500", "com.teltarex.avrdbg.connection.serial", string.Empty, "COM3");
            KnownTool ip = backend.Service.AddNonDetectableTarget("com.teltarex.avrdbg.tool.jtagiceone", "com.teltarex.avrdbg.connection.tcp", string.Empty, "127.0.0.1:4712");
            Assert.Contains(serial, backend.Service.GetTools());
            Assert.Contains(ip, backend.Service.GetTools());

            var properties = new TargetPropertyItem(ip);
            Assert.Equal("127.0.0.1:4712", properties.Port);
            Assert.Equal("127.0.0.1:4712", properties.SerialNumber);
            Assert.Equal("Unknown", properties.Type);

            // The attached tool passes its self-test; the back end knows no such tool as the added one, whose
            // self-test fails with the back end's answer.
            string details;
            IStatus status;
            Assert.True(backend.Service.GetTools().First().RunToolSelfTest(out details, out status));
            Assert.Equal("Self-test passed", details);
            Assert.False(ip.RunToolSelfTest(out details, out status));
            Assert.Equal(StatusSeverity.Error, status.Severity);
            Assert.Equal(status.Message, details);
        }
    }
}
