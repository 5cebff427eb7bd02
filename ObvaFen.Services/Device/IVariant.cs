using System.Collections.Generic;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// An orderable form of a device.
    /// </summary>
    public interface IVariant
    {
        string OrderCode { get; }
        int SpeedMax { get; }
        float VccMin { get; }
        float VccMax { get; }
    }

    public interface IPropertyGroup
    {
        string Name { get; }
        IList<IProperty> Properties { get; }
    }

    public interface IProperty
    {
        string Name { get; }
        string Value { get; }
    }

    /// <summary>
    /// A programming or debug interface of a device.
    /// </summary>
    public interface IToolDeviceInterface
    {
        string Name { get; }
        string Type { get; }
    }

    public interface IPartFileInfo
    {
    }

    /// <summary>
    /// The interface type names a device description may give.
    /// </summary>
    public static class ToolDeviceInterfaceType
    {
        public const string None = "";
        public const string Isp = "isp";
        public const string Hvpp = "hvpp";
        public const string Hvsp = "hvsp";
        public const string Pdi = "pdi";
        public const string Updi = "updi";
        public const string JtagMega = "megajtag";
        public const string JtagXmega = "xmegajtag";
        public const string JtagAvr32 = "avr32jtag";
        public const string JtagCortex = "cortexjtag";
        public const string AWire = "awire";
        public const string DebugWire = "debugwire";
        public const string Tpi = "tpi";
        public const string Swd = "swd";
        public const string UsbSerial = "usbserial";
        public const string Serial = "serial";
    }

    [System.Flags]
    public enum FeatureTypes
    {
        None = 0,
        LastPc = 1,
        ProgFlashControl = 2,
        PrecisionSWBreakpoint = 4,
        WarmResetDebug = 8,
        GprReadFromDebugEnviroment = 16,
        SecurityBit = 32,
        FlashPageInformation = 64,
        OCD = 128
    }

    public enum DeviceFamilyType
    {
    }

    public class DeviceNotFoundException : System.Exception
    {
        public DeviceNotFoundException() { }
        public DeviceNotFoundException(string message) : base(message) { }
    }

    public class ResourceNotFoundException : System.Exception
    {
    }
}
