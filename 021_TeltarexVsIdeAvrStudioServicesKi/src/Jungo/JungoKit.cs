/*
 * Adapts the device object carried by a JungoKitInfo to the kit interface, adding debug logging
 * around reads and writes. Open must run before Read or Write, because it creates the logger those
 * methods write to, named from the vendor and product IDs in hex. Opening, closing, reading and
 * writing are forwarded to the device, and Dispose closes the logger before closing the device.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Jungo
{
    using System.Globalization;

    using global::ObvaFen.Services;

    using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

    using JungoInterfaces;

    using Utilities;

    internal class JungoKit : IJungoKit, IConnectionInfo
    {
        private readonly JungoKitInfo _jungoKitInfo;

        /// <summary>
        /// Read through the kit info on every access, so the kit always uses whatever device the
        /// info holds; it is null when the info is null.
        /// </summary>
        private IJungoDevice _jungoDevice
        {
            get { return _jungoKitInfo?.Device; }
        }

        private IDebugLogger _debugLogger;

        private static readonly IStatusReportService StatusService = ATServiceProvider.StatusService;

        #region Construction

        public JungoKit(JungoKitInfo jungoKitInfo)
        {
            _jungoKitInfo = jungoKitInfo;
        }
        #endregion

        #region IKit Members

        #region Properties

        public KitType KitType
        {
            get
            {
                return KitType.JungoUSB;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _jungoKitInfo.SerialNumber;
            }
        }

        public string DeviceName
        {
            get
            {
                return _jungoKitInfo.DeviceName;
            }
        }

        public ushort VendorId
        {
            get
            {
                return _jungoKitInfo.VendorId;
            }
        }

        public ushort ProductId
        {
            get
            {
                return _jungoKitInfo.ProductId;
            }
        }

        /// <summary>
        /// Stored on the shared kit info, so a change is seen by everything holding that same info.
        /// </summary>
        public uint ReadWriteTimeOut
        {
            get
            {
                return _jungoKitInfo.ReadWriteTimeOut;
            }
            set
            {
                _jungoKitInfo.ReadWriteTimeOut = value;
            }
        }

        public bool IsKitPresent { get; set; }

        #endregion

        #region Methods

        public bool Open()
        {
            string debugfileName = _jungoKitInfo.VendorId.ToString("X", CultureInfo.InvariantCulture) + "_"
                                   + _jungoKitInfo.ProductId.ToString("X", CultureInfo.InvariantCulture);
            _debugLogger = DebugLoggerFactory.GetDebugLoggerInstance(debugfileName);

            return _jungoDevice.Open();
        }

        public bool Close()
        {
            return _jungoDevice.Close();
        }

        public byte[] Read()
        {
            return null;
        }

        public byte[] Read(int numberofBytes)
        {
            var result = _jungoDevice.Read(numberofBytes);
            // Every read is logged under "Read" with the bytes the device returned.
            _debugLogger.Write("Read", result);
            return result;
        }

        public int Write(byte[] data)
        {
            // Data is logged before it is handed to the device, so a write that fails still
            // appears in the log.
            _debugLogger.Write("Write", data);
            return _jungoDevice.Write(data);
        }

        public void Dispose()
        {
            if (_debugLogger != null) _debugLogger.Close();
            _jungoDevice.Close();
        }
        #endregion

        #endregion
    }
}
