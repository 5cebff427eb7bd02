/*
 * Wraps one DGI kit behind IDgiKit. The first public call runs Init. If the library reports an
 * mbed kit, Init switches the kit's mode, records its serial in a static list and throws.
 * Otherwise Init connects briefly to list the kit's SPI, TWI and USART interfaces, then
 * disconnects. Open connects again, splits an 8192-byte buffer among the chosen interfaces,
 * enables each one and starts polling. Close reverses these steps, and Open and Close share the
 * handle and the active-interface list.
 */
using System;
using System.Text;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using System.Threading;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    internal class DgiKit : IDgiKit, IConnectionInfo
    {        
        /// <summary>
        /// Shared by all instances: Init adds a serial here when it changes that kit's mode, and
        /// the next DgiKit built for that serial removes the entry, so each recorded switch is used
        /// only once.
        /// </summary>
        static List<string> _mbedModeKits = new List<string>();
        private readonly DGIKitInfo _dgiKitInfo;
        private const int Success = 0;
        private const int DgiBuffer = 8192;
        private readonly IDgiLibrary _dgiLibrary;
        private IDebugLogger _debugLogger;
        private const int MaxNumberOfTries = 2;
        private  bool _isMbedKit;
 
        public DgiKit(DGIKitInfo dgiKitInfo)
        {
            _isMbedKit = _mbedModeKits.Contains(dgiKitInfo.SerialNumber);
            if (_isMbedKit) _mbedModeKits.Remove(dgiKitInfo.SerialNumber);
            _dgiKitInfo = dgiKitInfo;
            _dgiLibrary = DgiLibaryFactory.GetDgiLibraryInstance();
        }

        /// <summary>
        /// Interface IDs as returned by GetInterfaces; the derived values are USART 0x21 and TWI
        /// 0x22, and SUBS_IO is never checked by Initialize.
        /// </summary>
        private enum DGI_LIB_INTERFACE : int
        {
            SUBS_SPI = 0x20,
            SUBS_USART = (SUBS_SPI + 1),
            SUBS_TWI = (SUBS_USART + 1),
            SUBS_IO = 0x30
        } 

        /// <summary>
        /// Handle from the Connect call in Open; EnableTimestamp, interface Enable, StartPolling,
        /// StopPolling and Disconnect all use it. It stays 0 until Open connects.
        /// </summary>
        private uint _dgiHndl = 0;

        private readonly List<ICommunicationInterface> _supportedCommunicationInterfaces = new List<ICommunicationInterface>();
        private readonly List<DGIInterface> _activeInterfaces = new List<DGIInterface>();
        public bool Opened { get; private set; } = false;
        private IStatusReportService _statusReportService = ATServiceProvider.StatusService;
        private bool _initialized = false;
        /// <summary>
        /// Runs at the start of SupportedInterfaces, Open, Read, Write and ClearBuffer.
        /// _initialized is set only at the end, so after either exception the next call probes the
        /// kit again.
        /// </summary>
        void Init()
        {
            if (_initialized) return;
            // An mbed kit never reaches InitializeWithRetry in this instance; it throws
            // MbedModeChangedException, and the recorded serial is picked up by the next DgiKit
            // constructed for it.
            bool isMbedKit = _dgiLibrary.is_mbed_kit(GetBytes(_dgiKitInfo.SerialNumber));
            if (isMbedKit)
            {
                // These commands when executed on a non mbed DGI kit seem to cause issues. Therefore do it only when characterising as Mbed kit
                _dgiLibrary.set_mode(GetBytes(_dgiKitInfo.SerialNumber), 1);
                _mbedModeKits.Add(_dgiKitInfo.SerialNumber);
                throw new MbedModeChangedException("Mode changed from MBED to DGI");
            }

            bool success = InitializeWithRetry();
            if (!success) throw new DgiException("Initialize failed");

            _initialized = true;
        }

        /// <summary>
        /// Casts each char to its low byte, with no terminator and no encoding: "AB" gives {0x41,
        /// 0x42}, and a char above 0xFF loses its high byte.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                bytes[i] = (byte)str[i];
            }
            return bytes;
        }

        /// <summary>
        ///     Initialize to get interface of the DGI kit.
        /// </summary>
        bool InitializeWithRetry()
        {
            // Makes at most MaxNumberOfTries (2) calls to Initialize and reports a warning after
            // each failure. It sleeps 100 ms only between tries, not after the last one, and
            // returns the last result.
            int trialCount = 0;
            bool result = false;
            while (trialCount < MaxNumberOfTries)
            {
                result = Initialize();
                trialCount++;
                if (result)
                {
                    break;
                }
                var status = new Status(1000, StatusSeverity.Warning, "DGIKit Initialize failed");
                if (_statusReportService != null) ATServiceProvider.StatusService.ReportStatus(status);
                if (trialCount < MaxNumberOfTries) Thread.Sleep(100);
            }
            return result;
        }

        public IEnumerable<ICommunicationInterface> SupportedInterfaces
        {
            get
            {
                // Returns the live list that Initialize filled, not a copy.
                Init();
                return _supportedCommunicationInterfaces;
            }
        }

        public bool Open(IEnumerable<ICommunicationInterface> interfaces)
        {
            // If the kit is already open it is closed first, and a failed close makes Open return
            // false without reconnecting.
            Init();
            if (Opened)
            {
                bool isClosed = Close();
                if (!isClosed)
                    return false;
            }

            try
            {
                // The serial is encoded as ASCII here, while Init's mbed check uses GetBytes.
                int returnValue = _dgiLibrary.Connect(System.Text.Encoding.ASCII.GetBytes(SerialNumber), out _dgiHndl);
                if (returnValue == Success)
                {
                    // To accommodate both timestamp enabled and disabled interface, divide the 8k buffer
                    int timestampEnabledCount = interfaces.Count(i => i.IsTimeStampEnabled);
                    int timestampDisabledCount = interfaces.Count(i => !i.IsTimeStampEnabled);

                    // All timestamp-enabled interfaces share one slot. For example, 2 enabled and
                    // 3 disabled gives 3+1 = 4 channels of 8192/4 = 2048 bytes each.
                    int bufferSize = GetBufferSizeForTimeStampDisabledInterface(timestampEnabledCount, timestampDisabledCount);

                    if (timestampEnabledCount != 0)
                    {
                        _dgiLibrary.EnableTimestamp(_dgiHndl, bufferSize);
                    }

                    foreach (var communicationInterface in interfaces)
                    {
                        // Timestamp-enabled interfaces get BufferSize 0, because their slot goes
                        // to EnableTimestamp instead.
                        communicationInterface.BufferSize = communicationInterface.IsTimeStampEnabled ? 0 : bufferSize;
                        // An interface that is not a DGIInterface throws InvalidCastException
                        // here; the catch below turns it into a false result.
                        DGIInterface dgiCommunicationInterface = (DGIInterface)communicationInterface;
                        dgiCommunicationInterface.Enable(_dgiHndl);
                        _activeInterfaces.Add(dgiCommunicationInterface);
                    }

                    int stopped = _dgiLibrary.StartPolling(_dgiHndl);

                    // Opened becomes true only if StartPolling succeeds, but the logger below is
                    // created either way once Connect has succeeded.
                    Opened = (stopped == Success);

                    _debugLogger = DebugLoggerFactory.GetDebugLoggerInstance("DGIKit");
                }
            }
            catch (Exception)
            {
                Opened = false;
            }
            return Opened;
        }

        /// <summary>
        /// With only timestamp-enabled interfaces, for example 1 and 0, the result is 8192/1. With
        /// no interfaces at all, totalChannels is 0 and the division throws DivideByZeroException,
        /// which Open catches as a failed open.
        /// </summary>
        internal int GetBufferSizeForTimeStampDisabledInterface(int numberOfTimeStampEnabledInterfaces,
            int numberOfTimeStampDisabledInterfaces)
        {
            int totalChannels = numberOfTimeStampDisabledInterfaces;
            if (numberOfTimeStampEnabledInterfaces != 0) totalChannels++;
            int bufferForEachChannel = DgiKit.DgiBuffer / totalChannels;
            return bufferForEachChannel;
        }

        public byte[] Read(ICommunicationInterface dgiInterface)
        {
            Init();
            var data = ((DGIInterface)dgiInterface).GetData();
            // _debugLogger is assigned only in Open, so Read and Write depend on a prior Open that
            // reached Connect.
            _debugLogger.Write("Read", data);
            return data;
        }

        public int Write(ICommunicationInterface dgiInterface, byte[] data)
        {
            Init();
            _debugLogger.Write("Write", data);
            return ((DGIInterface)dgiInterface).SendData(data);
        } 

        /// <summary>
        /// Returns false when the kit is not open. Otherwise it returns true only if StopPolling
        /// and Disconnect both succeed.
        /// </summary>
        public bool Close()
        {
            var isClosed = false;
            if (Opened)
            {
                try
                {
                    // Opened is cleared before anything can fail, so after any failure the object
                    // counts as closed.
                    Opened = false;

                    int stopped = _dgiLibrary.StopPolling(_dgiHndl);
                    if (stopped == Success)
                    {
                        // Interfaces are disabled only when IsKitPresent is true; the active list
                        // is cleared either way once polling has stopped.
                        if (IsKitPresent)
                        {
                            foreach (var dgiInterface in _activeInterfaces)
                            {
                                dgiInterface.Disable();
                            }
                        }
                        _activeInterfaces.Clear();

                        int disconnect = _dgiLibrary.Disconnect(_dgiHndl);
                        if (disconnect == Success)
                            isClosed = true;

                        if(_debugLogger!=null) 
                            _debugLogger.Close();
                    }

                }
                catch (Exception)
                {
                    isClosed = false;
                }
            }

            return isClosed;
        }

        public void Dispose()
        {
            // The result of Close is discarded.
            Close();
        }

        public KitType KitType
        {
            get { return _dgiKitInfo.KitType; }
        }

        public string SerialNumber
        {
            get { return _dgiKitInfo.SerialNumber; }
        }

        public string BoardName
        {
            get { return _dgiKitInfo.BoardName; }
        }

        /// <summary>
        /// Uses its own temporary handle, separate from _dgiHndl. Once Connect succeeds, the return
        /// value comes from Disconnect, not GetInterfaces. Each call appends new interface objects
        /// to _supportedCommunicationInterfaces.
        /// </summary>
        private bool Initialize()
        {
            uint hndl = 0;
            int returnValue = _dgiLibrary.Connect(Encoding.ASCII.GetBytes(SerialNumber), out hndl);
            if (returnValue == Success)
            {
                byte[] interfaces = new byte[128];
                uint interfCounter = 0;

                returnValue = _dgiLibrary.GetInterfaces(hndl, interfaces, out interfCounter);

                if (returnValue == Success)
                {
                    if (IsInterfacePresent(interfaces, interfCounter, DGI_LIB_INTERFACE.SUBS_SPI))
                    {
                        var spi = new SPIDgiInterface();
                        _supportedCommunicationInterfaces.Add(spi);
                    }


                    if (IsInterfacePresent(interfaces, interfCounter, DGI_LIB_INTERFACE.SUBS_TWI))
                    {
                        var twi = new TWIDgiInterface();
                        _supportedCommunicationInterfaces.Add(twi);
                    }


                    if (IsInterfacePresent(interfaces, interfCounter, DGI_LIB_INTERFACE.SUBS_USART))
                    {
                        var usart = new USARTDgiInterface(true);
                        _supportedCommunicationInterfaces.Add(usart);
                    }

                }
                returnValue = _dgiLibrary.Disconnect(hndl);
            }

            return returnValue == Success;
        }

        private bool IsInterfacePresent(byte[] interfaceData, uint interfaceCount, DGI_LIB_INTERFACE interfaceType)
        {
            // Checks only the first interfaceCount bytes that GetInterfaces filled in.
            for (int i = 0; i < interfaceCount; i++)
            {
                if ((interfaceData[i] & 0xFF) == (int)interfaceType) return true;
            }
            return false;
        }

        public int VendorID
        {
            // Both IDs are fixed constants for every DGI kit; they are not read from the device.
            get { return 0x3EB;}
        }

        public int ProductID
        {
            get {  return 0x2111; }
        }

        public int ClearBuffer(ICommunicationInterface dgiInterface)
        {
            Init();
            return ((DGIInterface)dgiInterface).ClearBuffer();
        }

        /// <summary>
        /// Set by callers and false by default; Close reads it to decide whether to disable the
        /// active interfaces.
        /// </summary>
        public bool IsKitPresent { get; set; }
    }
}
