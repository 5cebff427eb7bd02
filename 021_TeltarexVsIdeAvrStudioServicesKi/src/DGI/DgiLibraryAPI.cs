using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// Entry points of the native DGI library.
    /// </summary>
    internal static class DgiLibraryAPI
    {
        private const string DllName = "atdgi.dll";

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void DeviceStatusChangedCallBack(string boardName, string boardSerial, bool connected);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Initialize(ref uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnInitialize(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterForDeviceStatusChangeNotifications(uint handle, DeviceStatusChangedCallBack callBack);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnRegisterForDeviceStatusChangeNotifications(uint handle, DeviceStatusChangedCallBack callBack);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int is_mbed_kit(byte[] sn);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int set_mode(byte[] sn, int nmbed);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int connect(byte[] sn, out uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int disconnect(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int interface_list(uint handle, byte[] interfaces, out uint count);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int enable_timestamp(uint handle, int bufferSize);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int start_polling(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int stop_polling(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int clear_buffer(uint handle, uint interfaceId);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int enable_spi(uint handle, int bufferSize, byte charLength, byte mode, bool forceSync, bool timestamp);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int enable_twi(uint handle, int bufferSize, uint speed, byte address, bool timestamp);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int enable_usart(uint handle, int bufferSize, uint baudRate, byte charLength, byte parity, byte stopBits, byte syncMode, bool timestamp);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int disable_spi(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int disable_twi(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int disable_usart(uint handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int poll_spi(uint handle, byte[] data, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int poll_twi(uint handle, byte[] data, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int poll_usart(uint handle, byte[] data, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int poll_time_spi(uint handle, byte[] data, ulong[] timestamps, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int poll_time_twi(uint handle, byte[] data, ulong[] timestamps, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int poll_time_usart(uint handle, byte[] data, ulong[] timestamps, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int send_spi(uint handle, byte[] data, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int send_twi(uint handle, byte[] data, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int send_usart(uint handle, byte[] data, ref int size);
    }
}
