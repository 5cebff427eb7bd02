/*
 * A serializable notification record. The constructor fills every field, marks the notification
 * Active and stamps CreationTime with the current UTC time. Only State stays publicly writable, so
 * the store can move the notification between active and archived.
 */
using System;
using System.Runtime.Serialization;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations
{
    /// <summary>
    /// DataContract with DataMember properties lets DataContractSerializer write and restore values
    /// through the private setters. Restoring does not run the constructor, so loaded values,
    /// CreationTime included, come from the file.
    /// </summary>
    [DataContract]
    public class Notification : INotification
    {
        public Notification(Guid provider, string identifier, string title, string description,
            DateTime expiryTime, NotificationSeverity severity)
        {
            State = NotificationState.Active;
            Severity = severity;
            CreationTime = DateTime.UtcNow;
            ExpiryTime = expiryTime;
            Description = description;
            Title = title;
            Identifier = identifier;
            Provider = provider;
        }

        [DataMember]
        public Guid Provider { get; private set; }
        [DataMember]
        public string Identifier { get; private set; }
        [DataMember]
        public string Title { get; private set; }
        [DataMember]
        public string Description { get; private set; }
        [DataMember]
        public DateTime CreationTime { get; private set; }
        [DataMember]
        public DateTime ExpiryTime { get; private set; }
        [DataMember]
        public NotificationSeverity Severity { get; private set; }
        [DataMember]
        public NotificationState State { get; set; }
    }
}
