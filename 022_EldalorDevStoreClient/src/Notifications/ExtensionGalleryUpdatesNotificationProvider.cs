using ObvaFen.Services;
using Eldalor.DevStore.Domain;
using Clide;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Eldalor.DevStore.Client.Notifications
{
    /// <summary>
    /// Provides notifications regarding product updates.
    /// </summary>
    public class ExtensionGalleryUpdatesNotificationProvider : INotificationProvider, IExtensionGalleryUpdatesNotificationProvider
    {
        /// <summary>
        /// Provider GUID in string form; Id parses it on every access, so every notification
        /// created or looked up here is keyed by this value.
        /// </summary>
        internal const string id = "E36AF6A4-42CF-4346-BBCD-3B32E1DDE69B";

        private IDevStoreClient devStoreClient;
        private IDevEnv devEnv;

        public ExtensionGalleryUpdatesNotificationProvider(IDevStoreClient devStoreClient, IDevEnv devEnv)
        {
            this.devStoreClient = devStoreClient;
            this.devEnv = devEnv;
        }

        /// <summary>
        /// Updates the notifications required for available product updates.
        /// </summary>
        public void UpdateNotifications()
        {
            try
            {
                var notificationManager = GetNotificationManager();
                // Without a notification manager there is nothing to reconcile, so no store query
                // is made.
                if (notificationManager == null)
                    return;

                // Only products the store reports as updates come back; notifications for anything
                // else are treated as stale below.
                var updates = this.devStoreClient.QueryProductUpdates("kind=\"updates\"");
                var notifications = notificationManager.GetNotifications(this.Id).ToList();
                // Starts with every existing notification for this provider; entries still
                // matching an available update are taken out, and whatever remains is removed.
                var toRemove = new HashSet<INotification>(notifications);

                foreach (var update in updates)
                {
                    var notificationId = GetNotificationId(update);

                    // Matching is by the composite product/version id, so a newer version of the
                    // same product gets a new notification and the old version's one is removed.
                    var existing = notifications.FirstOrDefault(n => n.Identifier == notificationId);
                    if (existing == null)
                        AddNotification(notificationManager, update);
                    else
                        toRemove.Remove(existing);
                }

                // remove updates that are no longer available
                foreach (var notification in toRemove)
                {
                    notificationManager.Remove(notification);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers see every failure from the query or the
                // notification manager.
                throw;
            }
        }

        /// <summary>
        /// Removes the update notification for the specified product.  This is
        /// useful to remove the click-me notification after the user starts the
        /// install process.  Failure to do so results in nothing happening when
        /// the user clicks on the notification element which is odd behavior.
        /// </summary>
        public void RemoveNotificationForProduct(Product product)
        {
            var notificationManager = GetNotificationManager();
            if (notificationManager != null)
            {
                var notificationId = GetNotificationId(product);
                // Only this provider's notifications are searched, so entries from other providers
                // with an equal identifier are left alone.
                var existing = notificationManager.GetNotifications(this.Id)
                    .FirstOrDefault(n => n.Identifier == notificationId);
                if (existing != null)
                    notificationManager.Remove(existing);
            }
        }

        private void AddNotification(INotificationManager notificationManager, Product update)
        {
            var notificationId = GetNotificationId(update);

            // Each notification expires 60 days after creation, measured in UTC.
            var notification = notificationManager.Create(
                this.Id, notificationId, $"Update available for {update.FullName}",
                "Update available", DateTime.UtcNow.AddDays(60),
                NotificationSeverity.Information);

            notificationManager.Add(notification);
        }

        // NOTE: the notification service calls ToString() on the ID GUID
        // so we're putting a string of multiple items together that will remain
        // reasonably unique plus will deconstruct into the pieces we want
        // inside OnClick.  Should return something like:
        // "370da088-a1fb-4a60-93c1-49e710f4dd91||1.1.0.0"
        private static string GetNotificationId(Product product)
        {
            // The cast assumes Version converts to System.Version; the invariant culture keeps the
            // id text the same whatever the user's locale.
            var version = (System.Version)product.Version;
            return string.Format(CultureInfo.InvariantCulture,
                "{0}||{1}", product.ExtensionId, version);
        }

        /// <summary>
        /// Returns the notification manager.
        /// </summary>
        private INotificationManager GetNotificationManager()
        {
            var notifications = devEnv.ServiceLocator.GetService<SNotificationService, INotificationService>();
            // Can return null; every caller checks before use.
            return notifications.GetNotificationManager();
        }

        public Guid Id => new Guid(id);

        bool INotificationProvider.OnClick(ObvaFen.Services.INotification notification)
        {
            // If nobody's watching, run the update manager
            if (!devStoreClient.EMIsOpen)
                devEnv.UIThread.Invoke(() => devEnv.ServiceLocator.GetService<EnvDTE.DTE>()
                    .ExecuteCommand("Tools.ExtensionsandUpdates"));

            // Always returns false, whether or not the extensions manager was opened.
            return false;
        }

        /// <summary>
        /// Dismissal and expiry need no extra cleanup here.
        /// </summary>
        void INotificationProvider.OnDismiss(ObvaFen.Services.INotification notification)
        {
        }

        void INotificationProvider.OnExpiry(ObvaFen.Services.INotification notification)
        {
        }
    }
}
