/*
 * Maps native Jungo USB result codes to this library's small set of status codes.
 * JungoErrorToStatusCode first tests the two top bits of the code. If either bit is set, the
 * result is HOST_CONTROLLER_ERROR and the table is not consulted. Otherwise the code is looked up
 * in JungoErrorToStatusCodeTable.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
    public class LibJungoUSBStatusCodes
    {
        public const int NOT_SET = 0;
        public const int SUCCESS = 1;
        public const int USB_INTERNAL_ERROR = 2;
        public const int ZERO_PACKET_SIZE = 3;
        public const int INSUFFICIENT_RESOURCES = 4;
        public const int DEVICE_NOT_FOUND = 5;
        public const int TIME_OUT = 6;
        public const int TRY_AGAIN = 7;
        public const int DRIVER_NOT_FOUND = 8;
        public const int OPERATION_FAILED = 9;
        public const int HOST_CONTROLLER_ERROR = 10;

        /// <summary>
        /// Most listed codes collapse to USB_INTERNAL_ERROR, and a few map to specific statuses;
        /// for example, 0x20000015 maps to TIME_OUT and both 0x2000001E and 0x20000023 map to
        /// DRIVER_NOT_FOUND.
        /// </summary>
        public static readonly Dictionary<Int64, int> JungoErrorToStatusCodeTable = new Dictionary<Int64, int>()
        {
            { 0x00000000, SUCCESS },
            { -1, USB_INTERNAL_ERROR },
            { 0x20000000, USB_INTERNAL_ERROR },
            { 0x20000001, USB_INTERNAL_ERROR },
            { 0x20000002, USB_INTERNAL_ERROR },
            { 0x20000003, USB_INTERNAL_ERROR },
            { 0x20000004, ZERO_PACKET_SIZE },
            { 0x20000005, INSUFFICIENT_RESOURCES },
            { 0x20000006, USB_INTERNAL_ERROR },
            { 0x20000007, USB_INTERNAL_ERROR },
            { 0x20000008, USB_INTERNAL_ERROR },
            { 0x20000009, USB_INTERNAL_ERROR },
            { 0x2000000A, USB_INTERNAL_ERROR },
            { 0x2000000B, USB_INTERNAL_ERROR },
            { 0x2000000C, USB_INTERNAL_ERROR },
            { 0x2000000D, USB_INTERNAL_ERROR },
            { 0x2000000E, USB_INTERNAL_ERROR },
            { 0x2000000F, DEVICE_NOT_FOUND },
            { 0x20000010, USB_INTERNAL_ERROR },
            { 0x20000011, USB_INTERNAL_ERROR },
            { 0x20000012, USB_INTERNAL_ERROR },
            { 0x20000013, USB_INTERNAL_ERROR },
            { 0x20000014, USB_INTERNAL_ERROR },
            { 0x20000015, TIME_OUT },
            { 0x20000016, USB_INTERNAL_ERROR },
            { 0x20000017, USB_INTERNAL_ERROR },
            { 0x20000018, USB_INTERNAL_ERROR },
            { 0x20000019, USB_INTERNAL_ERROR },
            { 0x2000001A, USB_INTERNAL_ERROR },
            { 0x2000001B, USB_INTERNAL_ERROR },
            { 0x2000001C, USB_INTERNAL_ERROR },
            { 0x2000001D, TRY_AGAIN },
            { 0x2000001E, DRIVER_NOT_FOUND },
            { 0x2000001F, USB_INTERNAL_ERROR },
            { 0x20000020, OPERATION_FAILED },
            { 0x20000021, USB_INTERNAL_ERROR },
            { 0x20000022, USB_INTERNAL_ERROR },
            { 0x20000023, DRIVER_NOT_FOUND },
        };

        public static int JungoErrorToStatusCode(UInt32 jungoErrorCode)
        {
            int result = NOT_SET;

            //The HOST_CONTROLLER return code are handled differently.
            //To accomodate that, all HOST_CONTROLLER codes will be mapped to HOST_CONTROLLER_ERROR

            if ((jungoErrorCode & 0xC0000000) > 0)
            {
                // Example: 0x80000001 has bit 31 set, so (code & 0xC0000000) is nonzero and the
                // result is HOST_CONTROLLER_ERROR, whatever the table holds.
                result = LibJungoUSBStatusCodes.HOST_CONTROLLER_ERROR;
            }
            else if ((jungoErrorCode & 0x40000000) == 0 && (jungoErrorCode & 0x80000000) == 0)
            {
                // 0x20000004 has neither top bit set and finds ZERO_PACKET_SIZE. On a miss,
                // TryGetValue writes default(int), which equals NOT_SET, so an unlisted code such
                // as 0x20000024 yields NOT_SET (0).
                LibJungoUSBStatusCodes.JungoErrorToStatusCodeTable.TryGetValue(jungoErrorCode, out result);
            }

            return result;
        }
    }
}
