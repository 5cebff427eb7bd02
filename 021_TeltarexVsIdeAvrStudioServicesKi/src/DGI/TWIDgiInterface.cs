/*
 * Binds the DGIInterface life cycle to the TWI calls of DgiLibraryAPI, forwarding each hook's
 * handle and buffers to the matching TWI function and returning its code. Speed, Address,
 * BufferSize and the timestamp flag are sent only when Enable runs, so changes take effect on the
 * next enable. Address is range-checked when it is set, not when the channel is enabled.
 */
using System;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    internal class TWIDgiInterface : DGIInterface, ITwiInterface
    {
        private uint _address;

        /// <summary>
        /// Defaults are 100 kHz, address 0x28 (40 decimal) and a buffer size of 2048; the address
        /// assignment passes through the range-checked setter.
        /// </summary>
        public TWIDgiInterface()
        {
            //Set some defaults

            Speed = TWISpeed.One_Hundered;
            Address = 0x28;
            BufferSize = 2048;
        }

        #region ICommunicationInterface Members

        public CommunicationInterfaceType InterfaceType
        {
            get { return CommunicationInterfaceType.TWI; }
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

        #region ITWIInterface Members

        public TWISpeed Speed
        {
            get;
            set;
        }

        public uint Address{
            get
        {
            return _address;
        }
            set
            {
                // Accepts 1 through 126. A value of 0, or 127 and above, throws
                // ArgumentOutOfRangeException and leaves the stored address unchanged.
                if ((value <= 0) || (value > 126))
                    throw new ArgumentOutOfRangeException ("Address", "Valid ranges are between 1 to 126");

                _address = value;
            }
        }

        #endregion

        #region DGIInterface
     

        public override string InterfaceName
        {
            get { return "TWI"; }
        }

        protected override int GetDataFromInterface(uint dgiHandle, byte[] data, ref int size)
        {
            int result = DgiLibraryAPI.poll_twi(dgiHandle, data, ref size);
            return result;
        }

        protected override int GetTimeStampedDataFromInterface(uint dgiHandle, byte[] data, ulong[] timestamps, ref int size)
        {
            int result = DgiLibraryAPI.poll_time_twi(dgiHandle, data, timestamps, ref size);
            return result;
        }

        protected override int SendDataToInterface(uint dgiHandle, byte[] data, ref int size)
        {
            int result = DgiLibraryAPI.send_twi(dgiHandle, data, ref size);
            return result;
        }

        protected override int EnableInterface(uint dgiHandle)
        {
            // Speed is passed as its kHz value (100, 348 or 400), and the setter's range check
            // guarantees the address fits in a byte without loss.
            int result = DgiLibraryAPI.enable_twi(dgiHandle, BufferSize, (uint)Speed,
                                                (byte)Address, IsTimeStampEnabled);
            return result;
        }

        protected override int DisableInterface(uint dgiHandle)
        {
            int result = DgiLibraryAPI.disable_twi(dgiHandle);
            return result;
        }

        protected override bool GetTimeStampStatus()
        {
            return IsTimeStampEnabled;
        }

        /// <summary>
        /// Passes the TWI type value 2 to the shared clear call.
        /// </summary>
        protected override int ClearInterfaceBuffer(uint dgiHandle)
        {
            return DgiLibraryAPI.clear_buffer(dgiHandle, (uint)this.InterfaceType);
        }

        #endregion

        private static void Log(string message)
        {
        }
    }
}
