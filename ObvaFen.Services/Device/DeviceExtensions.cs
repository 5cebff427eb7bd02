using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services.Pack;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// Device lookups shared by the editors and debugger views.
    /// </summary>
    public static class DeviceExtensions
    {
        /// <summary>
        /// The help keyword "device.register" when the token names a register of the device,
        /// otherwise empty.
        /// </summary>
        public static string GetHelpKeywordString(IDevice device, string token)
        {
            if (device == null || string.IsNullOrWhiteSpace(token))
                return string.Empty;
            token = token.Trim();
            bool isRegister = AllRegisters(device).Any(r => string.Equals(r.Name, token, StringComparison.OrdinalIgnoreCase));
            return isRegister ? device.Name + "." + token : string.Empty;
        }

        /// <summary>
        /// The pack entry of the named device, matched ignoring case; null when no pack has it.
        /// </summary>
        public static PackDeviceInfo GetPackDeviceInfo(this IDeviceManager deviceManager, string deviceName)
        {
            return deviceManager.Devices.FirstOrDefault(d => string.Equals(d.Name, deviceName, StringComparison.OrdinalIgnoreCase));
        }

        internal static IEnumerable<IRegister> AllRegisters(IDevice device)
        {
            return device.Peripherals.SelectMany(p => p.RegisterGroups).SelectMany(AllRegisters);
        }

        private static IEnumerable<IRegister> AllRegisters(IRegisterGroup group)
        {
            return group.Registers.Concat(group.RegisterGroups.SelectMany(AllRegisters));
        }
    }

    /// <summary>
    /// A core register of an AVR device with the names of its bits, e.g. SREG.
    /// </summary>
    public class AvrStoredRegister
    {
        public string Name { get; internal set; }
        public IList<string> StoredRegBitfield { get; internal set; }
    }

    public static class AvrDeviceProxy
    {
        /// <summary>
        /// The named register of the device with its bitfield names; no bits when the device has none.
        /// </summary>
        public static AvrStoredRegister GetStoredRegister(IDevice device, string registerName)
        {
            IRegister register = FindRegister(device, registerName);
            return new AvrStoredRegister
            {
                Name = registerName,
                StoredRegBitfield = register == null ? new List<string>() : register.Bitfields.Select(b => b.Name).ToList()
            };
        }

        public static uint GetStoredRegisterBitMask(IDevice device, string registerName, string bitName)
        {
            IRegister register = FindRegister(device, registerName);
            IBitfield bit = register == null ? null : register.Bitfields.FirstOrDefault(b => b.Name == bitName);
            return bit == null ? 0u : bit.Mask;
        }

        private static IRegister FindRegister(IDevice device, string registerName)
        {
            return device == null ? null : DeviceExtensions.AllRegisters(device).FirstOrDefault(r => r.Name == registerName);
        }
    }
}
