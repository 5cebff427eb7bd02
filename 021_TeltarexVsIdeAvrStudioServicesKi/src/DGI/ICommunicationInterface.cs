using System;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// This is the base interface that all the communication interface must have
    /// </summary>
    public interface ICommunicationInterface
    {
        /// <summary>
        /// Type of the interface
        /// </summary>
        CommunicationInterfaceType InterfaceType { get; }

        /// <summary>
        /// Size of the  buffer in the target device (In KBs). 
        /// Minimum Size 1KB 
        /// Maximum Size 512KB
        /// </summary>
        int BufferSize { get; set; }

        /// <summary>
        /// To check if time stamp is to be enabled
        /// </summary>
        bool IsTimeStampEnabled { get; set; }
    }
}
