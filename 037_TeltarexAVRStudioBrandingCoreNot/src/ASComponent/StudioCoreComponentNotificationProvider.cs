/*
 * Checks an update server for a newer build of the running product and keeps one matching
 * notification in the notification manager. Construction starts a refresh, blocking or in the
 * background, that downloads the update XML for the installed version, deserializes it and
 * compares its version with the installed one. Each notification identifier encodes hash, name,
 * version and download URL as "hash:name:version$url". Later refreshes parse the version back out
 * to drop stale notifications, and clicks parse the URL to open it. UpdateInformation and
 * OnlineVersion hold the results of the latest download.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent
{
    using System;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using System.Diagnostics;
    using System.Net;

    using Teltarex.AVRStudio.Branding.CoreNotificationProvider.Utils;
    using ObvaFen.Services;

    using Teltarex.AVRStudio.Branding.CoreNotificationProvider.Interfaces;

    public class StudioCoreComponentNotificationProvider : INotificationProvider, SStudioCoreComponentNotificationProvider
    {
        private readonly IWebDataReader _webDataReader;
        private readonly INotificationManager _notificationManager;
        private readonly Version _currentVersion;

        public Version OnlineVersion { get; private set; }

        public IUpdateInformation UpdateInformation { get; private set; }
        /// <summary>
        /// Returns the segment after the first '$' of an identifier, the place where
        /// CreateIdentifier puts the download URL.
        /// </summary>
        private string GetDownloadUri(string identifier)
        {
            var split = identifier.Split('$');
            if (split.Any())
                return split[1];
            return null;
        }
         

        /// <summary>
        /// Path of the update file relative to BaseUrl; {0} becomes the "major.majorRevision"
        /// string built in GetUpdateInfoUrl.
        /// </summary>
        const string UpdateFileName = "{0}/update-aws.xml";

        /// <summary>
        /// Fixed provider key, exposed through Id; the manager returns and creates this provider's
        /// notifications under it.
        /// </summary>
        Guid _id = new Guid("0B9C4121-03D8-45CA-BC74-F2685D861F1E");
        /// <summary>
        /// Read once when the type initializes. The trailing slash makes relative resolution append
        /// the file path instead of replacing the last segment.
        /// </summary>
        private readonly static Uri BaseUrl = new Uri(Environment.GetEnvironmentVariable("STUDIO_UPDATE_INFO_URL") ?? "http://studio.download.example/update-info/");

       /// <summary>
       /// The fields are set before the refresh starts because the task reads them. With
       /// userStarted false the refresh runs on the thread pool and the constructor returns at
       /// once.
       /// </summary>
       public StudioCoreComponentNotificationProvider(IWebDataReader webDataReader, Version version, INotificationManager notificationManager, bool userStarted = false)
       {            
            _currentVersion = version;
            _webDataReader = webDataReader;
            _notificationManager = notificationManager;
            UpdateNotifications(userStarted);
        }

        /// <summary>
        /// RunSynchronously runs the task on the calling thread, so a user-started check finishes
        /// before construction returns.
        /// </summary>
        private void UpdateNotifications(bool shouldBlock)
        {
            Task task = new Task(AddLatestNotificationsToManager);
            if (shouldBlock)
                task.RunSynchronously();
            else
                task.Start();
        }

        /// <summary>
        /// Entry point of the refresh task. Each failure is caught and written to the Debug output
        /// pane; otherwise an exception inside the task would go unobserved.
        /// </summary>
        private void AddLatestNotificationsToManager()
        {
            try
            {
                UpdateNotifications(_notificationManager.GetNotifications(Id));
            }
            catch(ArgumentException exc)
            {
                    // ArgumentException covers, among others, version strings that the Version
                    // constructor rejects.
                    ATServiceProvider.StatusService.WriteOutputWindow(
                    "Some or all notifications from StudioCoreComponentNotificationProvider not following the contract. " + exc.Message,
                    "Debug",
                    StatusSeverity.Information);
                return;
            }
            catch(WebException)
            {
                // Download failures from WebClient arrive here and are logged only at Trace level.
                ATServiceProvider.StatusService.WriteOutputWindow(
                  "Notification Server Down.",
                  "Debug",
                  StatusSeverity.Trace);
            }
            catch {
                ATServiceProvider.StatusService.WriteOutputWindow(
                   "Unexpected exception from Provider",
                   "Debug",
                   StatusSeverity.Error);
            }
        }

        /// <summary>
        /// Opens the download link carried in the identifier with the system's default handler, and
        /// accepts only absolute http or https URIs. Any failure is logged the same way, and the
        /// method always returns false.
        /// </summary>
        public bool OnClick(INotification notification)
        {
            try
            {
                Uri downloadUri;
                if (Uri.TryCreate(GetDownloadUri(notification.Identifier), UriKind.Absolute, out downloadUri)
                    && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(downloadUri.AbsoluteUri);
                }
                else
                {
                    ATServiceProvider.StatusService.WriteOutputWindow(
                        "Invalid Url from notification store!!",
                        "Debug",
                        StatusSeverity.Trace);
                }
            }
            catch (Exception)
            {
                ATServiceProvider.StatusService.WriteOutputWindow(
                    "Invalid Url from notification store!!",
                    "Debug",
                    StatusSeverity.Trace);
            }
            return false;
        }

        /// <summary>
        /// Download and parse errors are not caught here; they propagate to
        /// AddLatestNotificationsToManager.
        /// </summary>
        private VisualInstallerUpdateInfo GetWebInfoObject(Uri url)
        {
            return DeserializeData.DeserializeInfoFromString<VisualInstallerUpdateInfo>(_webDataReader.GetData(url));
        }

        /// <summary>
        /// Hashes the name, the version and the object's string form, formatted as invariant digits
        /// that may carry a minus sign, e.g. "-1234567".
        /// </summary>
        private string CreateUniqueId(IUpdateInformation objInfo)
        {
            return (objInfo.Name + objInfo.Version + objInfo)
                .GetHashCode()
                .ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds "hash:name:version$url". GetVersionFromIdentifier reads field 2 before the '$'
        /// and GetDownloadUri reads the part after it, so this layout must stay in step with both.
        /// </summary>
        private string CreateIdentifier(IUpdateInformation objectInfo)
        {
            return CreateUniqueId(objectInfo)
                + ":"
                + objectInfo.Name
                + ":"
                + objectInfo.Version
                + "$"
                + objectInfo.DownloadUrl;
        }

        private Version GetVersionFromIdentifier(string identifier)
        {
            var split = identifier.Split('$')[0].Split(':');
            if (split.Count() > 1)
                return new Version(split[2]);
            else
                return new Version();
        }

        /// <summary>
        /// Appends the size when it parses as a byte count, so 5242880 becomes "Download Size: 5.00
        /// MB". A missing or non-numeric size leaves only the info line.
        /// </summary>
        private string CreateNotificationDescription(IUpdateInformation updateInfo)
        {
            string description = string.Format("Info: {0}", updateInfo.UpdateInfo);
            ulong size = 0;
            if (ulong.TryParse(UpdateInformation.DownloadSize, out size))
            {
                description += string.Format("\nDownload Size: {0:F2} MB", size / 1024f / 1024f);
            }
            return description;
        }

        /// <summary>
        /// Only builds the notification; UpdateNotifications decides whether it is added. It
        /// expires four months after today's date, at Critical severity.
        /// </summary>
        private INotification CreateNotificationData(IUpdateInformation objectInfo)
        {
            string sourceId = CreateIdentifier(objectInfo);
            INotification notification = _notificationManager.Create(Id,
                                                    sourceId,
                                                    "An Update For " + objectInfo.Name,
                                                    CreateNotificationDescription(objectInfo),
                                                    DateTime.Today.AddMonths(4),
                                                    NotificationSeverity.Critical);
            return notification;
        }

        private Uri GetUpdateInfoUrl(Version version)
        {
            string urlversion = string.Concat(version.Major, ".", version.MajorRevision);
            return new Uri(BaseUrl, string.Format(UpdateFileName, urlversion));
        }

        private Uri GetCurrentInstallationUpdateXmlUrl()
        {
            return GetUpdateInfoUrl(_currentVersion);
        }

        /// <summary>
        /// Counts only a strictly newer version; an equal version means no update.
        /// </summary>
        private bool isValid(Version version)
        {
            return version > _currentVersion ? true : false;
        }

        /// <summary>
        /// Example with installed 7.0 and online 7.1: a stored 7.0.5 notification is removed
        /// because 7.1 is newer. A stored entry with the same identifier as the fresh 7.1 one is
        /// kept and the fresh copy dropped. Whatever stays staged is added.
        /// </summary>
        public void UpdateNotifications(IEnumerable<INotification> notifications)
        {
            Dictionary<string, INotification> newNotifications = new Dictionary<string, INotification>();

            // Each refresh overwrites UpdateInformation and OnlineVersion. A version string that
            // cannot be parsed throws before any notification is removed or added.
            UpdateInformation = GetWebInfoObject(GetCurrentInstallationUpdateXmlUrl());

            OnlineVersion = new Version(UpdateInformation.Version);
            var newInfoId = CreateIdentifier(UpdateInformation);
            if (isValid(OnlineVersion))
                newNotifications.Add(newInfoId, CreateNotificationData(UpdateInformation));

            // Iterates a copy, since the loop removes notifications from the manager.
            foreach (var notification in notifications.ToList())
            {
                var version = GetVersionFromIdentifier(notification.Identifier);
                // Drops notifications whose version is not newer than the installed one, or is
                // older than the current online version.
                if (!isValid(version) || OnlineVersion  > version)
                {
                    _notificationManager.Remove(notification);
                }
                else if (newNotifications.ContainsKey(notification.Identifier))
                {
                    // The same identifier is already stored, so the staged duplicate is not added
                    // again.
                    newNotifications.Remove(notification.Identifier);
                }
            }

            foreach (var notification in newNotifications.Values)
            {
                _notificationManager.Add(notification);
            }
        }

        public void OnDismiss(INotification notification)
        {
        }

        public void OnExpiry(INotification notification)
        {
        }

        /// <summary>
        /// Key under which this provider's notifications are created and looked up; it never
        /// changes.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }
    }
}
