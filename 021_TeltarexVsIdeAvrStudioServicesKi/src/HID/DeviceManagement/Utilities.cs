using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures;
using Microsoft.Win32.SafeHandles;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement
{
    using HID = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.HID;

    internal static class Utilities
    {
        /// <summary>
        /// The service is read once, when the type is first used.
        /// </summary>
        private static readonly IStatusReportService StatusService = ATServiceProvider.StatusService;

        /// <summary>
        ///     Gets all attached HID deice information
        /// </summary>
        /// <returns>List of attached HID devices</returns>
        public static List<HIDKitInfo> GetAllAttachedHidKitInfos()
        {
            Guid hidClass = Guid.Empty;
            HID.HidD_GetHidGuid(ref hidClass);

            var collectedHidKitInfos = new List<HIDKitInfo>();
            // Only devices present when the call runs are listed.
            List<string> hidDevicePaths = GetAllAttachedHidDevicePaths();
            if (hidDevicePaths.Any())
            {
                // TakeWhile stops at the first blank path, so later paths are ignored. Devices
                // whose info cannot be read give null and are dropped.
                collectedHidKitInfos.AddRange(hidDevicePaths.TakeWhile(s => !String.IsNullOrWhiteSpace(s)).Select(GetHidKitInfo).Where(hidKitInfo => hidKitInfo != null));
            }
            return collectedHidKitInfos;
        }

        /// <summary>
        ///     Get HIDKitInfo object which holds required information of detected HID device.
        /// </summary>
        /// <param name="lparam">Device interface event parameters</param>
        /// <returns>HIDKitInfo object</returns>
        public static HIDKitInfo GetHidKitInfo(IntPtr lparam)
        {
            Guid hidClass = Guid.Empty;
            HID.HidD_GetHidGuid(ref hidClass);

            HIDKitInfo returnHidKitInfo = null;
            // This is null for notifications that are not device-interface events.
            string newHidDevicePath = GetDevicePath(lparam);
            List<string> hidDevicePaths = GetAllAttachedHidDevicePaths();
            if (hidDevicePaths.Any() && !String.IsNullOrWhiteSpace(newHidDevicePath))
            {
                // The path from the notification is compared without regard to case. A match is
                // required, so a device that has already gone away returns null.
                if (hidDevicePaths.TakeWhile(d => !String.IsNullOrWhiteSpace(d)).Any(s => String.Equals(newHidDevicePath, s, StringComparison.OrdinalIgnoreCase)))
                {
                    returnHidKitInfo = GetHidKitInfo(newHidDevicePath);
                }
            }
            return returnHidKitInfo;
        }

        /// <summary>
        ///     Gets all attached HID device paths
        /// </summary>
        /// <returns>List of attached device paths</returns>
        private static List<string> GetAllAttachedHidDevicePaths()
        {
            var returnedDevicePaths = new List<string>();
            int requiredSize = 0;
            IntPtr deviceInterfaceDetailDataPtr = IntPtr.Zero;
            IntPtr hidInformationSet = IntPtr.Zero;
            var deviceInterfaceData = new SetupAPI.SP_DEVICE_INTERFACE_DATA();

            try
            {
                int enumeratingIndex = 0;
                Guid hidClass = Guid.Empty;
                HID.HidD_GetHidGuid(ref hidClass);
                // DIGCF_PRESENT limits the set to devices connected now.
                hidInformationSet = SetupAPI.SetupDiGetClassDevs(ref hidClass, IntPtr.Zero, IntPtr.Zero, SetupAPI.DIGCF_PRESENT | SetupAPI.DIGCF_DEVICEINTERFACE);
                deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);


                // The loop ends only when SetupDiEnumDeviceInterfaces returns false.
                while (true)
                {

                    // A true result means an interface was returned at this index.
                    bool enumerateFailure = SetupAPI.SetupDiEnumDeviceInterfaces(hidInformationSet, IntPtr.Zero, ref hidClass, enumeratingIndex, ref deviceInterfaceData);
                    if (enumerateFailure)
                    {
                        // This first call passes no buffer. It only fills requiredSize with the
                        // size the detail data needs.
                        SetupAPI.SetupDiGetDeviceInterfaceDetail(hidInformationSet, ref deviceInterfaceData, IntPtr.Zero, 0, ref requiredSize, IntPtr.Zero);
                        
                        deviceInterfaceDetailDataPtr = Marshal.AllocHGlobal(requiredSize);

                        // cbSize must be the size of the fixed part of
                        // SP_DEVICE_INTERFACE_DETAIL_DATA. That is 4 plus one character on 32-bit
                        // builds, and 8 on 64-bit builds for alignment.
                        Marshal.WriteInt32(deviceInterfaceDetailDataPtr, IntPtr.Size == 4 ? (4 + Marshal.SystemDefaultCharSize) : 8);

                        enumerateFailure = SetupAPI.SetupDiGetDeviceInterfaceDetail(hidInformationSet, ref deviceInterfaceData, deviceInterfaceDetailDataPtr, requiredSize,ref requiredSize,IntPtr.Zero);

                        if (enumerateFailure)
                        {
                            // The device path starts right after the 4-byte cbSize field.
                            var pDevicePath = new IntPtr((deviceInterfaceDetailDataPtr.ToInt64()) + 4);
                            string s_DevicePath = Marshal.PtrToStringAuto(pDevicePath);
                            returnedDevicePaths.Add(s_DevicePath);
                        }
                        else
                        {
                            // A device whose detail cannot be read is skipped, and enumeration
                            // continues with the next index.
                            var status = new Status(1000, StatusSeverity.Warning, "Failed to get info. HID device iteration skipped one device.");
                            StatusService.ReportStatus(status);
                        }

                        if (deviceInterfaceDetailDataPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(deviceInterfaceDetailDataPtr);
                            // The pointer is reset so the finally block does not free it a second
                            // time.
                            deviceInterfaceDetailDataPtr = IntPtr.Zero;
                        }
                    }
                    else
                    {
                        int lastWin32Error = Marshal.GetLastWin32Error();

                        // ERROR_NO_MORE_ITEMS implies enumeration stop.
                        if (lastWin32Error != Win32Error.ERROR_NO_MORE_ITEMS)
                        {
                            var status = new Status(1000, StatusSeverity.Warning, "Failed to get info. Stopping HID device iteration.");
                            StatusService.ReportStatus(status);
                        }

                        break;
                    }
                    enumeratingIndex++;

                } //while

            }
            finally
            {
                if (deviceInterfaceDetailDataPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(deviceInterfaceDetailDataPtr);
                }

                if(hidInformationSet!= IntPtr.Zero)
                {
                    SetupAPI.SetupDiDestroyDeviceInfoList(hidInformationSet);
                }
            }

            return returnedDevicePaths;
        }

        /// <summary>
        ///     Gets the device path from the device interface event parameters
        /// </summary>
        /// <param name="lparam">device interface event parameters</param>
        /// <returns>HID devicepath</returns>
        public static string GetDevicePath(IntPtr lparam)
        {
            string devicePath = null;
            var devBroadcastHeader = new DBT.DEV_BROADCAST_HDR();

            /*
             * The lparam is a pointer to a DEV_BROADCAST_HDR structure. For a device interface notification,lparam can be cast as a 
             * pointer to DEV_BROADCAST_DEVICEINTERFACE. When dbch_devicetype is DBT_DEVTYP_DEVICEINTERFACE, the structure includes 
             * dbcc_name, a null-terminated string that specifies the device path. 
                    
             * To access the dbcc_name member, increase the value of lparam by the size of DEV_BROADCAST_HDR, or use the offsetof function.
              * The dbcc_name string buffer has a default size of 1. To access the whole string, increase the structure size either by using 
              * an alternate structure definition that contains a large enough buffer, or by allocating memory for the structure.
              */

            Marshal.PtrToStructure(lparam, devBroadcastHeader);

            if (devBroadcastHeader.dbch_devicetype == DBT.DBT_DEVTYP_DEVICEINTERFACE)
            {
                var devBroadcastDeviceInterface = new DBT.DEV_BROADCAST_DEVICEINTERFACE_1();
                // dbcc_name holds UTF-16 characters, two bytes each, after the header fields. For
                // example, a dbch_size of 132 gives (132 - 32) / 2 = 50 characters.
                int deviceNameSize = Convert.ToInt32((devBroadcastHeader.dbch_size - 32) / 2); // Added 32 byte for offset of dbcc_name in  structure.
                // One extra character leaves room for the terminator, which is not copied into the
                // string.
                devBroadcastDeviceInterface.dbcc_name = new char[deviceNameSize + 1];

                Marshal.PtrToStructure(lparam, devBroadcastDeviceInterface);
                devicePath = new string(devBroadcastDeviceInterface.dbcc_name, 0, deviceNameSize);
            }
            return devicePath;
        }

        /// <summary>
        ///     Gets the HIDkitInfo object which holds required information of detected HID device.
        /// </summary>
        /// <param name="devicePath">Device path</param>
        /// <returns>HIDKitInfo object</returns>
        private static HIDKitInfo GetHidKitInfo(String devicePath)
        {
            HIDKitInfo returnHidKitInfo = null;
            // Zero desired access is enough for the HidD_ queries below, so no read or write
            // rights are needed.
            SafeFileHandle hidHandle = Kernel32.CreateFile(devicePath, 0, Kernel32.FILE_SHARE_READ | Kernel32.FILE_SHARE_WRITE, IntPtr.Zero, Kernel32.OPEN_EXISTING, 0, 0);

            if (!hidHandle.IsInvalid)
            {
                var attributes = new HID.HIDD_ATTRIBUTES();
                attributes.Size = Marshal.SizeOf(attributes);

                bool success = HID.HidD_GetAttributes(hidHandle, ref attributes);
                // If the attributes cannot be read, the method returns null and the device is left
                // out.
                if (success)
                {
                    HID.HIDP_CAPS hidCapability = GetDeviceCapabilities(hidHandle);
                    string serialNumber = GetSerialNumber(hidHandle);
                    string productName = GetProductString(hidHandle);
                    string manufactureName = GetManufacturerString(hidHandle);

                    returnHidKitInfo = new HIDKitInfo(devicePath, attributes.VendorID, attributes.ProductID, attributes.VersionNumber, serialNumber, manufactureName, productName, hidCapability);
                }

                hidHandle.Close();
            }

            return returnHidKitInfo;
        }

        /// <summary>
        ///     Get unique hardware code assigned to the device, this is encoded in raw bytes as Unicode.
        /// </summary>
        /// <param name="hidHandle">Handle</param>
        /// <returns>Serial number of the device</returns>
        public static string GetSerialNumber(SafeFileHandle hidHandle)
        {
            // 128 bytes hold up to 64 UTF-16 characters, including padding nulls.
            var serialNumberBuffer = new byte[128];
            bool success = HID.HidD_GetSerialNumberString(hidHandle, serialNumberBuffer, serialNumberBuffer.Length);
            if (!success)
            {
                // When the device has no serial string or the call fails, the result is an empty
                // string, not null.
                return String.Empty;
            }

            // TrimEnd to remove unnecessary padding
            string serialNumber = System.Text.Encoding.Unicode.GetString(serialNumberBuffer).TrimEnd('\0');
            return serialNumber;
        }

        /// <summary>
        ///     Get manufacturer string for the device, this is encoded in raw bytes as Unicode.
        /// </summary>
        /// <param name="hidHandle">Handle</param>
        /// <returns>Manufacturer sting</returns>
        public static string GetManufacturerString(SafeFileHandle hidHandle)
        {
            var manufacturerStringBuffer = new byte[128];
            bool success = HID.HidD_GetManufacturerString(hidHandle, manufacturerStringBuffer, manufacturerStringBuffer.Length);
            if (!success)
            {
                return String.Empty;
            }

            return System.Text.Encoding.Unicode.GetString(manufacturerStringBuffer).TrimEnd('\0');
        }

        /// <summary>
        ///     Get product string for the device, this is encoded in raw bytes as Unicode.
        /// </summary>
        /// <param name="hidHandle">Handle</param>
        /// <returns>Product string</returns>
        public static string GetProductString(SafeFileHandle hidHandle)
        {
            var productStringBuffer = new byte[128];
            bool success = HID.HidD_GetProductString(hidHandle, productStringBuffer, productStringBuffer.Length);
            if (!success)
            {
                return String.Empty;
            }

            return System.Text.Encoding.Unicode.GetString(productStringBuffer).TrimEnd('\0');
        }

        /// <summary>
        ///     Get capabilities of the device.
        /// </summary>
        /// <param name="hidHandle">Handle</param>
        /// <returns>Capabilities of the HID device.</returns>
        public static HID.HIDP_CAPS GetDeviceCapabilities(SafeFileHandle hidHandle)
        {
            IntPtr localHidHandle = IntPtr.Zero;
            bool success = false;
            var capabilities = new HID.HIDP_CAPS();
            try
            {

                success = HID.HidD_GetPreparsedData(hidHandle, ref localHidHandle);
                if (success)
                {
                    int result = HID.HidP_GetCaps(localHidHandle, ref capabilities);
                    // HidP_GetCaps returns zero on failure, so only non-zero counts as success.
                    if (result == 0) //failure condition
                        success = false;
                }
            }
            finally
            {
                // The preparsed data is freed even when GetCaps fails, before the exception is
                // thrown.
                if (localHidHandle != IntPtr.Zero)
                {
                    HID.HidD_FreePreparsedData(localHidHandle);
                }
            }

            if (!success)
            {
                IStatus status = new Status(1000, StatusSeverity.Error, "GetDeviceCapabilities Failed");
                throw new CoreException(status);
            }
            return capabilities;
        }
    }
}
