/*
 * Tests the update-check provider against a local HTTP server that serves an update XML document,
 * which each test sets before it checks. The server fixture puts its address into an environment
 * variable when it is built, so the variable is set before any provider exists. Each test makes a
 * provider for installed version 7.0.2594.0 and then looks at the notifications manager and at the
 * errors the host recorded. A newer online version posts one notification, an equal version posts
 * none, and a truncated document posts none and logs one error.
 */
using System;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent;
using Teltarex.AVRStudio.Branding.CoreNotificationProvider.Utils;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using Xunit;

namespace Tests.CoreServices
{
    /// <summary>
    /// The update server; the provider reads its address from the setting before it first asks.
    /// </summary>
    public class UpdateServer : LocalServer
    {
        /// <summary>
        /// The base path is the prefix the server answers under; the first test expects its request
        /// below it, at "/update-info/7.0/update-aws.xml".
        /// </summary>
        public UpdateServer() : base("/update-info/")
        {
            // xUnit builds a class fixture once, before the test class constructor runs, so every
            // provider made later reads this address.
            Environment.SetEnvironmentVariable("STUDIO_UPDATE_INFO_URL", Address);
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, which matters because they share
    /// global service state.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class UpdateNotificationTests : IClassFixture<UpdateServer>, IDisposable
    {
        /// <summary>
        /// The version each check compares the online version against.
        /// </summary>
        private static readonly Version Installed = new Version(7, 0, 2594, 0);
        private readonly UpdateServer server;
        private readonly CoreHost host = new CoreHost();
        /// <summary>
        /// A new temporary folder for each test instance, so notifications stored by one test are
        /// not loaded by another.
        /// </summary>
        private readonly string storePath = Path.Combine(Path.GetTempPath(), "AsNotifications-" + Guid.NewGuid().ToString("N"));
        private readonly NotificationsManager manager;

        public UpdateNotificationTests(UpdateServer server)
        {
            this.server = server;
            // One manager serves every check within a test, which lets the second check in the
            // first test see the notification the first check posted.
            manager = new NotificationsManager(new NotificationStore(new StoreSerializer("a.xml", storePath), new StoreSerializer("b.xml", storePath)));
            manager.Wait();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private static string UpdateXml(string version)
        {
            // Only the version varies; the first test reads UpdateInfo back as the start of the
            // description and DownloadUrl as the end of the identifier.
            return "<VisualInstallerUpdateInfo><Version>" + version + "</Version><Name>Studio</Name><Description>Release</Description>"
                + "<UpdateInfo>Fixes</UpdateInfo><DownloadUrl>http://127.0.0.1/studio-setup.exe</DownloadUrl>"
                + "<DownloadSize>1048576</DownloadSize></VisualInstallerUpdateInfo>";
        }

        // The update command checks at once (user started), as the upgrade dialog does.
        private StudioCoreComponentNotificationProvider Check()
        {
            // With the last argument true the check runs during construction, so tests read
            // results as soon as the constructor returns.
            return new StudioCoreComponentNotificationProvider(new WebDataReader(), Installed, manager, true);
        }

        [Fact]
        public void PostsANotificationForANewerVersion()
        {
            server.Body = UpdateXml("7.0.2600.0");
            var provider = Check();

            // The request lands under the server's prefix, in a folder named for major.minor, here
            // "7.0".
            Assert.Equal("/update-info/7.0/update-aws.xml", server.RequestedPath);
            Assert.Equal(new Version(7, 0, 2600, 0), provider.OnlineVersion);
            var notification = manager.GetNotifications(provider.Id).Single();
            Assert.Equal("An Update For Studio", notification.Title);
            Assert.Equal(NotificationSeverity.Critical, notification.Severity);
            // Only the end of the identifier is pinned: name, version and download URL, joined by
            // ':' and '$'.
            Assert.EndsWith(":Studio:7.0.2600.0$http://127.0.0.1/studio-setup.exe", notification.Identifier);
            Assert.StartsWith("Info: Fixes", notification.Description);

            // Checking again keeps the one notification.
            Check();
            // The second check posts the same identifier again, and the manager still holds a
            // single entry.
            Assert.Single(manager.GetNotifications(provider.Id));
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void PostsNoneForTheInstalledVersion()
        {
            server.Body = UpdateXml("7.0.2594.0");
            var provider = Check();

            // 7.0.2594.0 equals Installed, so it is not newer and nothing is posted.
            Assert.Empty(manager.GetNotifications(provider.Id));
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void AMalformedUpdateFileIsReportedAndPostsNothing()
        {
            // The document breaks off inside an element, so parsing fails; the provider still
            // returns from its constructor and reports through the host's error list.
            server.Body = "<VisualInstallerUpdateInfo><Version>7.1";
            var provider = Check();

            Assert.Empty(manager.GetNotifications(provider.Id));
            Assert.Equal("Unexpected exception from Provider", host.Errors.Single());
        }
    }
}
