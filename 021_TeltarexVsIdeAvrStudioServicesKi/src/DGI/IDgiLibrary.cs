using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// Abstraction over the native DGI calls. DgiLibaryFactory hands out one instance and can swap
    /// it. Most members return a numeric status where 0 means success. Per the notes below,
    /// set_mode reports success as 1, and is_mbed_kit is true only for a native result of 1. The
    /// handle from Connect is meaningful only when Connect returns 0. That handle is what the DGI
    /// interface classes get through Enable, and it becomes invalid after Disconnect. set_mode has
    /// to run before Connect. EnableTimestamp has to run before an interface is enabled, with the
    /// same buffer size that enable uses. For GetInterfaces, count receives how many interface
    /// entries were written into the buffer. Calling StartPolling or StopPolling twice returns
    /// non-zero without causing a fault.
    /// </summary>
    internal interface IDgiLibrary
    {
        /// \brief checks DGI kit is a community edition kit enabled by ADI Mbed
        ///        mbed on board should be connected
        ///         
        /// \return 1 if community edition kit, 0 on failure
        bool is_mbed_kit(byte[] serial_number);

        /// \brief Configures the mode of the community edition kit for mbed
        ///        mbed on board should be connected
        ///        
        /// This function has to be called before dgi_library_connect()
        /// \param sn serial number of the kit
        /// \param nmbed 0 for normal mode where in data control interfaces is configured, 1 for mbed mode
        /// \return 1 on success, 0 on failure
        int set_mode(byte[] sn, int nmbed);

        /// \brief Connect to a DGI.        
        ///        
        /// Connect to a specific DGI instance (off-board or on-board debuggers) by
        /// opening a connection through the driver.
        ///      
        /// \param  sn The serial number of the required DGI tool. null to use
        ///            first.
        /// \param  handle[out] A handle to an open connection to a DGI tool. Invalid
        ///            if the tool was not found.
        /// <returns cref="int">0 on success, 1 if the operating system error.
        ///            Check the format of the serial. 2 if the port was not found.
        ///            Check if the kit is connected</returns>
         int Connect(byte[] sn, out uint handle);

        /// \brief Close the connection to the physical DGI tool.
        ///        
        /// \param handle A handle to an open connection to a DGI tool. The handle is
        /// freed up for use in another similar call afterwards. handle will be
        /// invalid after return.
        ///
        /// \return 0 on success, 1 if the operating system error. 
        int Disconnect(uint handle);

        /// \brief Lists the DGI interfaces
        ///        
        /// \param handle A handle to an open connection to a DGI tool. 
        /// \param buf Buffer in which to put interfaces found. 
        /// \param len Length of the buffered provided in the buf[].
        ///
        /// \return 0 on success, 1 if the operating system error. 
        int GetInterfaces(uint handle, byte[] interfaces, out uint count);

        /// \brief Enable timestamp.
        ///
        /// This function must be called before calling an interface enable.
        /// Timestamp for all enabled interface will be activated.
        /// 
        /// \param handle A library handle..
        /// \param bufferSize Buffer size in kB to store device data. Must be the same that was used in interface enable.
        /// 
        /// \return Under not yet defined conditions non-zero will be returned.
        int EnableTimestamp(uint handle, int bufferSize);

        /// \brief Start DGI polling of connected target device.
        /// 
        /// If the communication lines are configured as inactive, this functions
        /// starts the communication. Calling this function multiple times will not
        /// cause any fault but return non-zero.
        ///
        /// \param device The communication device
        ///
        /// \returns 0 - Success, 1 - Operating system error, 2 - Function failed,
        ///            6 handle invalid
         int StartPolling(uint handle);

         /// \brief Stop DGI polling towards connected target device.
        /// 
         /// This function stops the host from requesting data from the physical DGI.
         /// This call is convenient if target is initially configured with one
         /// set of DGI communication lines configuration and a new setup will be needed,
         /// e.g. if using one ISP interface towards many kinds of devices. Calling this
         /// function multiple times will not cause any fault but return non-zero.
        ///
        /// \param device The communication device
        ///
        /// \returns 0 - Success, 1 - Operating system error, 2 - Function failed,
        ///            3 interface not enabled, 4 Timeout error, 5 interface not implemented,
        ///            6 handle invalid
         int StopPolling(uint handle);

    }
}
