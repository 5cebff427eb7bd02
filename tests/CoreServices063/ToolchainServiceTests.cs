/*
 * Checks how the toolchain service builds its list from toolchain factories that a studio host
 * composes. In the first test a factory names two toolchains but supports one; only that one is
 * listed, and asking for the other's package manager throws. In the second test the GCC factory is
 * loaded by reflection and picks up a flavour installed through the host's extension manager. The
 * toolchain's base path is then taken from that flavour's install folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc;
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
            /// <summary>
            /// Supported is the filter: "Retired" can be created but is unsupported, so the service
            /// leaves it out of GetAllToolchains.
            /// </summary>
            public bool Supported(string name) { return name == "com.teltarex.test.C"; }
            public IEnumerable<string> GetCreatableToolchainNames() { return new[] { "com.teltarex.test.C", "com.teltarex.test.Retired" }; }
            public IToolchainPackagesManager GetPackagesManager(string name) { return null; }
        }

        /// <summary>
        /// Records only its name, so the test can read back which names the service created; every
        /// other member returns null or does nothing.
        /// </summary>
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
                // As an unsupported name, "Retired" counts as unknown to the service, which throws
                // ToolchainNotFoundException.
                Assert.Throws<ToolchainNotFoundException>(() => ATServiceProvider.ToolchainService.GetPackagesManager("com.teltarex.test.Retired"));
            }
        }

        [Fact]
        public void ListsTheAvrGccToolchainsOnTheFlavourThatTheExtensionManagerKeeps()
        {
            // An AVR GCC flavour installed as an extension of the shell.
            var flavour = new InstalledExtension(new ExtensionHeader { Identifier = "avrgcc.3.7", Name = "AVR GCC 3.7" }, "/opt/avrgcc-3.7");
            // These two content entries are what mark the extension as a flavour the GCC factory
            // takes up, with toolchain type "3.7".
            flavour.Content.Add(new ExtensionContent("com.Teltarex.AVRGCC8", ""));
            flavour.Content.Add(new ExtensionContent("ToolchainType", "3.7"));
            // The factory type is looked up by its full name in the assembly that holds
            // C8BitToolchain, then handed to the host to compose.
            var factory = typeof(C8BitToolchain).Assembly.GetType("Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.AVRGCCToolchainFactory");
            using (var host = new StudioHost(factory))
            {
                // The flavour is installed after the host starts but before the toolchains are
                // listed.
                host.Extensions.Install(flavour);
                // A toolchain not yet set up on a package takes the first flavour found.
                var c = ATServiceProvider.ToolchainService.GetAllToolchains().OfType<C8BitToolchain>().Single();
                // The base path is the install folder plus avr8-gnu-toolchain/bin, joined with the
                // platform's separator.
                Assert.Equal(Path.Combine("/opt/avrgcc-3.7", "avr8-gnu-toolchain", "bin"), c.PackageInfo.BasePath);
            }
        }
    }
}
