/*
 * Holds the settings for one serial kit, defaulting to 8 data bits, no parity, one stop bit and no
 * timeouts, and uses the port name as the serial number.
 */
using System.IO.Ports;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Serial
{
    class SerialKitInfo : IKitInfo
    {
        /// <summary>
        /// Same value SerialPort uses for waiting without limit.
        /// </summary>
        public const int InfiniteTimeout = -1;
        
        internal SerialKitInfo(string portName)
        {
            KitType = KitType.Serial;
            PortName = portName;
            SerialNumber = PortName;
            ReadTimeout = InfiniteTimeout;
            WriteTimeOut = InfiniteTimeout;
            StopBits = StopBits.One;
            DataBits = 8;
            Parity = Parity.None;
        }

        public string SerialNumber { get; set; }
        
        public string PortName { get; private set; }
        /// <summary>
        /// BaudRate stays 0 and DTR stays off unless a caller sets them before the port is opened.
        /// </summary>
        public int BaudRate { get; set; }

        public KitType KitType { get; private set; }

        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeOut { get; set; }
        public bool DtrEnable { get; set; }        
    }
}
