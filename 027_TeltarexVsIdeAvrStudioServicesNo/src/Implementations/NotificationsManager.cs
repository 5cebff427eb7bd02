/*
 * Coordinates the notification store with the IDE. The constructor starts a background task that
 * loads the saved lists and then archives any notification whose expiry time has passed, telling
 * that notification's provider. Adding and removing go through the store and raise
 * NotificationEvent so listeners can refresh. Providers are looked up as IDE services by the
 * notification's provider Guid and cached, and Wait lets callers block until the load is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
using System.Runtime.Serialization.Json;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Interfaces;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations
{
    public class NotificationsManager : INotificationManagerPrivate
    {
        private INotificationStore _notificationStore;
        private Task _deserializerTask;
        /// <summary>
        /// Set only when loading threw. Nothing in this class clears it, so saving stays off for
        /// this manager's lifetime.
        /// </summary>
        private bool _storeUnread;

        public ObservableCollection<INotification> Notifications
        {
            get
            {
                return _notificationStore.Notifications;
            }
        }

        public ObservableCollection<INotification> ArchiveNotifications
        {
            get
            {
               return _notificationStore.ArchiveNotifications;
            }
        }

        public event EventHandler<NotificationEventArgs> NotificationEvent;

        /// <summary>
        /// The event fires only when the store actually removed something.
        /// </summary>
        public bool RemoveNotificationInternal(INotification notification, bool toArchive)
        {
            bool retVal = _notificationStore.Remove(notification, toArchive);
            if (retVal)
            {
                OnNotificationAction("NotificationsCount");
            }
            return retVal;
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread, which may be the background load task.
        /// </summary>
        public void OnNotificationAction(string action)
        {
            if (NotificationEvent != null)
            {
                NotificationEvent(this, new NotificationEventArgs(action));
            }
        }

        public uint NotificationsCount => (uint)_notificationStore.ActiveCount;

        /// <summary>
        /// Works on a copy, so removing items from the store does not change the collection being
        /// iterated. An item whose ExpiryTime equals the current UTC time counts as expired.
        /// Expired items are archived directly in the store, so no NotificationEvent is raised for
        /// them; each provider is fetched before its item is removed and told after.
        /// </summary>
        private void ExpireActionTask()
        {
            var list = new List<INotification>(Notifications);

            foreach (var notification in list)
            {
                if (notification.ExpiryTime <= DateTime.UtcNow)
                {
                    var provider = GetNotificationProvider(notification.Provider);

                    _notificationStore.Remove(notification, true);

                    if (provider != null)
                    {
                        provider.OnExpiry(notification);
                    }
                }
            }
        }

        private void DeserializeNotifications()
        {
            try
            {
                // A missing, corrupt or unreadable store leaves the lists empty; listeners are
                // still told through the event below. A store that could not be read is not
                // saved over, so its files keep the notifications they hold.
                _notificationStore.Deserialize();
            }
            catch (Exception)
            {
                _storeUnread = true;
            }
            OnNotificationAction("Notifications");
        }

        IDictionary<Guid, INotificationProvider> _notificationProviders = new Dictionary<Guid, INotificationProvider>();
        private readonly object _notificationProvidersLock = new object();

        /// <summary>
        /// The continuation is attached before Start, so expiry checks always follow the load, even
        /// when loading failed. Wait covers only the load task, so expiry handling may still be
        /// running when Wait returns.
        /// </summary>
        public NotificationsManager(INotificationStore notificationStore)
        {
            _notificationStore = notificationStore;
            _deserializerTask = new Task(DeserializeNotifications);
            _deserializerTask.ContinueWith(t =>
            {
                ExpireActionTask();
            });
            _deserializerTask.Start();
        }

        public INotification Create(Guid guid, string identifier, string title, string description, DateTime expiryDateTime, NotificationSeverity severity)
        {
            return new Notification(guid, identifier, title, description, expiryDateTime, severity);
        }

        public void Add(INotification notification)
        {
            _notificationStore.Add(notification);
            OnNotificationAction("NotificationsCount");
        }

        public void SerializeNotificationsToStore()
        {
            if (_storeUnread) return;
            _notificationStore.Serialize();
        }

        /// <summary>
        /// The default Guid matches every provider, as in the store's GetEnumerable.
        /// </summary>
        public IEnumerable<INotification> GetNotifications(Guid guid = new Guid())
        {
            return _notificationStore.GetEnumerable(guid);
        }

        /// <summary>
        /// Public removal never archives: an active item is dropped, and an archived item is
        /// removed from the archive.
        /// </summary>
        public bool Remove(INotification notification)
        {
            return RemoveNotificationInternal(notification, false);
        }

        /// <summary>
        /// Only non-null results are cached, so a provider that is not yet available is queried
        /// again on the next call.
        /// </summary>
        public INotificationProvider GetNotificationProvider(Guid provider)
        {
            INotificationProvider notificationProvider;
            lock (_notificationProvidersLock)
            {
                if (!_notificationProviders.TryGetValue(provider, out notificationProvider))
                {
                    notificationProvider = ServiceProvider.GlobalProvider.GetService(provider) as INotificationProvider;
                    if (notificationProvider != null)
                    {
                        _notificationProviders[provider] = notificationProvider;
                    }
                }
            }
            return notificationProvider;
        }

        public void Wait()
        {
            if(!_deserializerTask.IsCompleted)
                _deserializerTask.Wait();
        }
    }
}
