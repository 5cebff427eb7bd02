// Stand-in for the USB driver's managed API (outside code, not served by any registry): no driver
// and no kit here. A kit is there only once a test attaches one (wdu_lib_decl.AttachDevice); each
// driver opened with WDU_Init whose match table names its vendor and product is then told of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Jungo.wdapi_dotnet
{
    public enum WD_EVENT_OPTION : uint
    {
        WD_ACKNOWLEDGE = 0x1
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_MATCH_TABLE
    {
        public ushort wVendorId;
        public ushort wProductId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_DEVICE_DESCRIPTOR
    {
        public ushort idVendor;
        public ushort idProduct;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_DEVICE
    {
        public WDU_DEVICE_DESCRIPTOR Descriptor;
        public WDU_PIPE_INFO Pipe0;
        /// <summary>
        /// The active WDU_INTERFACE.
        /// </summary>
        public IntPtr pActiveInterface;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_INTERFACE
    {
        public IntPtr pActiveAltSetting;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_INTERFACE_DESCRIPTOR
    {
        public byte bInterfaceNumber;
        public byte bNumEndpoints;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_ALTERNATE_SETTING
    {
        public WDU_INTERFACE_DESCRIPTOR Descriptor;
        /// <summary>
        /// Descriptor.bNumEndpoints WDU_PIPE_INFO entries, one after another.
        /// </summary>
        public IntPtr pPipes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WDU_PIPE_INFO
    {
        public uint dwNumber;
    }

    public delegate bool D_WDU_ATTACH_CALLBACK(IntPtr hDevice, ref WDU_DEVICE pDeviceInfo, IntPtr pUserData);
    public delegate void D_WDU_DETACH_CALLBACK(IntPtr hDevice, IntPtr pUserData);

    public struct WDU_EVENT_TABLE
    {
        public D_WDU_ATTACH_CALLBACK pfDeviceAttach;
        public D_WDU_DETACH_CALLBACK pfDeviceDetach;

        public WDU_EVENT_TABLE(D_WDU_ATTACH_CALLBACK attach, D_WDU_DETACH_CALLBACK detach)
        {
            pfDeviceAttach = attach;
            pfDeviceDetach = detach;
        }
    }

    public static class windrvr_decl
    {
        private static string driverName;

        /// <summary>
        /// The name under which the driver is opened.
        /// </summary>
        public static void WD_DriverName(string sName)
        {
            driverName = sName;
        }
    }

    public static class wdu_lib_decl
    {
        public const uint WD_STATUS_SUCCESS = 0;

        private class Driver
        {
            internal WDU_MATCH_TABLE[] Tables;
            internal WDU_EVENT_TABLE Events;
            internal readonly List<IntPtr> Accepted = new List<IntPtr>();
        }

        private static readonly object sync = new object();
        private static readonly Dictionary<IntPtr, Driver> drivers = new Dictionary<IntPtr, Driver>();
        private static readonly Dictionary<IntPtr, WDU_DEVICE> devices = new Dictionary<IntPtr, WDU_DEVICE>();
        private static readonly Dictionary<IntPtr, List<byte>> echoed = new Dictionary<IntPtr, List<byte>>();
        private static int lastHandle;

        /// <summary>
        /// The kit echoes: what is written to it is read back, in order.
        /// </summary>
        public static uint WDU_Transfer(IntPtr hDevice, uint dwPipeNum, uint fRead, uint dwOptions, byte[] pBuffer,
            uint dwBufferSize, ref uint pdwBytesTransferred, byte[] pSetupPacket, uint dwTimeout)
        {
            lock (sync)
            {
                if (!devices.ContainsKey(hDevice))
                    return 0x2000000F;
                List<byte> data;
                if (!echoed.TryGetValue(hDevice, out data))
                    echoed[hDevice] = data = new List<byte>();
                if (fRead == 0)
                {
                    data.AddRange(pBuffer.Take((int)dwBufferSize));
                    pdwBytesTransferred = dwBufferSize;
                }
                else
                {
                    pdwBytesTransferred = (uint)Math.Min(dwBufferSize, data.Count);
                    data.CopyTo(0, pBuffer, 0, (int)pdwBytesTransferred);
                    data.RemoveRange(0, (int)pdwBytesTransferred);
                }
            }
            return WD_STATUS_SUCCESS;
        }

        /// <summary>
        /// Opens a driver; the kits already attached that match are offered to it at once.
        /// </summary>
        public static uint WDU_Init(ref IntPtr phDriver, WDU_MATCH_TABLE[] pMatchTables, uint dwNumMatchTables,
            ref WDU_EVENT_TABLE pEventTable, string sLicense, uint dwOptions)
        {
            var driver = new Driver { Tables = pMatchTables.Take((int)dwNumMatchTables).ToArray(), Events = pEventTable };
            KeyValuePair<IntPtr, WDU_DEVICE>[] present;
            lock (sync)
            {
                phDriver = new IntPtr(++lastHandle);
                drivers[phDriver] = driver;
                present = devices.ToArray();
            }
            foreach (var device in present)
                Offer(driver, device.Key, device.Value);
            return WD_STATUS_SUCCESS;
        }

        public static void WDU_Uninit(IntPtr hDriver)
        {
            lock (sync)
                drivers.Remove(hDriver);
        }

        /// <summary>
        /// A kit is plugged in (a test's own call). Returns its device handle.
        /// </summary>
        public static IntPtr AttachDevice(WDU_DEVICE device)
        {
            IntPtr hDevice;
            Driver[] open;
            lock (sync)
            {
                hDevice = new IntPtr(++lastHandle);
                devices[hDevice] = device;
                open = drivers.Values.ToArray();
            }
            foreach (var driver in open)
                Offer(driver, hDevice, device);
            return hDevice;
        }

        /// <summary>
        /// The kit is unplugged: each driver that took it is told.
        /// </summary>
        public static void DetachDevice(IntPtr hDevice)
        {
            Driver[] open;
            lock (sync)
            {
                devices.Remove(hDevice);
                echoed.Remove(hDevice);
                open = drivers.Values.Where(d => d.Accepted.Remove(hDevice)).ToArray();
            }
            foreach (var driver in open)
                driver.Events.pfDeviceDetach(hDevice, IntPtr.Zero);
        }

        private static void Offer(Driver driver, IntPtr hDevice, WDU_DEVICE device)
        {
            if (!driver.Tables.Any(t => t.wVendorId == device.Descriptor.idVendor && t.wProductId == device.Descriptor.idProduct))
                return;
            if (driver.Events.pfDeviceAttach(hDevice, ref device, IntPtr.Zero))
            {
                lock (sync)
                    driver.Accepted.Add(hDevice);
            }
        }
    }
}
