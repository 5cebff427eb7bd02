/*
 * Contract for the in-memory active and archived notification lists and their persistence.
 * NotificationsManager depends only on this contract, and NotificationStore implements it with
 * locking and two file serializers.
 */
using ObvaFen.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Interfaces
{
    public interface INotificationStore
    {
        ObservableCollection<INotification> Notifications { get; }
        ObservableCollection<INotification> ArchiveNotifications { get; }

        int ActiveCount { get; }
        void Add(INotification notification);
        void Reset(IEnumerable<INotification> activeList, IEnumerable<INotification> archiveList);
        void Append(IEnumerable<INotification> activeList, IEnumerable<INotification> archiveList);
        /// <summary>
        /// toArchive defaults to true, so a plain Remove call moves an active item to the archive.
        /// </summary>
        bool Remove(INotification notification, bool toArchive = true);
        void RemoveAll();
        IEnumerable<INotification> GetEnumerable(Guid guid = new Guid());
        void Deserialize();
        void Serialize();
    }
}
