/*
 * Wraps a serial port for one kit described by a SerialKitInfo. Port settings live in that info
 * object: property setters change it, Open builds a SerialPort from it, and Read and Write apply
 * its timeouts on every call. Open also obtains the debug logger that Read, Write and Close use,
 * so Open must come first. DataReceived announces incoming data with the number of bytes waiting
 * in the port.
 */
using System;
using System.IO.Ports;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Serial
{
    class SerialKit : ISerialKit, IConnectionInfo
    {
        private SerialPort _serialPort;
        private readonly SerialKitInfo _serialKitInfo;
        private IDebugLogger _debugLogger;
        /// <summary>
        /// Starts with an empty handler so raising it needs no null check.
        /// </summary>
        public event EventHandler<DataReceivedEventArgs> DataReceived = (s, e) => { };

        internal SerialKit(SerialKitInfo serialKitInfo)
        {
            _serialKitInfo = serialKitInfo;
        }
        public string SerialNumber
        {
            get
            {
                return _serialKitInfo.SerialNumber;
            }
        }

        public KitType KitType
        {
            get
            {
                return KitType.Serial;
            }
        }

        public string PortName
        {
            get { return _serialKitInfo.PortName; }
        }

        /// <summary>
        /// Baud rate, parity, data bits, stop bits and DTR take effect only at the next Open, where
        /// they are copied into the SerialPort.
        /// </summary>
        public int BaudRate
        {
            get { return _serialKitInfo.BaudRate; }
            set { _serialKitInfo.BaudRate = value; }
        }

        public Parity Parity
        {
            get { return _serialKitInfo.Parity; }
            set { _serialKitInfo.Parity = value; }
        }

        public int DataBits
        {
            get { return _serialKitInfo.DataBits; }
            set { _serialKitInfo.DataBits = value; }
        }

        public StopBits StopBits
        {
            get { return _serialKitInfo.StopBits; }
            set { _serialKitInfo.StopBits = value; }
        }

        public int ReadTimeout
        {
            get { return _serialKitInfo.ReadTimeout; }
            set { _serialKitInfo.ReadTimeout = value; }
        }

        public int WriteTimeOut {
            get { return _serialKitInfo.WriteTimeOut; }
            set { _serialKitInfo.WriteTimeOut = value; }
        }
        public bool DtrEnable
        {
            get { return _serialKitInfo.DtrEnable; }
            set { _serialKitInfo.DtrEnable = value; }
        }

        public bool IsKitPresent { get; set; }

        public bool Open()
        {
            if (_serialKitInfo != null)
            {
                try
                {
                    _serialPort = new SerialPort(_serialKitInfo.PortName, _serialKitInfo.BaudRate,
                                                 _serialKitInfo.Parity, _serialKitInfo.DataBits,
                                                 _serialKitInfo.StopBits);
                    _serialPort.DtrEnable = _serialKitInfo.DtrEnable;
                    _serialPort.Open();


                    // DataReceived is hooked once the port is open, and the logger is named after
                    // the port, e.g. "SerialKit-COM3".
                    _serialPort.DataReceived += RaiseDataReceived;
                    _debugLogger = DebugLoggerFactory.GetDebugLoggerInstance("SerialKit-" + _serialKitInfo.PortName);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return _serialPort.IsOpen;
        }

        public bool Close()
        {
            try
            {
                if (_serialPort != null) _serialPort.Close();
                if(_debugLogger != null) _debugLogger.Close();
                // Returns whether the port is still open after closing, so a normal close returns
                // false.
                return _serialPort != null && _serialPort.IsOpen;
            }
            catch (Exception e)
            {
                // Any failure while closing is rethrown as a CoreException carrying a warning
                // status and the original exception.
                var status = new Status(
                    1000,
                    StatusSeverity.Warning,
                    "Close Serial Device Failed", e, "Serial Device");
                throw new CoreException(status);
            }
        }

        /// <summary>
        /// Reads up to 4096 bytes and returns only the bytes the port delivered.
        /// </summary>
        public byte[] Read()
        {
            if (_serialPort.IsOpen)
            {
                var dataBuffer = new byte[4096];
                // SerialPort.Read returns as soon as some bytes are available, and with a finite
                // timeout it throws TimeoutException when nothing arrives.
                _serialPort.ReadTimeout = _serialKitInfo.ReadTimeout;
                Array.Resize(ref dataBuffer, _serialPort.Read(dataBuffer, 0, _serialPort.ReadBufferSize));
                _debugLogger.Write("Read", dataBuffer);
                return dataBuffer;
            }
            return null;
        }

        /// <summary>
        /// SerialPort.Read may return fewer bytes than requested, so reads repeat until the buffer
        /// is full. With the default infinite timeout, this blocks until data
        /// arrives.
        /// </summary>
        public byte[] Read(int numberofBytes)
        {
            if (_serialPort.IsOpen)
            {
                var dataBuffer = new byte[numberofBytes];
                _serialPort.ReadTimeout = _serialKitInfo.ReadTimeout;
                var offset = 0;
                // Example: asking for 10 bytes when the port delivers 4 and then 6 takes two
                // passes, with offset going 0, 4, 10. A request for 0 bytes returns an empty array
                // without reading.
                while (offset < numberofBytes)
                    offset += _serialPort.Read(dataBuffer, offset, numberofBytes - offset);
                _debugLogger.Write("Read", dataBuffer);
                return dataBuffer;
            }
            return null;
        }

        public int Write(byte[] data)
        {
            // Data is logged before the open check, so a write to a closed port is logged but not
            // sent; the return value is 0 in both cases.
            _debugLogger.Write("Write", data);
            if (_serialPort.IsOpen)
            {
                _serialPort.WriteTimeout = _serialKitInfo.WriteTimeOut;
                _serialPort.Write(data, 0, data.Length);
            }
            return 0;
        }
        public void Dispose()
        {
            Close();
        }

        private void RaiseDataReceived(object sender, SerialDataReceivedEventArgs args)
        {
            // Subscribers get only the count of bytes waiting and must call Read to fetch them,
            // and the event runs on the port's own event thread.
            DataReceived(this, new DataReceivedEventArgs(_serialPort.BytesToRead));
        }
    }
}
