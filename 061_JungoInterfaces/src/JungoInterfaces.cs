/*
 * Contracts for a device manager, set up with one vendor and product ID pair and raising attach
 * and detach events, and for the device it reports, which is read and written as raw bytes.
 */
namespace JungoInterfaces
{
    using System;

    public interface IJungoDevice
    {
        bool Open();
        bool Close();
        byte[] Read(int numberofBytes);
        int Write(byte[] data);
        UInt32 ReadWriteTimeOut { get; set; }
        UInt16 VendorId { get; }
        UInt16 ProductId { get; }
        string DeviceName { get; }
        string SerialNumber { get; }
    }

    public interface IJungoDeviceManager
    {
        void CreateJungoDeviceManager(UInt16 vendorId, UInt16 productId);
        event EventHandler<JungoEventArgs> OnKitAttached;
        event EventHandler<JungoEventArgs> OnKitDetached;
        UInt32 GetNumOfDevicesAttached();
        void Dispose();
    }
}
