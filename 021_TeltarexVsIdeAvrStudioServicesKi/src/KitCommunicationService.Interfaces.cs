using System;
using System.Collections.Generic;
using System.IO.Ports;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService
{
    /// <summary>
    /// Debug Logger interface
    /// </summary>
    public interface IDebugLogger
    {
        /// <summary>
        /// Writes data tagged with an identification.
        /// </summary>
        void Write(string identification, byte[] array);

        /// <summary>
        /// Closes the File stream
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Start and stop hooks for the service lifetime.
    /// </summary>
    internal interface IInternalKitCommunicationService
    {
        void StartService();
        void StopService();
    }

    /// <summary>
    /// Number display base. The values are 0 and 1.
    /// </summary>
    internal enum NumberFromat
    {
        Decimal = 0,
        HexaDecimal = 1
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces
{
    /// <summary>
    /// Specifies the supported types of kits
    /// </summary>
    public enum KitType
    {
        /// <summary>
        /// Hid Kit Type
        /// </summary>
        Hid = 0x0,

        /// <summary>
        /// Serial KitType
        /// </summary>
        Serial = 0x1,

        /// <summary>
        /// JungoUSB KitType
        /// </summary>
        JungoUSB = 0x2,

        /// <summary>
        /// DGI Kit Type
        /// </summary>
        Dgi = 0x3
    }

    /// <summary>
    /// Interface used to get the kit communication services
    /// </summary>
    [System.Runtime.InteropServices.Guid("8CF05DF1-33E0-434F-B482-1958A7B09DCB")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IKitCommunicationService
    {
        /// <summary>
        /// COM-visible with a fixed Guid. COM clients bind to the Guid and to the order of members,
        /// so changing either, or inserting members, breaks existing clients.
        /// </summary>
        List<IKit> GetAttachedKits();
        event EventHandler<KitEventArgs> OnKitAttached;
        event EventHandler<KitEventArgs> OnKitDetached;
        void SubscribeJungoKit(ushort vendorID, ushort productId);
    }

    /// <summary>
    /// Generic interface for a Kit that has a HID interface.
    /// Note: The open and close interface under IHidKit must be called as opposed to the IKit open and close.
    /// These telling the SDK that the customer will internally manage connecitng and disconnecting from
    /// the HID device.
    /// </summary>
    public interface IHidKit : IKit
    {
        int VendorID { get; }
        int ProductID { get; }
        string DevicePath { get; }
        /// <summary>
        /// Opening and closing go through this interface, per the note above, not only through
        /// IKit.
        /// </summary>
        Boolean Open();
        byte[] Read();
        short MajorVersionNumber { get; }
        short MinorVersionNumber { get; }
        /// <summary>
        /// Size in bytes of one input report.
        /// </summary>
        short InputReportByteSize { get; }

        /// <summary>
        /// Writes a data buffer to the HID device
        /// </summary>
        int Write(byte[] data, Int16 reportId = 0);
        /// <summary>
        /// Discards data already received but not yet read.
        /// </summary>
        void ClearBuffer();
    }

    /// <summary>
    /// Interface used to tell whether the kit is present
    /// </summary>
    internal interface IConnectionInfo
    {
        /// <summary>
        /// Has a setter, so the presence flag is updated from outside the kit object.
        /// </summary>
        bool IsKitPresent { get; set; }

    }

    /// <summary>
    /// Interface used to provide interfaces to retrieve details about the kit
    /// </summary>
    internal interface IKitInfo
    {
        // Serial Number of the device
        string SerialNumber { get; }

        // Kit Type
        KitType KitType { get; }

    }

    /// <summary>
    /// Generic interface for a Kit that has a Serial interface.
    /// Note: The open and close interface under ISerialKit must be called as opposed to the IKit open and close.
    /// These telling the SDK that the customer will internally manage connecitng and disconnecting from
    /// the Serial device.
    /// </summary>
    public interface ISerialKit : IKit
    {
        String PortName { get; }
        Int32 BaudRate { get; set; }
        /// <summary>
        /// These use the System.IO.Ports Parity and StopBits types, not the DGI USART enums, whose
        /// numeric codes differ.
        /// </summary>
        Parity Parity { get; set; }
        Int32 DataBits { get; set; }
        StopBits StopBits { get; set; }
        Int32 ReadTimeout { get; set; }
        Int32 WriteTimeOut { get; set; }
        Boolean DtrEnable { get; set; }

        /// <summary>
        /// The event delivers only a byte count. Read or Read(int) fetches the data.
        /// </summary>
        event EventHandler<DataReceivedEventArgs> DataReceived;
        Boolean Open();
        Byte[] Read();

        /// <summary>
        /// Reads data from the serial buffer
        /// </summary>
        /// <param name="numberofBytes"></param>
        /// <returns></returns>
        Byte[] Read(int numberofBytes);

        /// <summary>
        /// Writes data to the serial port
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        int Write(byte[] data);
    }

    /// <summary>
    /// Generic interface for a Kit that has a SPI/TWI interface.
    /// </summary>
    public interface IDgiKit : IKit
    {
        int VendorID { get; }
        int ProductID { get; }
        string BoardName { get; }
        /// <summary>
        /// The interfaces this kit offers. Open takes the subset to enable, and Read, Write and
        /// ClearBuffer each act on one of them.
        /// </summary>
        IEnumerable<ICommunicationInterface> SupportedInterfaces { get; }
        Boolean Open(IEnumerable<ICommunicationInterface> interfaces);
        byte[] Read(ICommunicationInterface communicationInterface);
        Int32 Write(ICommunicationInterface communicationInterface, byte[] data);
        //int ResetTarget();
        int ClearBuffer(ICommunicationInterface dgiInterface);
    }

    /// <summary>
    /// Generic interface for a Kit that has a Jungo USB interface.
    /// Note: The open and close interface under IJungoKit must be called as opposed to the IKit open and close.
    /// These telling the SDK that the customer will internally manage connecting and disconnecting from
    /// the Jungo device.
    /// </summary>
    public interface IJungoKit : IKit
    {
        /// <summary>
        /// Vendor and product ids are ushort here, whereas the HID and DGI kits use int.
        /// </summary>
        ushort VendorId { get; }
        ushort ProductId { get; }
        string DeviceName { get; }
        /// <summary>
        /// Timeout applied to Read and Write.
        /// </summary>
        uint ReadWriteTimeOut { get; set; }

        Boolean Open();
        Byte[] Read();

        /// <summary>
        /// Reads a Byte array from the Jungo device
        /// </summary>
        /// <returns></returns>
        /// <param name="numberofBytes">Number of bytes to read</param>
        Byte[] Read(int numberofBytes);

        /// <summary>
        /// Writes data to the Jungo device
        /// </summary>
        /// <param name="data">Data buffer to write to</param>
        /// <returns>Number of Bytes written</returns>
        Int32 Write(Byte[] data);

    }

    /// <summary>
    /// Generic Interface for a kit. All other kits like HID/Serial and Jungo will incorporate the members
    /// of this interface
    /// </summary>
    public interface IKit
    {
        /// <summary>
        /// Gets a serial number of the device
        /// </summary>
        String SerialNumber { get; }

        /// <summary>
        /// Gets the type of kit
        /// </summary>
        KitType KitType { get; }


        /// <summary>
        /// Closes the open connection
        /// </summary>
        /// <returns></returns>
        Boolean Close();
    }


}
