/*
 * Declares Windows device-change constants and the DEV_BROADCAST structure layouts used to read
 * WM_DEVICECHANGE notifications through interop.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures
{
    public static class DBT
    {
        public const Int32 WM_DEVICECHANGE = 0x219;
        public const Int32 DBT_DEVICEARRIVAL = 0x8000;
        public const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const Int32 DBT_DEVTYP_DEVICEINTERFACE = 5;

        /// <summary>
        /// Sequential layout keeps the fields in declaration order so the class can be marshaled to
        /// and from the native header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_HDR
        {
            public Int32 dbch_size;
            public Int32 dbch_devicetype;
            public Int32 dbch_reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_DEVICEINTERFACE
        {
            public Int32 dbcc_size;
            public Int32 dbcc_devicetype;
            public Int32 dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// Declares only one 16-bit slot at the start of the name, so any further characters of
            /// a longer name lie outside this layout.
            /// </summary>
            public Int16 dbcc_name;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class DEV_BROADCAST_DEVICEINTERFACE_1
        {
            public Int32 dbcc_size;
            public Int32 dbcc_devicetype;
            public Int32 dbcc_reserved;
            /// <summary>
            /// The fixed-size arrays let the marshaler copy the GUID as 16 raw bytes and up to 255
            /// name characters inline, with CharSet.Auto choosing the character width.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            public byte[] dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public char[] dbcc_name;
        }
    }
}
