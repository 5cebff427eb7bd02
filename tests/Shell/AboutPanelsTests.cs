/*
 * Checks the text of two About panels. Each test registers a framework version service and a
 * toolchain service on the global ATServiceProvider, then compares the panels' Description strings
 * with what those services list. The services are minimal classes in which only the members the
 * panels read return data, and the rest return null. The constructor runs WpfStandIn.Install
 * before each test, and Dispose clears the global provider afterwards so later tests do not see
 * these services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrSoftwareFrameworkInfo;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrToolchainInfo;
using Xunit;

namespace Tests.Shell
{
    /// <summary>
    /// Tests in this collection share the global ATServiceProvider, so xUnit does not run them in
    /// parallel.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class AboutPanelsTests : IDisposable
    {
        /// <summary>
        /// One class acts as both the service and a version entry; GetInstalledAsfVersions returns
        /// two new instances, each carrying only VersionText.
        /// </summary>
        private class Framework : IAsfVersionInfoService, IAsfVersionInfo
        {
            public string VersionText { get; set; }
            public IAsfVersionInfoSelectorControl GetVersionSelectorControl() { return null; }
            public IEnumerable<IAsfVersionInfo> GetInstalledAsfVersions()
            {
                return new[] { "3.40.0", "3.41.0" }.Select(v => new Framework { VersionText = v });
            }
        }

        /// <summary>
        /// Only Info is read by the panel; every provider method returns null.
        /// </summary>
        private class Toolchain : IToolchain
        {
            public ToolchainInfo Info { get; set; }
            public IDeviceSupportInformation GetDeviceSupportInformationProvider() { return null; }
            public IBuildInformation GetBuildInformationProvider() { return null; }
            public IToolchainOptionsControlProvider GetToolchainOptionsControlProvider() { return null; }
            public void Setup(ToolchainPackage package) { }
            public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile) { return null; }
            public Dictionary<string, ulong> GetMemoryUsage(string outputFile) { return null; }
        }

        /// <summary>
        /// GetAllToolchains is the only member that returns data, and every lookup by name returns
        /// null.
        /// </summary>
        private class Toolchains : IToolchainService, SToolchainService
        {
            public IEnumerable<IToolchain> GetAllToolchains()
            {
                // The panel shows the name and the version of these two entries in this order.
                return new[] { new Toolchain { Info = new ToolchainInfo("com.teltarex.avrgcc.C", new Version(5, 4), Platforms.AVR8, Language.C, "AVR/GNU C Compiler", "C") },
                               new Toolchain { Info = new ToolchainInfo("com.teltarex.avrasm", new Version(2, 2), Platforms.AVR8, Language.ASSEMBLY, "AVR Assembler", "Assembler") } };
            }
            public ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName) { return null; }
            public ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName) { return null; }
            public IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName) { return null; }
            public IToolchain GetToolchain(string toolchainName, string packageName) { return null; }
            public IToolchain GetDefaultToolchain(string toolchainName) { return null; }
            public IToolchainPackagesManager GetPackagesManager(string toolchainName) { return null; }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test.
        /// </summary>
        public AboutPanelsTests()
        {
            WpfStandIn.Install();
        }

        public void Dispose()
        {
            // Sets the global provider back to null, so the services registered by the test do not
            // leak into later tests.
            ATServiceProvider.SetServiceProvider(null);
        }

        [Fact]
        public void PanelsListTheFrameworkAndToolchainVersionsOfTheServices()
        {
            var services = new ServiceContainer();
            services.AddService(typeof(IAsfVersionInfoService), new Framework());
            services.AddService(typeof(SToolchainService), new Toolchains());
            ATServiceProvider.SetServiceProvider(services);

            // The empty last item makes Join end the text with a newline, so the expected
            // description ends with one.
            Assert.Equal(string.Join(Environment.NewLine, "Teltarex Software Framework", "Versions :", "3.40.0", "3.41.0", ""),
                new AsfInstalledComponentInfo().Description);
            // The entries are concatenated with no separator; each is "name - version", and
            // Version(5, 4) prints as "5.4".
            Assert.Equal("com.teltarex.avrgcc.C - 5.4com.teltarex.avrasm - 2.2", new AvrToolchainInstalledComponentInfo().Description);
        }
    }
}
