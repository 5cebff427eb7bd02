/*
 * Exposes JungoUSBDeviceManager through the IJungoDeviceManager MEF export. Its attach and detach
 * callbacks become the OnKitAttached and OnKitDetached events, with each device wrapped in a
 * ProxyJungoDevice.
 */
using System;
using System.ComponentModel.Composition;
using JungoInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB.MEFWrapper
{
    /// <summary>
    /// This class represents a proxy object to the JungoUSBDeviceManager, exported through MEF
    /// </summary>
    [Export(typeof(IJungoDeviceManager))]
    public class ProxyJungoDeviceManager : IJungoDeviceManager
    {
        /// <summary>
        /// Null until CreateJungoDeviceManager runs, and null again after Dispose.
        /// GetNumOfDevicesAttached and Dispose dereference it, so they throw NullReferenceException
        /// outside that window.
        /// </summary>
        private JungoUSBDeviceManager _jungoDeviceManager = null;

        public void CreateJungoDeviceManager(UInt16 vendorId, UInt16 productId)
        {
            D_USER_ATTACH_CALLBACK dAttachCb = new D_USER_ATTACH_CALLBACK(UserDeviceAttach);
            D_USER_DETACH_CALLBACK dDetachCb = new D_USER_DETACH_CALLBACK(UserDeviceDetach);

            _jungoDeviceManager = new JungoUSBDeviceManager(dAttachCb, dDetachCb, vendorId, productId);

        }

        public event EventHandler<JungoEventArgs> OnKitAttached;

        public event EventHandler<JungoEventArgs> OnKitDetached;

        public UInt32 GetNumOfDevicesAttached()
        {
            return _jungoDeviceManager.GetNumOfDevicesAttached();
        }

        public void Dispose()
        {
            _jungoDeviceManager.Dispose();
            _jungoDeviceManager = null;
        }

        private void UserDeviceAttach(JungoUSBDevice pDev)
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave a null handler.
            EventHandler<JungoEventArgs> handler = OnKitAttached;
            if (handler != null)
                handler(this, new JungoEventArgs() { Device = new ProxyJungoDevice(pDev) });
        }

        private void UserDeviceDetach(JungoUSBDevice pDev)
        {
            EventHandler<JungoEventArgs> handler = OnKitDetached;
            if (handler != null)
                handler(this, new JungoEventArgs() { Device = new ProxyJungoDevice(pDev) });
        }
    }
}
