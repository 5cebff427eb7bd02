/*
 * Wraps one HID device described by a HIDKitInfo so callers can open it, exchange reports and
 * close it. Open calls OpenDevice, which opens up to three Win32 handles on the device path. It
 * then builds an InputReportReader and, when the device has output reports, an OutputReportWriter.
 * Only after that is a debug logger created and Opened set. Read, Write and ClearBuffer throw a
 * CoreException unless Opened is true, so Open must succeed first. Close clears Opened before
 * releasing the handle, reader, writer and logger, and Dispose just calls Close.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement
{
    using System;
    using System.Globalization;

    using global::ObvaFen.Services;

    using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
    using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures;

    internal class HidKit : IHidKit, IConnectionInfo
    {
        /// <summary>
        /// Created by OpenDevice on a successful open; Read depends on it.
        /// </summary>
        InputReportReader _inputReportReader;

        /// <summary>
        /// Only created when WriteSupported is true, so it stays null for devices with no output
        /// reports.
        /// </summary>
        OutputReportWriter _outputReportWriter;

        private readonly HIDKitInfo _hidKitInfo;

        private IDebugLogger _debugLogger;

        public bool Opened { get; private set; }

        /// <summary>
        /// Opened without the GENERIC_READ or GENERIC_WRITE flags used for the other two handles;
        /// ClearBuffer flushes through it and Close releases it.
        /// </summary>
        private Microsoft.Win32.SafeHandles.SafeFileHandle _hidHandle = null;

        /// <summary>
        /// Overlapped read handle handed to the InputReportReader.
        /// </summary>
        private Microsoft.Win32.SafeHandles.SafeFileHandle _readHandle = null;

        private Microsoft.Win32.SafeHandles.SafeFileHandle _writeHandle = null;

        internal HidKit(HIDKitInfo hidKitInfo)
        {
            _hidKitInfo = hidKitInfo;
            // Decided once from the capabilities, before any handle is opened, so OpenDevice knows
            // whether to open a write handle; an output report length of 0 means the device cannot
            // be written.
            WriteSupported = hidKitInfo.Capability.OutputReportByteLength > 0;
        }

        #region IKit Members

        public KitType KitType
        {
            get
            {
                return KitType.Hid;
            }
        }

        public string SerialNumber
        {
            get 
            { 
                return _hidKitInfo.SerialNumber; 
            }
        }

        public string DevicePath
        {
            get 
            { 
                return _hidKitInfo.DevicePath; 
            }
        }

        public int VendorID
        {
            get 
            { 
                return _hidKitInfo.VendorID; 
            }
        }

        public int ProductID
        {
            get
            {
                return _hidKitInfo.ProductID;
            }
        }

        public short MajorVersionNumber
        {
            get 
            { 
                return _hidKitInfo.MajorVersionNumber; 
            }
        }

        public short MinorVersionNumber
        {
            get 
            {
                return _hidKitInfo.MinorVersionNumber; 
            }
        }

        public short InputReportByteSize
        {
            get
            {
                short inputReportByteLength = 0;
                // Reports 0 until the device is open, even though the capability is known from
                // construction.
                if (Opened)
                {
                    inputReportByteLength = _hidKitInfo.Capability.InputReportByteLength;
                }
                return inputReportByteLength;
            }
        }

        public bool WriteSupported { get; private set; }

        public bool IsKitPresent { get; set; }

        public bool Open()
        {
            // Calling Open on an already open kit returns true without reopening or creating a
            // second logger.
            if (Opened)
                return Opened;
            try
            {
               bool opened = OpenDevice();
               if (opened)
               {
                   // The logger name is the vendor and product IDs in uppercase hex without
                   // padding, e.g. VendorID 0x1234 and ProductID 0xABCD give "1234_ABCD".
                   string debugfileName = _hidKitInfo.VendorID.ToString("X", CultureInfo.InvariantCulture) + "_" 
                                               + _hidKitInfo.ProductID.ToString("X", CultureInfo.InvariantCulture);
                   _debugLogger = DebugLoggerFactory.GetDebugLoggerInstance(debugfileName);
                   Opened = true;
               }
            }
            catch (Exception)
            {
                // Any exception while opening is swallowed and shows only as a false return.
                Opened = false;
            }

            return Opened;
        }

        public bool Close()
        {
            bool closed = false;
            if (Opened)
            {
                try
                {
                    // Cleared first, so the kit counts as closed and Read and Write refuse even if
                    // a later release step throws.
                    Opened = false;
                    if (_hidHandle != null && !_hidHandle.IsInvalid && !_hidHandle.IsClosed)
                    {
                        _hidHandle.Close();
                    } 

                    if (_inputReportReader != null)_inputReportReader.Close();
                    if (_outputReportWriter != null) _outputReportWriter.Close();
                    if (_debugLogger != null) _debugLogger.Close();
                    closed = true;
                }
                catch (Exception)
                {
                    // Close returns false both when the kit was not open and when releasing
                    // something threw.
                    closed = false;
                }
            }
            return closed;
        }

        public byte[] Read()
        {
            if (!Opened)
            {
                var status = new Status(1000, StatusSeverity.Error, "Tried to read from an HID device with out Opening it");
                throw new CoreException(status);
            }

            var buffer = _inputReportReader.Read();
            // A null buffer from the reader is turned into a CoreException rather than returned to
            // the caller.
            if (buffer == null)
            {
                var status = new Status(1000, StatusSeverity.Error, "No Data", new Exception("No Data received from HID Device"), "11");
                throw new CoreException(status);
            }
            _debugLogger.Write("Read", buffer);
            return buffer;
        }

        public int Write(byte[] bytes, short reportId = 0)
        {
            // Logging happens before the checks, so a rejected write is still logged when a logger
            // exists from an earlier Open.
            if (_debugLogger != null) _debugLogger.Write("Write", bytes);
            if (!Opened)
            {
                var status = new Status(1000, StatusSeverity.Error, "Tried to write into an HID device with out Opening it");
                throw new CoreException(status);
            }

            if (!WriteSupported)
            {
                var status = new Status(1000, StatusSeverity.Error, "Write not supported");
                throw new CoreException(status);
            }

            // The report ID takes one byte of the report, so the payload may be at most
            // OutputReportByteLength - 1 bytes; with a length of 65, 64 bytes fit and 65 throw.
            if (bytes.Length > (_hidKitInfo.Capability.OutputReportByteLength - 1))
            {
                var status = new Status(1000, StatusSeverity.Error, "Data length exceeded");
                throw new CoreException(status);
            }

            // The report is always sent at full length: byte 0 holds the report ID, the payload
            // follows from index 1 and any remaining bytes stay zero.
            var buffer = new byte[_hidKitInfo.Capability.OutputReportByteLength];
            buffer[0] = (byte)reportId;
            bytes.CopyTo(buffer, 1);

            _outputReportWriter.Write(buffer);
            // Returns the payload length, not the length of the report sent.
            return bytes.Length;
        }

        public void ClearBuffer()
        {
            if (!Opened)
            {
                var status = new Status(1000, StatusSeverity.Error, "Tried to clear an HID device buffer with out Opening it");
                throw new CoreException(status);
            }

            // Flushes the device's input queue through the handle opened without read or write
            // flags.
            bool bufferCleared = PInvokeSignatures.HID.HidD_FlushQueue(_hidHandle);
            if (!bufferCleared)
            {
                var status = new Status(1000, StatusSeverity.Error, "ClearBuffer Failed");
                throw new CoreException(status);
            }
        }

        public void Dispose()
        {
            Close();
        }
        #endregion IKit Members

        #region Private Methods

        private bool OpenDevice()
        {
            bool opened = false;

            // Opens the device path up to three times; each later handle is opened only if the
            // earlier ones are valid.
            _hidHandle = PInvokeSignatures.Kernel32.CreateFile(_hidKitInfo.DevicePath, 0, 3,
                IntPtr.Zero, 3, 0, 0);
            if (!_hidHandle.IsInvalid)
            {
                // Only the read handle is opened with FILE_FLAG_OVERLAPPED.
                _readHandle = PInvokeSignatures.Kernel32.CreateFile(_hidKitInfo.DevicePath, PInvokeSignatures.FileIO.GENERIC_READ, 3,
                        IntPtr.Zero, 3, PInvokeSignatures.FileIO.FILE_FLAG_OVERLAPPED, 0);
                if (!_readHandle.IsInvalid)
                {
                    opened = true;

                    // Devices without output reports succeed with the read handle alone.
                    if (WriteSupported)
                    {
                        _writeHandle = PInvokeSignatures.Kernel32.CreateFile(_hidKitInfo.DevicePath, PInvokeSignatures.FileIO.GENERIC_WRITE, 3,
                                IntPtr.Zero, 3, 0, 0);

                        // If the write handle fails, both handles already opened are closed and
                        // the whole open fails.
                        if (_writeHandle.IsInvalid)
                        {
                            opened = false;
                            _hidHandle.Close();
                            _readHandle.Close();
                        }
                    }
                }
                else
                {
                    // The read handle failed, so the first handle is released before returning
                    // false.
                    _hidHandle.Close();
                }
            }

            // Reader and writer are built only once every required handle is valid, sized from the
            // report lengths in the capabilities.
            if (opened)
            {
                _inputReportReader = new InputReportReader(_readHandle, _hidKitInfo.Capability.InputReportByteLength);
                if (WriteSupported)
                    _outputReportWriter = new OutputReportWriter(_writeHandle,_hidKitInfo.Capability.OutputReportByteLength);
            }
            return opened;
        }

        #endregion Private Methods
    }
}
