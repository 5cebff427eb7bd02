/*
 * Keeps active and archived notifications in two observable lists guarded by one lock, and loads
 * or saves both lists through two IStoreSerializer instances. Removing an active item can move it
 * to the archive and rewrite its State flags, and RemoveAll moves everything across.
 * NotificationsManager drives the store: it calls Deserialize once on a background task, then Add,
 * Remove and Serialize as the manager is used.
 */
using ObvaFen.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations
{
    public class NotificationStore : Interfaces.INotificationStore
    {
        /// <summary>
        /// Reset and Append replace both collection objects and RemoveAll replaces the archive one.
        /// A reference taken earlier from Notifications or ArchiveNotifications therefore keeps
        /// showing the old collection.
        /// </summary>
        private ObservableCollection<INotification> _notifications;
        private ObservableCollection<INotification> _archiveNotifcations;
        private readonly IStoreSerializer _activeNotificationSerializer;
        private readonly IStoreSerializer _archiveNotificationSerializer;
        private readonly object _notificationsLock;

        private NotificationStore()
        {
            _notificationsLock = new object();
            _notifications = new ObservableCollection<INotification>();
            _archiveNotifcations = new ObservableCollection<INotification>();
        }
        public NotificationStore(IStoreSerializer activeNotificationSerializer, IStoreSerializer archiveNotificationSerializer) : this()
        {
            _activeNotificationSerializer = activeNotificationSerializer;
            _archiveNotificationSerializer = archiveNotificationSerializer;
        }

        public ObservableCollection<INotification> Notifications
        {
            get
            {
                return _notifications;
            }
        }

        public ObservableCollection<INotification> ArchiveNotifications
        {
            get
            {
                return _archiveNotifcations;
            }
        }

        public int ActiveCount
        {
            get
            {
                
                return _notifications.Count();
            }
        }

        public void Add(INotification notification)
        {
            lock (_notificationsLock)
            {
                _notifications.Add(notification);
            }
        }

        /// <summary>
        /// Replaces both lists with copies of the given sequences and discards whatever was held
        /// before.
        /// </summary>
        public void Reset(IEnumerable<INotification> activeList, IEnumerable<INotification> archiveList)
        {
            lock (_notificationsLock)
            {
                _notifications = new ObservableCollection<INotification>(activeList);
                _archiveNotifcations = new ObservableCollection<INotification>(archiveList);
            }
        }

        /// <summary>
        /// Keeps the current items first and adds the given ones after them. Example: two active
        /// items held plus three loaded gives five, in that order.
        /// </summary>
        public void Append(IEnumerable<INotification> activeList, IEnumerable<INotification> archiveList)
        {
            lock (_notificationsLock)
            {
                _notifications = new ObservableCollection<INotification>(_notifications.Concat(activeList.ToList()));
                _archiveNotifcations = new ObservableCollection<INotification>(_archiveNotifcations.Concat(archiveList.ToList()));
            }
        }

        /// <summary>
        /// Returns true only when something was removed. An active item with toArchive true loses
        /// its Active flag, gains Archived and goes to the end of the archive list; with toArchive
        /// false it is simply dropped. An item that is not in the active list is looked for in the
        /// archive only when toArchive is false, after its Archived flag has been cleared.
        /// </summary>
        public bool Remove(INotification notification, bool toArchive = true)
        {
            bool retVal = false;
            lock (_notificationsLock)
            {
                retVal = _notifications.Remove(notification);
                if (retVal == true)
                {
                    if (toArchive == true)
                    {
                        const NotificationState ClearActiveState = ~NotificationState.Active;
                        notification.State &= ClearActiveState;
                        notification.State |= NotificationState.Archived;

                        _archiveNotifcations.Add(notification);
                    }
                }
                else if (toArchive == false)
                {
                    const NotificationState ClearArchiveState = ~NotificationState.Archived;
                    notification.State &= ClearArchiveState;
                    retVal = _archiveNotifcations.Remove(notification);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Appends every active item after the existing archived ones, then empties the active list
        /// in place; the items' State flags are not changed here.
        /// </summary>
        public void RemoveAll()
        {
            lock (_notificationsLock)
            {
                var list = _archiveNotifcations.Concat(_notifications).ToList();
                _archiveNotifcations = new ObservableCollection<INotification>(list);
                _notifications.Clear();
            }
        }

        /// <summary>
        /// The default argument new Guid() equals Guid.Empty and matches every provider, and active
        /// items come before archived ones. Example: provider P has two active items and one
        /// archived, and Q has one active; GetEnumerable(P) yields P's two active items then its
        /// archived one, and GetEnumerable() yields all four. The Where clauses are lazy, so
        /// filtering happens when the result is enumerated.
        /// </summary>
        public IEnumerable<INotification> GetEnumerable(Guid guid = new Guid())
        {
            IEnumerable<INotification> result;

            Func<INotification, bool> isProviderList = b => (b.Provider == guid || guid == Guid.Empty);

            lock (_notificationsLock)
            {
                var activeList = _notifications.Where(isProviderList);

                var ArchiveList = _archiveNotifcations.Where(isProviderList);

                result = activeList.Concat(ArchiveList);
            }
            return result;
        }

        public void Deserialize()
        {
            // Each serializer yields null when its file or folder is missing, and that null
            // becomes an empty list below. Read errors and cast errors propagate to the caller.
            var store = (NotificationStoreData)_activeNotificationSerializer.DeserializeFromStore();
            var archiveStore = (NotificationStoreData)_archiveNotificationSerializer.DeserializeFromStore();

            IEnumerable<INotification> activeList = store == null ? new List<INotification>() : store.NotificationList;
            IEnumerable<INotification> archiveList = archiveStore == null ? new List<INotification>() : archiveStore.NotificationList;

            lock (_notificationsLock)
            {
                // Append takes the same lock again; this is allowed because Monitor locks are
                // re-entrant on the same thread. It keeps notifications added before loading ended.
                Append(activeList, archiveList);
            }
        }

        public void Serialize()
        {
            // Both lists are written while holding the store lock.
            lock (_notificationsLock)
            {
                _activeNotificationSerializer.SerializeToStore(new NotificationStoreData(_notifications));
                _archiveNotificationSerializer.SerializeToStore(new NotificationStoreData(_archiveNotifcations));
            }
        }
    }
        /// <summary>
        /// Written as the root object of each store file. NotificationList holds the items, and
        /// their concrete type must be among the serializer's known types.
        /// </summary>
        [DataContract]
    public class NotificationStoreData
    {
        [DataMember]
        public const uint Version = 1;

        [DataMember]
        public IEnumerable<INotification> NotificationList;

        public NotificationStoreData(IEnumerable<INotification> notificationsList)
        {
            NotificationList = notificationsList;
        }
    }
}
