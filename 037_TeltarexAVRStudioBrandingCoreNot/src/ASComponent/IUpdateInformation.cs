/*
 * One update's details, all strings; the provider parses Version and DownloadSize and opens
 * DownloadUrl on click.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent
{
    public interface IUpdateInformation
    {
        string Version { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string UpdateInfo { get; set; }
        string DownloadUrl { get; set; }
        string DownloadSize { get; set; }
    }
}
