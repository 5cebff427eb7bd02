/*
 * Binds the DGIInterface life cycle to the SPI calls of DgiLibraryAPI: each hook forwards the
 * handle and buffers to the matching SPI function and returns its code unchanged. The SPI settings
 * are read only when Enable calls EnableInterface, so changing them while enabled has no effect
 * until the next Disable and Enable.
 */
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// SPI Interface for the DGI based kits
    /// </summary>
    internal class SPIDgiInterface : DGIInterface, ISpiInterface
    {
        /// <summary>
        /// BufferSize is not set here, so it starts at 0, unlike the TWI constructor's 2048.
        /// </summary>
        public SPIDgiInterface()
        {
            // Default the properties

            CharLength = SPICharacterLength.EightBits;
            Mode = SPIMode.RisingEdgeRead_SCKLow;
            ForceSync = false;            
        }

        #region ICommunicationInterface Members

        public CommunicationInterfaceType InterfaceType
        {
            get { return CommunicationInterfaceType.SPI; }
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

        #region ISPIInterface 

        public SPICharacterLength CharLength
        {
            get;
            set;
        }

        public SPIMode Mode
        {
            get;
            set;
        }

        public bool ForceSync
        {
            get;
            set;
        }

        #endregion

        #region DGIInterface Members

        public override string InterfaceName
        {
            get { return "SPI"; }
        }

        protected override int GetDataFromInterface(uint dgiHandle, byte[] data, ref int size)
        {
            int result = DgiLibraryAPI.poll_spi(dgiHandle, data, ref size);
            return result;
        }

        protected override int GetTimeStampedDataFromInterface(uint dgiHandle, byte[] data, ulong[] timestamps, ref int size)
        {
            int result = DgiLibraryAPI.poll_time_spi(dgiHandle, data, timestamps, ref size);
            return result;
        }
 
        protected override int SendDataToInterface(uint dgiHandle, byte[] data, ref int size)
        {
            int result = DgiLibraryAPI.send_spi(dgiHandle, data, ref size);
            return result;
        }

        protected override int EnableInterface(uint dgiHandle)
        {
            // Enum values are narrowed to bytes, so EightBits is passed as 8 and
            // RisingEdgeRead_SCKLow as 0.
            int result = DgiLibraryAPI.enable_spi(dgiHandle, BufferSize, (byte)CharLength,
                                    (byte)Mode, ForceSync, IsTimeStampEnabled);
            return result;
        }

        protected override int DisableInterface(uint dgiHandle)
        {
            int result = DgiLibraryAPI.disable_spi(dgiHandle);
            return result;
        }

        /// <summary>
        /// The base class uses this flag to decide whether Enable allocates the timestamp buffer
        /// and whether timestamped reads are allowed.
        /// </summary>
        protected override bool GetTimeStampStatus()
        {
            return IsTimeStampEnabled;
        }

        protected override int ClearInterfaceBuffer(uint dgiHandle)
        {
            // The shared clear call takes the channel type as a number, which is 0 for SPI.
            return DgiLibraryAPI.clear_buffer(dgiHandle, (uint)this.InterfaceType);
        }
        #endregion

    }
}
