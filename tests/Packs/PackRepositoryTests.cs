/*
 * Tests the repository side of the pack service. The first test lists devices from the pack that
 * ships beside the program when no repository is set. The second reads a pack server's index to
 * find updates and new packs: it points the installed pack's description at a LocalServer serving
 * the Index text, then checks what the repository manager derives from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObvaFen.Services.Pack;
using Xunit;

namespace Tests.Packs
{
    /// <summary>
    /// Same serial collection as the other pack tests, since the first test clears the process-wide
    /// PackRepoDir that they set.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class PackRepositoryTests
    {
        /// <summary>
        /// A pack index naming Test_DFP at 1.1.0, newer than the 1.0.0 the test installs, and
        /// Board_BSP, which is not installed.
        /// </summary>
        private const string Index =
            "<index><pindex>" +
            "<pdsc vendor=\"Teltarex\" name=\"Test_DFP\" version=\"1.1.0\"/>" +
            "<pdsc vendor=\"Teltarex\" name=\"Board_BSP\" version=\"2.0.0\"/>" +
            "</pindex></index>";

        [Fact]
        public void DevicePackBesideTheProgramListsTheDeviceServiceDescriptions()
        {
            string setting = Environment.GetEnvironmentVariable("PackRepoDir");
            // With the variable cleared, the devices come from the packs folder next to the
            // program, as the XmlPath assertion expects; finally restores the old value even when
            // an assertion fails.
            Environment.SetEnvironmentVariable("PackRepoDir", null);
            try
            {
                var provider = new TeltarexPackManagerWrapper.AtPackServiceFactory().getPackDeviceService();
                var devices = new Teltarex.VsIde.ObvaFen.PackManagerService.DeviceManager.DeviceManager(provider).Devices.ToDictionary(d => d.Name);

                // The names are sorted ordinally, so the upper-case S in ATSAMD10C13A sorts before
                // the lower-case m in ATmega328P.
                Assert.Equal(new[] { "ATSAMD10C13A", "ATmega328P" }, devices.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Equal(new[] { "32", "2048", "1024" }, new[] { devices["ATmega328P"].Summary.ProgMemory.Value, devices["ATmega328P"].Summary.DataMemory.Value, devices["ATmega328P"].Summary.Eeprom.Value });
                Assert.Equal("SAMD10", devices["ATSAMD10C13A"].Summary.Subfamily);
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packs", "Teltarex", "Devices_DFP", "1.0.0", "atdf", "ATmega328P.xml"), devices["ATmega328P"].XmlPath);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PackRepoDir", setting);
            }
        }

        [Fact]
        public void UpdatesAndNewPacksComeFromThePackServerIndex()
        {
            var server = new LocalServer { Body = Index };

            using (var host = new PackHost("1.0.0"))
            {
                // The installed pack names its pack server: here the local one.
                string pdsc = Path.Combine(PackHost.Repository, "Teltarex", "Test_DFP", "1.0.0", "Teltarex.Test_DFP.pdsc");
                // The pdsc is loaded, given a url element right after name, and saved before the
                // repository manager reads it.
                var package = XElement.Load(pdsc);
                package.Element("name").AddAfterSelf(new XElement("url", server.Address));
                package.Save(pdsc);
                var repo = (Teltarex.VsIde.ObvaFen.PackManagerService.PackRepoManager.PackRepoManager)host.PackService.PackRepoManager;

                PackUpdateInfo updates = repo.GetPackUpdatesFromWeb();
                PackInfo pack = host.PackService.PackRepoManager.GetPack("Test_DFP");

                // The server is stopped before its recorded request path is checked.
                server.Dispose();
                Assert.Equal("/index.pidx", server.RequestedPath);
                Assert.Equal(new[] { "Test_DFP" }, updates.PackUpdatesAvailable);
                Assert.Equal(new[] { "Board_BSP" }, updates.NewPacksAvailable);
                Assert.Equal("1.1.0", pack.LatestVersionOnWeb);
                // Releases are listed newest first, with the web-only 1.1.0 marked NotInstalled.
                Assert.Equal(new[] { "1.1.0 NotInstalled", "1.0.0 Installed" }, pack.Releases.Select(r => r.Version + " " + r.InstallStatus));
                Assert.Equal(PackHost.Repository, host.PackService.PackRepoManager.DefaultRepoPath);
            }
        }
    }
}
