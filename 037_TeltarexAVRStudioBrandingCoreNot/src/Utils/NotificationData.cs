/*
 * Plain value copy of a notification's fields, built either from explicit values or from an
 * INotification. CanDelete is false unless the first constructor is given true.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.Utils
{
    using System;
    using ObvaFen.Services;
    using System.Linq;

    public struct NotificationData
    {
        public string Title;
        public string MiscData;
        public string Description;
        public NotificationSeverity Severity;
        public DateTime Expiry;
        public bool CanDelete;
        public NotificationState State;
        public NotificationData(
            string         title,
            string         miscData,
            string         description,
            NotificationSeverity         severity,
            DateTime       expiryTime,
            NotificationState state,
            bool canDelete = false)
        {
            Title          = title;
            MiscData       = miscData;
            Description    = description;
            Severity       = severity;
            Expiry         = expiryTime;
            State          = state;
            CanDelete      = canDelete;
        }

        public NotificationData(INotification notification) 
        {
            Title = notification.Title;
            var id = notification.Identifier.Split(':');
            string misc = id.Length > 1 ? string.Join(":", id.Skip(2)) : "";
            MiscData    = misc;
            Description = notification.Description;
            Severity    = notification.Severity;
            Expiry      = notification.ExpiryTime;
            State       = notification.State;
            CanDelete   = false;
        }
    }
}
