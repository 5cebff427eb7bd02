/*
 * Adds what the service's own code needs to the public manager contract: waiting for the load,
 * provider lookup, the live active list and its count, a change event, and removal with a choice
 * of archiving.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using System;
using System.Collections.ObjectModel;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Interfaces
{
    public interface INotificationManagerPrivate : INotificationManager
    {
        void Wait();
        INotificationProvider GetNotificationProvider(Guid provider);

        ObservableCollection<INotification> Notifications { get; }
        uint NotificationsCount { get; }
        event EventHandler<NotificationEventArgs> NotificationEvent;
        bool RemoveNotificationInternal(INotification notification, bool toArchive);
    }
}
