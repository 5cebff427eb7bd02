/*
 * Checks that the code locator built on the target service maps an address to the file and line of
 * the listing entry whose range holds it. It also gathers the lines of an address range and finds
 * nothing past the listed code. DebugHost sets the process-wide service provider, so the test sits
 * in the ATServiceProvider collection, whose tests xUnit never runs in parallel.
 */
using System;
using System.IO;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Utils.CodeNavigation;
using Tests.TargetService;
using Xunit;

namespace Tests.Debugging
{
    [Collection("ATServiceProvider")]
    public class CodeNavigationTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public CodeNavigationTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public void AnAddressLeadsToTheSourceLineThatHoldsIt()
        {
            string main = Path.Combine(Path.GetTempPath(), "main.c");
            using (var host = new DebugHost(backend))
            {
                host.Launch("line 0x0000 " + main + " 3 main", "line 0x0010 " + main + " 4 main", "line 0x0020 " + main + " 6 main");
                ICodeLocator locator = CodeNavigationFactory.CreateCodeLocator(backend.Service);

                CodeLocation location = locator.GetCodeLocation(0x0014);
                Assert.Equal(main, location.File);
                Assert.Equal(4, location.SLine);
                Assert.Equal(new[] { 4, 6 }, locator.GetCodeLocations(0x0012, 0x0020).ConvertAll(l => l.SLine));
                Assert.Null(locator.GetCodeLocation(0x1000 + 0x0020));
            }
        }
    }
}
