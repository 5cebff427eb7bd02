using System.Runtime.InteropServices;

namespace Eldalor.DevStore.Client.Notifications
{
    /// <summary>
    /// Service id of the gallery updates notification provider.
    /// </summary>
    [Guid(ExtensionGalleryUpdatesNotificationProvider.id)]
    public interface SExtensionGalleryUpdatesNotificationProvider
    {
    }
}
