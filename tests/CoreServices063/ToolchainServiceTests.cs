using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Xunit;

namespace Tests.CoreServices063
{
    [Collection("ATServiceProvider")]
    public class ToolchainServiceTests
    {
        // A toolchain provider as the toolchain extensions export it: it names two toolchains and
        // supports one.
        [Export(typeof(IToolchainFactory))]
        public class ProviderExport : IToolchainFactory
        {
            public IToolchain Create(string name) { return new Toolchain(name); }
            public bool Supported(string name) { return name == "com.teltarex.test.C"; }
            public IEnumerable<string> GetCreatableToolchainNames() { return new[] { "com.teltarex.test.C", "com.teltarex.test.Retired" }; }
            public IToolchainPackagesManager GetPackagesManager(string name) { return null; }
        }

        public class Toolchain : IToolchain
        {
            public readonly string Name;
            public Toolchain(string name) { Name = name; }
            public ToolchainInfo Info { get { return null; } }
            public IDeviceSupportInformation GetDeviceSupportInformationProvider() { return null; }
            public IBuildInformation GetBuildInformationProvider() { return null; }
            public IToolchainOptionsControlProvider GetToolchainOptionsControlProvider() { return null; }
            public void Setup(ToolchainPackage package) { }
            public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile) { return null; }
            public Dictionary<string, ulong> GetMemoryUsage(string outputFile) { return null; }
        }

        [Fact]
        public void ListsTheSupportedToolchainsThatTheProvidersExport()
        {
            using (new StudioHost(typeof(ProviderExport)))
            {
                var toolchains = ATServiceProvider.ToolchainService.GetAllToolchains().Cast<Toolchain>();
                Assert.Equal(new[] { "com.teltarex.test.C" }, toolchains.Select(t => t.Name));
                Assert.Throws<ToolchainNotFoundException>(() => ATServiceProvider.ToolchainService.GetPackagesManager("com.teltarex.test.Retired"));
            }
        }
    }
}
