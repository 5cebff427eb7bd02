// The notification contracts: notifications, their providers and the manager that keeps them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    public enum NotificationSeverity
    {
        Information,
        Informational = Information,
        Warning,
        Error,
        Critical
    }

    [Flags]
    public enum NotificationState
    {
        Active = 1,
        Archived = 2,
        Dismissed = 4,
        Clicked = 8
    }

    public interface INotification
    {
        Guid Provider { get; }
        string Identifier { get; }
        string Title { get; }
        string Description { get; }
        DateTime CreationTime { get; }
        DateTime ExpiryTime { get; }
        NotificationSeverity Severity { get; }
        NotificationState State { get; set; }
    }

    /// <summary>
    /// A provider is a service registered under its Id; the manager finds it there to hand on
    /// clicks, dismissals and expiries of its notifications.
    /// </summary>
    public interface INotificationProvider
    {
        Guid Id { get; }
        bool OnClick(INotification notification);
        void OnDismiss(INotification notification);
        void OnExpiry(INotification notification);
    }

    public interface INotificationManager
    {
        INotification Create(Guid guid, string identifier, string title, string description, DateTime expiryDateTime, NotificationSeverity severity);
        void Add(INotification notification);
        bool Remove(INotification notification);
        IEnumerable<INotification> GetNotifications(Guid guid = new Guid());
    }

    public interface SNotificationService
    {
    }

    public interface INotificationService
    {
        INotificationManager GetNotificationManager();
    }

    /// <summary>
    /// Service ids of the notification providers: each equals its provider's Id, so the manager
    /// finds a provider by the Id its notifications carry.
    /// </summary>
    [Guid("55517124-2A71-4DA1-9AB6-D3C550839B35")]
    public interface SXC8ToolchainNotificationProvider
    {
    }

    [Guid("0B9C4121-03D8-45CA-BC74-F2685D861F1E")]
    public interface SStudioCoreComponentNotificationProvider
    {
    }
}
