/*
 * Checks a remote release feed for a newer compiler version and keeps the notification manager in
 * step with it. The constructor starts a background task. That task reads the notifications stored
 * under this provider's id, downloads and parses the feed, and compares the release version with
 * the installed one. Stored notifications whose identifier encodes an older or not-newer version
 * are removed. A new notification is added unless one with the same identifier already exists.
 * Clicking a notification opens the download page.
 */
using ObvaFen.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using XC8ToolchainNotificationProvider.RSSFeed;

namespace XC8ToolchainNotificationProvider
{
    public class XC8ToolchainNotificationProvider : INotificationProvider, SXC8ToolchainNotificationProvider
    {
        private readonly INotificationManager _notificationManager;
        /// <summary>
        /// Passed to GetNotifications and returned by Id, so stored notifications are looked up
        /// under this value.
        /// </summary>
        private readonly Guid _notificationGuid = new Guid("55517124-2A71-4DA1-9AB6-D3C550839B35");
        private IRSSRetriever _rssRetriever;
        /// <summary>
        /// Installed version; when it is null, isValid treats every version as newer.
        /// </summary>
        private readonly Version _currentVersion;
        private readonly RSSFeedParser _rssParser;

        private static readonly Uri SoftwareUpdatesUrl = new System.Uri(Properties.Settings.Default.SoftwareUpdatesUrl);
        private static readonly Uri DownloadUrl = new Uri("https://www.toolvendor.example/mplab/compilers?utm_source=StudioXC8&utm_medium=Install&utm_campaign=StudioCompiler");

        public Version LatestReleaseVersion { get; private set; } = null;

        public UpdateInformation LatestUpdateInformation { get; private set; } = null;

        public System.Guid Id
        {
            get
            {
                return _notificationGuid;
            }
        }

        /// <summary>
        /// The background task calls the manager first, so a null manager throws
        /// NullReferenceException there, and the catch-all branch reports it.
        /// </summary>
        public XC8ToolchainNotificationProvider(RSSRetriever rssRetriever, Version currentVersion, INotificationManager notificationManager)
        {
            this._rssRetriever = rssRetriever;
            this._currentVersion = currentVersion;
            this._notificationManager = notificationManager;

            this._rssParser = new RSSFeedParser();
            UpdateNotifications();
        }

        private void UpdateNotifications()
        {
            var notificationUpdateTask = new Task(() => AddLatestNotificationsToManager());

            // The refresh runs as a started Task, so the constructor returns without waiting for
            // the network request.
            notificationUpdateTask.Start();
        }

        private void AddLatestNotificationsToManager()
        {
            try
            {
                // Only exceptions from GetNotifications reach these handlers. ArgumentException is
                // logged as a contract warning, WebException as server down, and anything else as
                // an error. The overload called here catches its own exceptions.
                UpdateNotifications(_notificationManager.GetNotifications(_notificationGuid));
            }
            catch (ArgumentException ex)
            {
                ATServiceProvider.StatusService.WriteOutputWindow("Some or all notifications from XC8NotificationProvider not following the contract. " + ex.Message, "Debug", StatusSeverity.Warning);
            }
            catch (WebException)
            {
                ATServiceProvider.StatusService.WriteOutputWindow("Notification Server Down.", "Debug", StatusSeverity.Information);
            }
            catch
            {
                ATServiceProvider.StatusService.WriteOutputWindow("Unexpected exception from Provider", "Debug", StatusSeverity.Error);
            }
        }

        /// <summary>
        /// Updates the provider's notifications from the latest release information.
        /// </summary>
        /// <param name="notifications">list of existing notifications</param>
        public void UpdateNotifications(IEnumerable<INotification> notifications)
        {
            try
            {
                // Holds the notifications waiting to be added, keyed by identifier, so one that
                // already exists can be dropped before the Add loop.
                var notificationDict = new Dictionary<string, INotification>();
                LatestUpdateInformation = GetWebInfoObject(SoftwareUpdatesUrl);
                // Version text that is not dotted numbers makes this constructor throw; the outer
                // catch reports the error, and the stored notifications stay as they were.
                LatestReleaseVersion = new Version(LatestUpdateInformation.Version);
                string identifier = CreateIdentifier(LatestUpdateInformation);

                // A new notification is queued only when the release is strictly newer than the
                // installed version.
                if (isValid(LatestReleaseVersion))
                {
                    notificationDict.Add(identifier, CreateNotificationData(LatestUpdateInformation));
                }

                // ToList takes a snapshot, so calls to Remove happen outside the sequence being
                // enumerated.
                foreach (INotification notification in notifications.ToList())
                {
                    var version = GetVersionFromIdentifier(notification.Identifier);
                    // Example with 2.30 installed and 2.36 released: a stored 2.31 notification is
                    // removed because 2.36 > 2.31. A stored 2.36 notification with the same
                    // identifier stays, and it cancels the queued add. A stored 2.20 notification
                    // is removed as not newer than the installed version.
                    if (!isValid(version) || LatestReleaseVersion > version)
                    {
                        _notificationManager.Remove(notification);
                    }
                    else if (notificationDict.ContainsKey(notification.Identifier))
                    {
                        notificationDict.Remove(notification.Identifier);
                    }
                }

                foreach (var newNotification in notificationDict.Values)
                {
                    _notificationManager.Add(newNotification);
                }
            }
            catch (Exception ex)
            {
                // A failure in downloading, parsing or any manager call is reported as
                // information, and the steps after it do not run.
                ATServiceProvider.StatusService.ReportInformation(string.Format("Update Notification failed due to {0}", ex.Message));
            }
        }

        private UpdateInformation GetWebInfoObject(Uri url)
        {
            var updateInformation = new UpdateInformation();
            try
            {
                var xmlData = _rssRetriever.GetData(url);
                updateInformation = _rssParser.DeserializeInfoFromString<UpdateInformation>(xmlData);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return updateInformation;
        }

        private string CreateIdentifier(UpdateInformation objectInfo)
        {
            // The identifier layout is hash:Name:Version$url, for example "123:XC8 Compiler:2.36$"
            // followed by the download URL. GetVersionFromIdentifier reads the version as the
            // third colon field before the '$'.
            return CreateUniqueId(objectInfo) + ":" + objectInfo.Name + ":" + objectInfo.Version + "$" + DownloadUrl;
        }

        private string CreateUniqueId(UpdateInformation objInfo)
        {
            // Hashes the concatenation of the name, the version and the object's ToString text;
            // the result can be negative, which gives it a leading minus sign.
            return (objInfo.Name + objInfo.Version + objInfo).GetHashCode().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns true only when the version is strictly greater than the installed one, so an
        /// equal version counts as not valid.
        /// </summary>
        private bool isValid(Version version)
        {
            if (_currentVersion != null)
            {
                return version > _currentVersion;
            }

            return true;
        }

        private INotification CreateNotificationData(UpdateInformation objectInfo)
        {
            var identifier = CreateIdentifier(objectInfo);
            var notification = _notificationManager.Create(
                Id,
                identifier,
                string.Format("{0} {1} release available", objectInfo.Name, objectInfo.Version),
                CreateNotificationDescription(objectInfo),
                DateTime.Today.AddMonths(4),
                NotificationSeverity.Warning
                );

            return notification;
        }

        private string CreateNotificationDescription(UpdateInformation updateInfo)
        {
            string message = string.Format("Info: Download {0} {1} release.", updateInfo.Name, updateInfo.Version);
            return message;
        }

        private Version GetVersionFromIdentifier(string identifier)
        {
            // Splitting on '$' first keeps the colons inside the URL out of the field split.
            var split = identifier.Split('$')[0].Split(':');
            if (split.Count() > 1)
            {
                return new Version(split[2]);
            }

            // Returns 0.0 when there is no colon, and isValid rejects 0.0 whenever an installed
            // version is known.
            return new Version();
        }

        public bool OnClick(INotification notification)
        {
            // Process.Start given a URL string opens it through the shell's default handler.
            Process.Start(DownloadUrl.ToString());

            return false;
        }

        public void OnDismiss(INotification notification)
        {
        }

        public void OnExpiry(INotification notification)
        {
        }
    }
}
