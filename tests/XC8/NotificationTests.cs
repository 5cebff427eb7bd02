/*
 * Serves an RSS feed from a local server and points the notification provider's feed setting at
 * it. Each test creates an XC8 notification provider with an installed compiler version and a
 * notifications manager that stores its data in a temp folder. The provider works in the
 * background, so each test polls until a result appears. A newer release posts a warning, an equal
 * version posts nothing, and a feed without the compiler item sends a failure message to the
 * status service.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using XC8ToolchainNotificationProvider.RSSFeed;
using Xunit;
using Provider = XC8ToolchainNotificationProvider.XC8ToolchainNotificationProvider;

namespace Tests.XC8
{
    [Collection("ATServiceProvider")]
    public class NotificationTests : IDisposable
    {
        const string Item = "<rss><channel><item><title>MPLAB XC8 ReadMe</title><link>https://feed.example/docs/xc8-v2.40-readme.html</link>" +
                            "<description>Release notes</description><pubDate>Mon, 02 Nov 2026 10:00:00 GMT</pubDate></item></channel></rss>";

        /// <summary>
        /// Static, so one server serves all tests; each test sets Body before it creates its
        /// provider.
        /// </summary>
        static readonly LocalServer server = new LocalServer();

        /// <summary>
        /// Installs the service provider so that the provider's status reports land in host.Status;
        /// Dispose removes it after each test.
        /// </summary>
        readonly XC8Host host = new XC8Host();
        readonly string store = Path.Combine(Path.GetTempPath(), "notes" + Guid.NewGuid().ToString("N"));
        readonly NotificationsManager manager;

        public NotificationTests()
        {
            // The release feed's address is the provider's setting, pointed at the feed served here.
            XC8ToolchainNotificationProvider.Properties.Settings.Default.SoftwareUpdatesUrl = server.Address + "feed.xml";
            manager = new NotificationsManager(new NotificationStore(new StoreSerializer("Active.xml", store), new StoreSerializer("Archive.xml", store)));
            manager.Wait();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Polls up to 200 times, 25 ms apart, which is about five seconds. It returns quietly on
        /// timeout and leaves the failure to the assertions that follow.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Thread.Sleep(25);
            }
        }

        [Fact]
        public void ANewerReleaseInTheFeedIsPostedAsANotification()
        {
            server.Body = Item;
            // The expected title shows that the feed's release is 2.40, newer than the installed
            // 2.31.
            var provider = new Provider(new RSSRetriever(), new Version(2, 31), manager);
            WaitFor(() => manager.GetNotifications(provider.Id).Any());

            INotification notification = manager.GetNotifications(provider.Id).Single();
            Assert.Equal("XC8 Compiler 2.40 release available", notification.Title);
            Assert.Equal(NotificationSeverity.Warning, notification.Severity);
        }

        [Fact]
        public void NoNotificationWhenTheInstalledCompilerIsTheNewest()
        {
            server.Body = Item;
            var provider = new Provider(new RSSRetriever(), new Version(2, 40), manager);
            // Waits on LatestReleaseVersion, because in this case no notification ever appears to
            // wait for.
            WaitFor(() => provider.LatestReleaseVersion != null);

            Assert.Equal(new Version(2, 40), provider.LatestReleaseVersion);
            Assert.Empty(manager.GetNotifications(provider.Id));
        }

        [Fact]
        public void AFeedWithoutTheCompilerItemIsReportedAndPostsNothing()
        {
            server.Body = "<rss><channel><item><title>Other tool</title></item></channel></rss>";
            var provider = new Provider(new RSSRetriever(), new Version(2, 31), manager);
            // The failure posts no notification, so the test waits for the status message instead.
            WaitFor(() => host.Status.Messages.Any());

            Assert.StartsWith("Update Notification failed due to", host.Status.Messages.Single());
            Assert.Empty(manager.GetNotifications(provider.Id));
        }
    }
}
