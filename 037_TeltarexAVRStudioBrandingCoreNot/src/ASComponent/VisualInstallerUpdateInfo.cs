namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent
{
    /// <summary>
    /// The update information that the update server's XML file holds, one element per member.
    /// </summary>
    public class VisualInstallerUpdateInfo : IUpdateInformation
    {
        public string Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string UpdateInfo { get; set; }
        public string DownloadUrl { get; set; }
        public string DownloadSize { get; set; }
    }
}
