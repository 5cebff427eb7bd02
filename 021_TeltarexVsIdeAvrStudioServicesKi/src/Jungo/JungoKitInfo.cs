/*
 * Holds the identity of one USB kit found through the Jungo interfaces, together with the device
 * object used to talk to it.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Jungo
{
    using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

    using JungoInterfaces;

    internal class JungoKitInfo : IKitInfo
    {
        #region Construction

        public JungoKitInfo(
            ushort vendorId, 
            ushort productId, 
            string deviceName, 
            string serialNumber,
            IJungoDevice device)
        {
            KitType = KitType.JungoUSB;
            VendorId = vendorId;
            ProductId = productId;
            DeviceName = deviceName;
            SerialNumber = serialNumber;
            Device = device;
            // Default timeout for every new info; JungoKit reads and changes this value through
            // its own ReadWriteTimeOut property.
            ReadWriteTimeOut = 500;
        }
        #endregion

        #region IKitInfo Members

        public ushort VendorId { get; private set; }

        public ushort ProductId { get; private set; }

        public string DeviceName { get; private set; }

        /// <summary>
        /// Unlike the other identity properties, the serial number can be replaced after
        /// construction.
        /// </summary>
        public string SerialNumber { get; set; }

        public KitType KitType { get; private set; }

        public IJungoDevice Device { get; private set; }

        public uint ReadWriteTimeOut { get; set; }

        #endregion
    }
}
