namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// SPI character length
    /// </summary>
     internal enum SPICharacterLength : uint
    {
        /// <summary>
        /// The value is the bit count itself and reaches the library as a byte.
        /// </summary>
        SevenBits = 7 , //!< 7 bits character length
        EightBits = 8  //!< 8 bits character length
    }

    /// <summary>
    /// SPI Mode
    /// </summary>
     internal enum SPIMode : byte
    {
        /// <summary>
        /// Sent to the library as a byte. SPIDgiInterface defaults to 0.
        /// </summary>
        RisingEdgeRead_SCKLow = 0,  //!< Result are read before clock edge is made, clock line goes low during idle
        RisingEdgeRead_SCKHigh = 1, //!< Result are read before clock edge is made, clock line goes high during idle
        FallingEdgeRead_SCKLow = 2, //!< Result are read after clock edge is made, clock line goes low during idle
        FallingEdgeRead_SCKHigh = 3 //!< Result are read after clock edge is made, clock line goes high during idle
    }

    /// <summary>
    /// SPI Specific interface
    /// This base interface sets up the interface for the SPI interface
    /// </summary>
    internal interface ISpiInterface : ICommunicationInterface
    {
        /// <summary>
        /// Character length
        /// </summary>
        SPICharacterLength CharLength { get; set; }

        /// <summary>
        /// SPI Mode
        /// </summary>
        SPIMode Mode { get; set; }

        /// <summary>
        /// Determines if a mode must be enforced on the SPI loop-back test between target and DGI-tool.
        /// - true Force the current SPI mode setting even if loop-back test fails.
        /// - false Do not set the current SPI mode unless loop-back test succeed.
        /// </summary>
        bool ForceSync { get; set; }
    }
}
