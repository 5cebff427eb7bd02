using System.Collections.Generic;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// The signatures read from a device, by kind.
    /// </summary>
    public class DeviceSignatures : Dictionary<DeviceSignatures.SignatureTypes, uint>
    {
        public enum SignatureTypes
        {
            Signature,
            JtagId
        }

        public static string GetDisplayName(SignatureTypes type)
        {
            return type == SignatureTypes.JtagId ? "JTAG ID" : "Device signature";
        }

        /// <summary>
        /// The display name of the first signature held, or the fallback when none is.
        /// </summary>
        public string GetDisplayName(string fallback)
        {
            foreach (var pair in this)
                return GetDisplayName(pair.Key);
            return fallback;
        }

        public string FormatSignature(SignatureTypes type)
        {
            uint value;
            return TryGetValue(type, out value) ? string.Format("0x{0:X}", value) : string.Empty;
        }

        public string FormatSignature(string fallback)
        {
            foreach (var pair in this)
                return FormatSignature(pair.Key);
            return fallback;
        }

        /// <summary>
        /// True when every signature held matches the device.
        /// </summary>
        public bool MatchesDevice(IDevice device)
        {
            foreach (var pair in this)
            {
                bool match = pair.Key == SignatureTypes.JtagId ? device.MatchesJtagId(pair.Value) : device.Signature == pair.Value;
                if (!match)
                    return false;
            }
            return true;
        }
    }
}
