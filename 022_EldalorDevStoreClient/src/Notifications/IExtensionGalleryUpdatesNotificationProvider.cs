using Eldalor.DevStore.Domain;

namespace Eldalor.DevStore.Client.Notifications
{
    /// <summary>
    /// Abstracts the provider that generates notifications about available updates in the Extension Gallery
    /// </summary>
    public interface IExtensionGalleryUpdatesNotificationProvider
    {
        /// <summary>
        /// Updates the notifications.
        /// </summary>
        void UpdateNotifications();

        /// <summary>
        /// Removes the notification for product.
        /// </summary>
        /// <param name="product">The product.</param>
        void RemoveNotificationForProduct(Product product);
    }
}
