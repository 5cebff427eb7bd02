/*
 * Contract for a provider that works on NotificationData values: from existing notifications it
 * returns update info, exposes a name, and handles click, dismiss and expiry.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Utils;

    public interface IComponentNotificationProvider
    {
        IEnumerable<NotificationData> GetUpdateInfo(IEnumerable<NotificationData> notifications);
        String Name { get; }
        bool OnClick(NotificationData notification);
        void OnDismiss(NotificationData notification);
        void OnExpiry(NotificationData notification);
    }
}
