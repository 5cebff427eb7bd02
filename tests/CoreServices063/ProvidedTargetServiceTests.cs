using System.Linq;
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
                studio.AddService(typeof(SBackendService), backend.Backends);
                var service = ATServiceProvider.GetService<STargetService, Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService>();
                Assert.Equal("Simulator", service.GetTools().Single().ToolName);
                service.Disconnect();
            }
        }
    }
}
