/*
 * Carries the action name that NotificationsManager raises, such as "Notifications" after loading
 * or "NotificationsCount" after changes.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations
{
    public class NotificationEventArgs : EventArgs
    {
        public string Action { get; private set; }
        public NotificationEventArgs(string action)
        {
            Action = action;
        }
    }
}
