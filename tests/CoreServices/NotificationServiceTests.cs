/*
 * Tests the notification manager and its store against XML files in a fresh folder under the temp
 * path. Each test builds a manager with Load, adds, archives or saves notifications, then loads a
 * second manager over the same folder to check what was written. Other tests overwrite a store
 * file with unreadable text, or add to a store before it is read. Dispose deletes the folder, so
 * no test reads another's files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using Xunit;

namespace Tests.CoreServices
{
    public class NotificationServiceTests : IDisposable
    {
        /// <summary>
        /// Every notification here is created under this one provider id, so
        /// GetNotifications(Provider) counts them all, while a new Guid matches none.
        /// </summary>
        private static readonly Guid Provider = new Guid("0B9C4121-03D8-45CA-BC74-F2685D861F1E");
        /// <summary>
        /// xUnit builds one instance of the class per test, so each test gets its own folder name;
        /// the folder itself is made by the first save or by the test.
        /// </summary>
        private readonly string storePath = Path.Combine(Path.GetTempPath(), "AsNotifications-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Checked first because a test that never saves leaves no folder, and Directory.Delete
            // throws on a missing one.
            if (Directory.Exists(storePath))
            {
                Directory.Delete(storePath, true);
            }
        }

        // The stores and the manager as the notification service builds them over its settings folder.
        private NotificationsManager Load()
        {
            // The active and archived lists go to two files in the same folder; the tests that
            // corrupt a store write to these exact file names.
            var store = new NotificationStore(new StoreSerializer("Notfications_Active.xml", storePath),
                                              new StoreSerializer("Notfications_Archive.xml", storePath));
            var manager = new NotificationsManager(store);
            // The tests read the lists as soon as this returns, so they rely on Wait for the load
            // to be over.
            manager.Wait();
            return manager;
        }

        [Fact]
        public void AddsArchivesSavesAndReloadsNotifications()
        {
            var manager = Load();
            int events = 0;
            // Counts every notification event; the assertion below expects 3: two adds and one
            // archive.
            manager.NotificationEvent += (s, e) => events++;
            var kept = manager.Create(Provider, "1:Studio:7.1$http://127.0.0.1/", "Update", "Info", DateTime.UtcNow.AddDays(30), NotificationSeverity.Critical);
            var read = manager.Create(Provider, "2:Studio:7.2$http://127.0.0.1/", "Other", "Info", DateTime.UtcNow.AddDays(30), NotificationSeverity.Warning);
            manager.Add(kept);
            manager.Add(read);
            // NotificationsCount is unsigned, hence 2u.
            Assert.Equal(2u, manager.NotificationsCount);

            // Passing true archives instead of deleting: the notification is kept, with its state
            // set to Archived.
            Assert.True(manager.RemoveNotificationInternal(read, true));
            Assert.Equal(NotificationState.Archived, read.State);
            Assert.Equal(3, events);
            manager.SerializeNotificationsToStore();

            // A second manager over the same files: "Other" comes back only in the archive, yet
            // GetNotifications(Provider) still finds both, so it covers both lists.
            var reloaded = Load();
            Assert.Equal(new[] { "Update" }, reloaded.Notifications.Select(n => n.Title));
            Assert.Equal(new[] { "Other" }, reloaded.ArchiveNotifications.Select(n => n.Title));
            Assert.Equal(2, reloaded.GetNotifications(Provider).Count());
            Assert.Empty(reloaded.GetNotifications(Guid.NewGuid()));

            // Removing deletes outright, from the archive too.
            Assert.True(reloaded.Remove(reloaded.ArchiveNotifications.Single()));
            Assert.Empty(reloaded.ArchiveNotifications);
        }

        [Fact]
        public void ArchivesExpiredNotificationsWhenLoaded()
        {
            // The manager asks the shell's global provider for the notification's provider. Outside
            // the shell its first use stops on the missing WPF after the provider is set up.
            try
            {
                Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider.GetService(Provider);
            }
            catch (Exception)
            {
            }
            var manager = Load();
            // One notification expired a minute ago and one is due in a day; both are saved as
            // active.
            manager.Add(manager.Create(Provider, "1:Studio:7.1$", "Old", "", DateTime.UtcNow.AddMinutes(-1), NotificationSeverity.Information));
            manager.Add(manager.Create(Provider, "2:Studio:7.2$", "New", "", DateTime.UtcNow.AddDays(1), NotificationSeverity.Information));
            manager.SerializeNotificationsToStore();

            var reloaded = Load();
            // Expired notifications are archived after Load returns, so this polls up to 100 times
            // 50 ms (5 s) until the archive fills.
            for (int i = 0; i < 100 && reloaded.ArchiveNotifications.Count == 0; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal(new[] { "New" }, reloaded.Notifications.Select(n => n.Title));
            var expired = reloaded.ArchiveNotifications.Single();
            Assert.Equal("Old", expired.Title);
            Assert.Equal(NotificationState.Archived, expired.State);
        }

        [Fact]
        public void AnUnreadableStoreLoadsEmpty()
        {
            Directory.CreateDirectory(storePath);
            // A truncated element, so the active file cannot be parsed.
            File.WriteAllText(Path.Combine(storePath, "Notfications_Active.xml"), "<not a store");
            var manager = Load();
            Assert.Empty(manager.GetNotifications());
        }

        [Fact]
        public void AStoreThatCannotBeReadIsNotSavedOver()
        {
            var manager = Load();
            manager.Add(manager.Create(Provider, "1:Studio:7.1$", "Kept", "", DateTime.UtcNow.AddDays(30), NotificationSeverity.Information));
            manager.SerializeNotificationsToStore();
            // The archive file becomes unreadable after a good save; the next manager is loaded
            // and saved over it.
            File.WriteAllText(Path.Combine(storePath, "Notfications_Archive.xml"), "<not a store");

            Load().SerializeNotificationsToStore();

            // Deleting the unreadable archive lets the last Load read only the active file, which
            // must still hold "Kept".
            File.Delete(Path.Combine(storePath, "Notfications_Archive.xml"));
            Assert.Equal(new[] { "Kept" }, Load().Notifications.Select(n => n.Title));
        }

        [Fact]
        public void ANotificationAddedBeforeLoadingEndsIsKept()
        {
            var manager = Load();
            manager.Add(manager.Create(Provider, "1:Studio:7.1$", "Saved", "", DateTime.UtcNow.AddDays(30), NotificationSeverity.Information));
            manager.SerializeNotificationsToStore();

            var store = new NotificationStore(new StoreSerializer("Notfications_Active.xml", storePath),
                                              new StoreSerializer("Notfications_Archive.xml", storePath));
            // Added before Deserialize runs; afterwards the early notification comes first,
            // followed by the one read from the file.
            store.Add(manager.Create(Provider, "2:Studio:7.2$", "Early", "", DateTime.UtcNow.AddDays(30), NotificationSeverity.Information));
            store.Deserialize();
            Assert.Equal(new[] { "Early", "Saved" }, store.Notifications.Select(n => n.Title));
        }
    }
}
