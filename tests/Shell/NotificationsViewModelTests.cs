/*
 * Drives the notifications window's view model over a manager whose active and archive stores are
 * XML files in a temp folder unique to each test instance, which Dispose deletes. Four
 * notifications of mixed severity are added, then the test checks their order, a raised property
 * change, a single dismissal into the archive, and dismiss-all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using Teltarex.AVRStudio.Branding.SolteLio.ViewModel;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using Xunit;

namespace Tests.Shell
{
    public class NotificationsViewModelTests : IDisposable
    {
        /// <summary>
        /// One provider id is used both for the global provider lookup and for every notification
        /// created.
        /// </summary>
        private static readonly Guid Provider = new Guid("0B9C4121-03D8-45CA-BC74-F2685D861F1E");
        private readonly string storePath = Path.Combine(Path.GetTempPath(), "AsNotifications-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(storePath))
            {
                Directory.Delete(storePath, true);
            }
        }

        [Fact]
        public void NotificationsAreSortedBySeverityAndDismissedIntoTheArchive()
        {
            // The manager asks the shell's global provider for providers; outside the shell its first use stops on the missing WPF.
            try
            {
                Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider.GetService(Provider);
            }
            catch (Exception)
            {
            }
            var manager = new NotificationsManager(new NotificationStore(new StoreSerializer("Notfications_Active.xml", storePath),
                                                                         new StoreSerializer("Notfications_Archive.xml", storePath)));
            manager.Wait();
            var viewModel = new NotificationsWindowControlViewModel(manager);
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            foreach (var n in new[] { Tuple.Create("Tip", NotificationSeverity.Information), Tuple.Create("Update", NotificationSeverity.Warning),
                                      Tuple.Create("Old tip", NotificationSeverity.Information), Tuple.Create("Broken", NotificationSeverity.Critical) })
            {
                // Each notification expires a day after it is made, so none has lapsed when the
                // list is read.
                manager.Add(manager.Create(Provider, n.Item1, n.Item1, "", DateTime.UtcNow.AddDays(1), n.Item2));
            }

            // Critical comes first, then Warning, then the two Information items in the order they
            // were added.
            Assert.Equal(new[] { "Broken", "Update", "Tip", "Old tip" }, viewModel.NotificationsArray.Select(n => n.Title));
            Assert.Contains("NotificationsArray", changed);

            // Position 1 in the sorted list is "Update".
            var update = viewModel.NotificationsArray.ElementAt(1);
            viewModel.DismissNotificationCommand.Execute(update);
            Assert.Equal(new[] { "Broken", "Tip", "Old tip" }, viewModel.NotificationsArray.Select(n => n.Title));
            Assert.Equal(new[] { "Update" }, manager.ArchiveNotifications.Select(n => n.Title));

            viewModel.DismissAllNotificationCommand.Execute(null);
            Assert.Empty(viewModel.NotificationsArray);
            Assert.False(viewModel.NotificationPresent);
            // The archive holds four: "Update" from the single dismissal plus the three from
            // dismiss-all.
            Assert.Equal(4, manager.ArchiveNotifications.Count);
        }
    }
}
