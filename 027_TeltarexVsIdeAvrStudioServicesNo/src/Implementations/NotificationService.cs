/*
 * Builds one notification manager that every NotificationService instance shares. The static
 * constructor finds the IDE's local settings folder, wires two file serializers into a
 * NotificationStore and hands the store to a NotificationsManager, which starts loading at once.
 * Callers then choose whether to get the manager immediately or only after loading has finished.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Interfaces;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations
{
    public interface INotificationServicePrivate
    {
        INotificationManagerPrivate GetNotificationManagerAsync();
        INotificationManager GetNotificationManager();
    }

    public class NotificationService : INotificationService, SNotificationService, INotificationServicePrivate
    {
        /// <summary>
        /// Shared by all instances, and stays null when the settings folder could not be found,
        /// because the settings manager service was unavailable.
        /// </summary>
        private static INotificationManagerPrivate _instanceNotificationsManager = null;
        private const string ActiveStore = "Notfications_Active.xml";
        private const string ArchiveStore = "Notfications_Archive.xml";

        static string GetNotificationStoreFolder()
        {
            var settingsManager = Package.GetGlobalService(typeof(SVsSettingsManager)) as IVsSettingsManager;
            if (settingsManager != null)
            {
                string folderPath;
                settingsManager.GetApplicationDataFolder((uint)__VsApplicationDataFolder.ApplicationDataFolder_LocalSettings, out folderPath);
                return folderPath;
            }
            return null;
        }

        /// <summary>
        /// Runs once before the class is first used. Store files end up at the local settings
        /// folder, then AsNotifications, then the archive or active file name.
        /// </summary>
        static NotificationService()
        {
            string settingsFolderPath = GetNotificationStoreFolder();
            if (settingsFolderPath == null)
            {
                _instanceNotificationsManager = null;
                return;
            }
            string storePath = Path.Combine(settingsFolderPath, "AsNotifications");

            var archiveStoreSerializer = new StoreSerializer(ArchiveStore, storePath);
            var activeStoreSerializer = new StoreSerializer(ActiveStore, storePath);
            var store = new NotificationStore(activeStoreSerializer, archiveStoreSerializer);
            _instanceNotificationsManager = new NotificationsManager(store);
        }

        /// <summary>
        /// Returns the shared manager without waiting, so its lists may still be loading.
        /// </summary>
        public INotificationManagerPrivate GetNotificationManagerAsync()
        {
            return _instanceNotificationsManager;
        }

        /// <summary>
        /// Blocks until the background load has finished, then returns the same shared manager;
        /// returns null when no store could be set up.
        /// </summary>
        public INotificationManager GetNotificationManager()
        {
            if (_instanceNotificationsManager == null)
            {
                return null;
            }
            _instanceNotificationsManager.Wait();
            return _instanceNotificationsManager;
        }
    }
}
