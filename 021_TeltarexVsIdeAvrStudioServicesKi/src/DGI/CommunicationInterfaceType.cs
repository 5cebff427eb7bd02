namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// This enum lists the possible meanings of the device value in data entities and functions. 
    /// </summary>
    public enum CommunicationInterfaceType : uint
    {
        /// <summary>
        /// Sent as the device value to clear_buffer through a uint cast, so the numbers must match
        /// the library. Only SPI, USART and TWI have interface classes. ALL is 255.
        /// </summary>
        SPI = 0,    //!< Device value for SPI close
        USART = 1,  //!< Device value for the USART close
        TWI = 2,    //!< Device value for TWI close
        GPIO = 3,   //!< Device value for GPIO close. (Experimental)
        ALL = 255  //!< Device value for all supported device close
    }
}
