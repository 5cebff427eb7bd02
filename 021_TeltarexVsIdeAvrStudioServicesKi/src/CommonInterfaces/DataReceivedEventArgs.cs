using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces
{
    /// <summary>
    /// Event args used for event for getting the entire Incoming data packet from the Transport 
    /// interface
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Total number of Bytes available in the receive buffer
        /// </summary>
        public Int32 BytesToRead { get; set; }

        /// <summary>
        /// Parameterized ctor
        /// </summary>
        /// <param name="bytesToRead"></param>
        public DataReceivedEventArgs(Int32 bytesToRead)
        {
            // Carries only a byte count, not the data. Handlers fetch the bytes themselves with
            // Read.
            BytesToRead = bytesToRead;
        }
    }
}
