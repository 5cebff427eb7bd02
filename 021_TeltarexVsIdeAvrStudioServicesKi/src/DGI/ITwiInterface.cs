namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// Speed in kHz
    /// </summary>
    internal enum TWISpeed : uint
    {
        /// <summary>
        /// The value is the speed in kHz and is sent unchanged, so a new speed needs its kHz value
        /// as the number.
        /// </summary>
        One_Hundered = 100,
        Three_Hundered_FortyEight = 348,
        FourHundered = 400
    };

    /// <summary>
    /// TWI Specific interface
    /// This base interface sets up the interface for the TWI interface
    /// </summary>
    internal interface ITwiInterface : ICommunicationInterface
    {
        /// <summary>
        /// Speed of the TWI
        /// </summary>
        TWISpeed Speed { get; set; }

        /// <summary>
        /// Address of the device.
        /// </summary>
        uint Address { get; set; }
    }
}
