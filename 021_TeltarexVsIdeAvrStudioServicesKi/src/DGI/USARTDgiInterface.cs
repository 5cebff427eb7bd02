/*
 * Binds the DGIInterface life cycle to the USART calls of DgiLibraryAPI, forwarding each hook's
 * handle and buffers to the matching USART function and returning its code. The baud rate and
 * sync-mode setters validate their input, and every line setting is sent to the library only when
 * Enable runs. Whether sync mode may be changed is fixed at construction: the constructor flag
 * both permits sync mode and turns it on.
 */
using System;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// USART Interface
    /// </summary>
    internal class USARTDgiInterface : DGIInterface, IUsartInterface
    {
        private uint _baudRate;
        private bool _syncMode;

        /// <summary>
        /// Defaults are 9600 baud, 8 data bits, no parity and one stop bit; BufferSize is left at
        /// 0.
        /// </summary>
        public USARTDgiInterface(bool syncModeSupported)
        {
            // Default the properties

            BaudRate = 9600;
            CharLength = USARTCharacterLength.EightBits;
            Parity = USARTParity.None;
            StopBits = USARTStopBits.OneBit;

            SyncModeSupported = syncModeSupported;
            // Writes the field rather than the SyncMode property, so construction never throws
            // when sync is unsupported; sync starts on exactly when it is supported.
            _syncMode = SyncModeSupported; //Enable by default
        }

        #region ICommunicationInterface Members

        public CommunicationInterfaceType InterfaceType
        {
            get { return CommunicationInterfaceType.USART; }
        }

        public int BufferSize
        {
            get;
            set;
        }

        public bool IsTimeStampEnabled
        {
            get;
            set;
        }

        #endregion

        #region IUSARTInterface Members

        public uint BaudRate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                // Only 0 is rejected; any other value is stored with no further range check.
                if (value == 0)
                    throw new ArgumentOutOfRangeException ("BaudRate", "BaudRate must be greater than 0");

                _baudRate = value;
            }
        }

        public USARTCharacterLength CharLength
        {
            get;
            set;
        }

        public USARTParity Parity
        {
            get;
            set;
        }

        public USARTStopBits StopBits
        {
            get;
            set;
        }

        public bool SyncModeSupported
        {
            get;
            private set;
        }

        public bool SyncMode
        {
            get
            {
                return _syncMode;
            }
            set
            {
                // When sync is unsupported, SyncMode stays false from construction, and any
                // assignment, even to false, throws InvalidOperationException.
                if (SyncModeSupported == false)
                    throw new InvalidOperationException("Sync Mode is not supported");

                _syncMode = value;
            }
        }

        #endregion

        #region DGIInterface Members

        public override string InterfaceName
        {
            get { return "USART"; }
        }

        protected override int GetDataFromInterface(uint dgiHandle, byte[] data, ref int size)
        {
            int result = DgiLibraryAPI.poll_usart(dgiHandle, data, ref size);
            return result;
        }

        protected override int GetTimeStampedDataFromInterface(uint dgiHandle, byte[] data, ulong[] timestamps, ref int size)
        {
            int result = DgiLibraryAPI.poll_time_usart(dgiHandle, data, timestamps, ref size);
            return result;
        }

        protected override int SendDataToInterface(uint dgiHandle, byte[] data, ref int size)
        {
            int result = DgiLibraryAPI.send_usart(dgiHandle, data, ref size);
            return result;
        }

        protected override int EnableInterface(uint dgiHandle)
        {
            // Settings are narrowed to bytes: OneBit becomes 1, TwoBits becomes 3 and SyncMode
            // becomes 1 or 0, while BaudRate is passed as the full uint.
            int result = DgiLibraryAPI.enable_usart(dgiHandle, BufferSize,
                                                BaudRate, (byte)CharLength,
                                                (byte)Parity, (byte)StopBits, 
                                                (byte)(SyncMode ? 1 : 0),
                                                IsTimeStampEnabled);
            return result;
        }

        protected override int DisableInterface(uint dgiHandle)
        {
            int result = DgiLibraryAPI.disable_usart(dgiHandle);
            return result;
        }

        protected override bool GetTimeStampStatus()
        {
            return IsTimeStampEnabled;
        }

        protected override int ClearInterfaceBuffer(uint dgiHandle)
        {
            // Passes the USART type value 1 to the shared clear call.
            return DgiLibraryAPI.clear_buffer(dgiHandle, (uint)this.InterfaceType);
        }
        #endregion

    }
}
