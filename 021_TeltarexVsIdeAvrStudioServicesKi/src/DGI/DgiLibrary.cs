/*
 * Adapts IDgiLibrary onto the static DgiLibraryAPI calls. Arguments and results pass through
 * unchanged, except in is_mbed_kit, which turns the integer reply into a bool.
 */
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// API wrapper for DgiLibrary
    /// </summary>
    internal class DgiLibrary : IDgiLibrary
    {
        public bool is_mbed_kit(byte[] serial_number)
        {
            // Only a reply of exactly 1 yields true; 0 or any other code gives false.
            bool response = DgiLibraryAPI.is_mbed_kit(serial_number) == 1;
            return response;
        }

        public int set_mode(byte[] sn, int nmbed)
        {
            int result = DgiLibraryAPI.set_mode(sn,nmbed);
            return result;
        }

        /// <summary>
        /// handle is filled by the library call and, per the interface docs, is only meaningful
        /// when the returned code shows success.
        /// </summary>
        public int Connect(byte[] sn, out uint  handle)
        {
            return DgiLibraryAPI.connect(sn, out handle);
        }

        public int Disconnect(uint handle)
        {
            return DgiLibraryAPI.disconnect(handle);
        }

        public int GetInterfaces(uint handle, byte[] interfaces, out uint count)
        {
            return DgiLibraryAPI.interface_list(handle,interfaces, out count);
        }

        public int EnableTimestamp(uint handle, int bufferSize)
        {
            return DgiLibraryAPI.enable_timestamp(handle,bufferSize);
        }

        public int StartPolling(uint handle)
        {
            return DgiLibraryAPI.start_polling(handle);
        }

        public int StopPolling(uint handle)
        {
            return DgiLibraryAPI.stop_polling(handle);
        }
    }
}
