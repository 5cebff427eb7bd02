using System.Runtime.InteropServices;

namespace Eldalor.DevStore.Client.Notifications
{
    /// <summary>
    /// Service id of the gallery updates notification provider.
    /// </summary>
    [Guid("6a5c3f0e-2b7d-4c1e-9f6a-8d2e4b7c1a90")]
    public interface SExtensionGalleryUpdatesNotificationProvider
    {
    }
}
