using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement
{
    using HID = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.HID;

    /// <summary>
    ///     Structure holding the required information of a detected HID device which may
    ///     be used for programming or debugging.
    /// </summary>
    internal class HIDKitInfo : IKitInfo
    {
        /// <summary>
        ///     Initialize HIDKitInfo object
        /// </summary>
        /// <param name="devicePath">Device path</param>
        /// <param name="vendorID">VendorID</param>
        /// <param name="productID">ProductID</param>
        /// <param name="versionNumber">Version Number</param>
        /// <param name="serialNumber">Serial number</param>
        /// <param name="manufactureName">Manufacturer name</param>
        /// <param name="productName">Product name</param>
        /// <param name="capability">HID Capabilities</param>
        public HIDKitInfo(string devicePath, int vendorID, int productID,
            short versionNumber, string serialNumber, string manufactureName,
            string productName, HID.HIDP_CAPS capability)
        {
            // All values are set once here. The setters are private, so the object does not change
            // after construction.
            DevicePath = devicePath;
            VendorID = vendorID;
            ProductID = productID;
            VersionNumber = versionNumber;
            // Only bits 4-7 go into the major number and bits 0-3 into the minor number. Higher
            // bits are dropped. For example, 0x0123 gives major (0x23 & 0xF0) >> 4 = 2 and minor
            // 3. A value of 0x0A5 gives major 10 and minor 5.
            MajorVersionNumber = (short)(VersionNumber & 0xF0);
            MajorVersionNumber >>= 4;
            MinorVersionNumber = (short)(VersionNumber & 0xF);
            SerialNumber = devicePath;
            ManufactureName = manufactureName;
            ProductName = productName;
            Capability = capability;
            // Every object built by this constructor reports KitType.Hid, whatever the vendor or
            // product ID.
            KitType = KitType.Hid;
        }

        /// <summary>
        ///     Vender ID of HID device
        /// </summary>
        public int VendorID { get; private set; }

        /// <summary>
        ///     Product ID of HID device
        /// </summary>
        public int ProductID { get; private set; }

        /// <summary>
        ///     HID Device path
        /// </summary>
        public string DevicePath { get; private set; }

        /// <summary>
        ///     Serial number of HID device
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        ///     Manufacturer of HID device
        /// </summary>
        public string ManufactureName { get; private set; }

        /// <summary>
        ///     Product name of HID device
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        ///     KitType of HID device
        /// </summary>
        public KitType KitType { get; private set; }

        /// <summary>
        ///     Major Version number of HID device
        /// </summary>
        public short MajorVersionNumber { get; private set; }

        /// <summary>
        ///     Minor Version number number of HID device
        /// </summary>
        public short MinorVersionNumber { get; private set; }

        /// <summary>
        ///     Version number of HID device
        /// </summary>
        public short VersionNumber { get; private set; }

        /// <summary>
        ///     HID Device capabilities
        /// </summary>
        public HID.HIDP_CAPS Capability { get; private set; }
    }
}
