// Settings of the notification provider: the address of the compiler release feed.
using System.Configuration;

namespace XC8ToolchainNotificationProvider.Properties
{
    /// <summary>
    /// The default instance is wrapped by Synchronized, so reads and writes through Default go
    /// through the synchronized wrapper.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User scoped, so a changed value is saved per user; the default value applies until it is
        /// changed.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("https://www.toolvendor.example/rss/Recent-MPLABXSoftware.xml")]
        public string SoftwareUpdatesUrl
        {
            // The indexer key must match the property name exactly.
            get { return (string)this["SoftwareUpdatesUrl"]; }
            set { this["SoftwareUpdatesUrl"] = value; }
        }
    }
}
