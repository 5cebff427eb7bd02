/*
 * Declares P/Invoke entry points into hid.dll and the two structures they fill. HidD_GetAttributes
 * fills HIDD_ATTRIBUTES directly from an open device handle. Capabilities take three calls in
 * order: HidD_GetPreparsedData, then HidP_GetCaps on the returned pointer, then
 * HidD_FreePreparsedData to release it. SetLastError is set on every import so
 * Marshal.GetLastWin32Error gives the Windows error after a failed call.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    using DBT = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.DBT;

    public class HID
    {
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_FlushQueue(SafeFileHandle hidHandle);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        /// <summary>
        /// The Size field of Attributes must be set to the structure's size before this call.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HIDD_ATTRIBUTES Attributes);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern void HidD_GetHidGuid(ref Guid HidGuid);

        /// <summary>
        /// The pointer returned here belongs to the caller and must be passed to
        /// HidD_FreePreparsedData once HidP_GetCaps has used it.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, ref IntPtr PreparsedData);

        /// <summary>
        /// Returns a status code rather than a bool, so success is checked against that code, not
        /// against true.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern int HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS Capabilities);

        /// <summary>
        /// The string functions write UTF-16 text into the caller's byte buffer, and BufferLength
        /// is given in bytes.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetSerialNumberString(SafeFileHandle HidDeviceObject, byte[] lpBuffer, int BufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetManufacturerString(SafeFileHandle HidDeviceObject, byte[] lpBuffer, int BufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetProductString(SafeFileHandle HidDeviceObject, byte[] lpBuffer, int BufferLength);

        public struct HIDD_ATTRIBUTES
        {
            public int Size;
            public short VendorID;
            public short ProductID;
            public short VersionNumber;
        }

        public struct HIDP_CAPS
        {
            public short Usage;
            public short UsagePage;
            /// <summary>
            /// Report lengths include the leading report ID byte, which is why HidKit accepts one
            /// byte less of payload than OutputReportByteLength.
            /// </summary>
            public short InputReportByteLength;
            public short OutputReportByteLength;
            public short FeatureReportByteLength;
            /// <summary>
            /// Reserved is marshaled inline as 17 shorts so the fields after it line up with the
            /// native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public short[] Reserved;
            public short NumberLinkCollectionNodes;
            public short NumberInputButtonCaps;
            public short NumberInputValueCaps;
            public short NumberInputDataIndices;
            public short NumberOutputButtonCaps;
            public short NumberOutputValueCaps;
            public short NumberOutputDataIndices;
            public short NumberFeatureButtonCaps;
            public short NumberFeatureValueCaps;
            public short NumberFeatureDataIndices;
        }
    }
}
