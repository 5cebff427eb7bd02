namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// USSART parity types
    /// </summary>
    internal enum USARTParity : uint
    {
        /// <summary>
        /// These numbers are library codes, sent as a byte when enabling.
        /// </summary>
        None = 0,       //!< No parity
        Odd = 1,        //!< Odd parity
        Even = 2,       //!< Even parity
        Space = 3,      //!< Space
        Mark = 4,       //!< Mark
        OddOrEven = 5   //!< Default
    };

    /// <summary>
    /// USSART stop bits
    /// </summary>
    internal enum USARTStopBits : uint
    {
        /// <summary>
        /// The codes are not bit counts: 2 means 1.5 bits and 3 means two bits.
        /// </summary>
        OneBit = 1,         //!< 1 bit
        OneAndAHalfBit = 2, //!< 1.5 bits
        TwoBits = 3         //!< 2 bits
    };

    /// <summary>
    /// USART character length
    /// </summary>
    internal enum USARTCharacterLength : uint
    {
        /// <summary>
        /// The value is the bit count itself, sent as a byte.
        /// </summary>
        EightBits = 8, //!< 8 bits
        NineBits = 9   //!< 9 bits
    };

    /// <summary>
    /// USART Specific interface
    /// This base interface sets up the interface for the USART interface
    /// </summary>
    internal interface IUsartInterface : ICommunicationInterface
    {
        /// <summary>
        /// BaudRate (Ignored if sync is enabled)
        /// </summary>
        uint BaudRate { get; set; }

        /// <summary>
        /// CharacterLength
        /// </summary>
        USARTCharacterLength CharLength { get; set; }

        /// <summary>
        /// Parity to use
        /// </summary>
        USARTParity Parity { get; set; }

        /// <summary>
        /// Stop bits to use
        /// </summary>
        USARTStopBits StopBits { get; set; }

        /// <summary>
        /// Determines if sync mode is supported for the USART interface
        /// </summary>
        bool SyncModeSupported { get;}

        /// <summary>
        /// SyncMode true/false (Only at create time)
        /// </summary>
        bool SyncMode { get; set; }
    }
}
