/*
 * Holds three groups of command tests. The animation test deletes the per-version General settings
 * key under the current user, runs the command, checks three values it writes there, and always
 * deletes the key again. The reset test launches a target on the fixture's one tool, moves PC to
 * 0x40, resets it and expects PC to be 0. The upgrade test serves as its own web reader, answers
 * with a fixed update document, and checks both the path it was asked and the parsed update
 * information.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ObvaFen.Services;
using Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent;
using Teltarex.AVRStudio.Branding.CoreNotificationProvider.Interfaces;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Tests.CoreServices;
using Tests.TargetService;
using Teltarex.VsIde.AvrStudio.Debugging.DebugCommands;
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.DebugWindows
{
    public class DebugCommandsTests
    {
        [Fact]
        public void TheAnimationsAreTurnedOffForTheVersion()
        {
            // The key name carries the branding version's major and minor numbers, so each version
            // keeps its own settings.
            string subKey = @"Software\Teltarex\ObvaFen\" + Branding.Version.Major + "." + Branding.Version.Minor + @"\General";
            // With false, a missing key is no error; clearing first makes sure the values read
            // below come from this run.
            Registry.CurrentUser.DeleteSubKeyTree(subKey, false);
            try
            {
                SetOffAnimation.Execute();
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey, true))
                {
                    // The values must be stored as integers: a boxed string "1" would not equal
                    // the int 1.
                    Assert.Equal(1, key.GetValue("ANIMATEOFF"));
                    Assert.Equal(0, key.GetValue("VISUALEFFECTSALLOWED"));
                    Assert.Equal(0, key.GetValue("AUTOADJUSTEXPERIENCE"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(subKey, false);
            }
        }
    }

    // The reset command resets the current target of the target service, as the debug reset handler does.
    public class DebugCommandsResetTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture fixture;

        public DebugCommandsResetTests(BackendFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ResetPutsTheCurrentTargetBackAtAddressZero()
        {
            KnownTool tool = fixture.Service.GetTools().Single();
            DebugTarget launched = tool.CreateDebugTarget();
            launched.DeviceName = "ATmega328P";
            IStatus status;
            // If the launch fails, its status message becomes the assertion message.
            Assert.True(launched.LaunchSuspended("app.elf", null, true, true, out status, false, false), status.Message);
            // The target is read back from the service because reset acts on the service's current
            // target.
            DebugTarget target = fixture.Service.GetCurrentTarget();
            // PC is first moved away from 0 so the reset's effect can be seen; Set reports whether
            // the write took.
            Assert.True(target.RefreshRegisters()["PC"].Set(0x40));

            Assert.True(target.ExecReset(false));
            Assert.Equal(0ul, target.RefreshRegisters()["PC"].m_val);
        }
    }

    // The check-upgrade command reads the update information the upgrade dialog shows, checking at once.
    [Collection("ATServiceProvider")]
    public class DebugCommandsUpgradeTests : IDisposable, IWebDataReader
    {
        private readonly CoreHost host = new CoreHost();
        private readonly string storePath = Path.Combine(Path.GetTempPath(), "AsNotifications-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Remembers the URL the provider requested, so the test can check its path.
        /// </summary>
        private Uri asked;

        /// <summary>
        /// The test class itself is the reader given to the provider, and it returns the same
        /// document for any URL.
        /// </summary>
        public string GetData(Uri url)
        {
            asked = url;
            return "<VisualInstallerUpdateInfo><Version>7.0.2600.0</Version><Name>Studio</Name><Description>Release</Description>"
                + "<UpdateInfo>Fixes</UpdateInfo><DownloadUrl>http://127.0.0.1/studio-setup.exe</DownloadUrl>"
                + "<DownloadSize>1048576</DownloadSize></VisualInstallerUpdateInfo>";
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TheCheckReadsTheUpdateInformationForTheInstalledVersion()
        {
            var manager = new NotificationsManager(new NotificationStore(new StoreSerializer("a.xml", storePath), new StoreSerializer("b.xml", storePath)));
            manager.Wait();

            IUpdateInformation info = new StudioCoreComponentNotificationProvider(this, new Version(7, 0, 2594, 0), manager, true).UpdateInformation;

            Assert.EndsWith("/7.0/update-aws.xml", asked.AbsolutePath);
            Assert.Equal("7.0.2600.0", info.Version);
            Assert.Equal("Studio", info.Name);
            Assert.Equal("Fixes", info.UpdateInfo);
            // DownloadSize stays the string from the XML.
            Assert.Equal("1048576", info.DownloadSize);
            Assert.Equal("http://127.0.0.1/studio-setup.exe", info.DownloadUrl);
            Assert.Empty(host.Errors);
        }
    }
}
