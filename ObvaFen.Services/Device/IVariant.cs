/*
 * Describes orderable variants, property groups, device interfaces and feature flags of a device,
 * along with the exceptions for a missing device or resource. IDevice exposes the lists,
 * HasFeature takes the flags, and a variant's speed and supply range are plain numbers.
 */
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
    /// Every member has its own bit, so the flags combine with |; for example, LastPc | OCD is 129,
    /// and None is 0.
    /// </summary>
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
        /// <summary>
        /// The message constructor passes its text to Exception, so it appears in the exception's
        /// Message.
        /// </summary>
        public DeviceNotFoundException(string message) : base(message) { }
    }

    public class ResourceNotFoundException : System.Exception
    {
    }
}
