/*
 * Checks that the target service lists the tools of the running backend and announces newly listed
 * tools to registered hooks. A studio host registers the fixture's backends as the backend
 * service, and the target service is then fetched through the global service provider. Hooks go
 * onto a process-wide singleton before the host starts. Each test disconnects the service before
 * the host is disposed.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.BackendService;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Tests.TargetService;
using Xunit;

namespace Tests.CoreServices063
{
    [Collection("ATServiceProvider")]
    public class ProvidedTargetServiceTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public ProvidedTargetServiceTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public void TheTargetServiceListsTheToolsOfTheRunningBackEnd()
        {
            using (var studio = new StudioHost())
            {
                // The target service builds its tool list from this backend service; here the list
                // holds only "Simulator".
                studio.AddService(typeof(SBackendService), backend.Backends);
                var service = ATServiceProvider.GetService<STargetService, Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService>();
                Assert.Equal("Simulator", service.GetTools().Single().ToolName);
                service.Disconnect();
            }
        }

        [Fact]
        public void AHookIsToldOfAToolThatComesOntoTheList()
        {
            var hook = new Hook();
            // The pattern is matched against the tool name, and its anchors keep every tool except
            // "Simulator" away from this hook.
            StudioInterface.singleton.RegisterToolConnectHandler("^Simulator$", hook);
            // The kit page's hook, as its package registers it, is told of an EDBG kit on the list too.
            StudioInterface.singleton.RegisterToolConnectHandler(@".*", new Teltarex.PelmeVik.KitToolHook());
            using (var studio = new StudioHost())
            {
                studio.AddService(typeof(SBackendService), backend.Backends);
                var service = ATServiceProvider.GetService<STargetService, Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService>();
                // Adds a tool that cannot be detected by hand, an EDBG over CMSIS, so the list
                // grows to two tools.
                service.AddNonDetectableTarget("com.teltarex.avrdbg.tool.edbg", "com.teltarex.avrdbg.connection.cmsis", string.Empty, "ATML0000");
                Assert.Equal(2, service.GetTools().Count);
                // Only the simulator reaches this hook even though two tools are listed, because
                // the EDBG tool's name does not match the anchored pattern.
                Assert.Equal("Simulator", hook.Connected.Single().ToolName);
                // A tool already on the list is not announced again.
                service.GetTools();
                Assert.Single(hook.Connected);
                service.Disconnect();
            }
        }

        private class Hook : IToolHook
        {
            /// <summary>
            /// A concurrent bag lets the event be recorded from whatever thread raises it without a
            /// lock.
            /// </summary>
            public readonly ConcurrentBag<ToolSDK> Connected = new ConcurrentBag<ToolSDK>();

            public void ToolEvent(ToolSDK t, string theEvent)
            {
                // Only "connected" is recorded and other events are ignored, so the count measures
                // announcements alone.
                if (theEvent == "connected")
                    Connected.Add(t);
            }

            public void ToolMenuShowing(ToolSDK t, ContextMenuStrip menu)
            {
            }
        }
    }
}
