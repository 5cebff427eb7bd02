/*
 * Declares the user32.dll calls that register and unregister a window for device change
 * notifications.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures
{
    using System;
    using System.Runtime.InteropServices;

    internal class User32
    {
        /// <summary>
        /// Flag telling RegisterDeviceNotification that hRecipient is a window handle.
        /// </summary>
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, Int32 Flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterDeviceNotification(IntPtr Handle);
    }
}
