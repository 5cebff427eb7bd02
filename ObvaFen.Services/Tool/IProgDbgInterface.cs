/*
 * These read-only contracts describe a tool's programming and debugging interfaces. Each named
 * interface kind extends IClockedInterface and so exposes an IClock. The JTAG kind also adds
 * daisy-chain limits and an external reset mode. A clock gives a minimum, maximum and default
 * frequency, or a list of frequencies, depending on its ClockType.
 */
using System.Collections.Generic;

namespace ObvaFen.Services.Tool
{
    /// <summary>
    /// A programming or debugging interface of a tool.
    /// </summary>
    public interface IProgDbgInterface
    {
        string Name { get; }

        /// <summary>
        /// The entries are type strings like those in ToolDeviceInterfaceType. A device interface
        /// is served when its type appears in this list.
        /// </summary>
        IEnumerable<string> InterfaceTypeList { get; }

        bool HasSettings();

        int MinimumPropertyValue { get; }

        string MinimumPropertyName { get; }
    }

    public interface IClockedInterface : IProgDbgInterface
    {
        IClock InterfaceClock { get; }
    }

    public interface IJtagInterface : IClockedInterface
    {
        IDaisychainSettings DaisyChain { get; }

        /// <summary>
        /// This is the only settable member among these interfaces. The values of
        /// JtagUseExternalReset run from 0 (Never) to 5 (USBcontrolled).
        /// </summary>
        JtagUseExternalReset ExternalReset { get; set; }
    }

    public interface IPdiInterface : IClockedInterface
    {
    }

    public interface IUpdiInterface : IClockedInterface
    {
    }

    public interface IAWireInterface : IClockedInterface
    {
    }

    public interface IIspInterface : IClockedInterface
    {
    }

    public interface ISwdInterface : IClockedInterface
    {
    }

    public enum JtagUseExternalReset
    {
        Never,
        Always,
        Selectable,
        NotUsed,
        UserConfigurable,
        USBcontrolled
    }

    public enum ClockType
    {
        Continuous,
        Discrete
    }

    /// <summary>
    /// The clock of an interface: a range, or a list of discrete frequencies.
    /// </summary>
    public interface IClock
    {
        string Name { get; }

        ClockType Type { get; }

        string Description { get; }

        string Unit { get; }

        int MaxFrequency { get; }

        int MinFrequency { get; }

        int DefaultFrequency { get; }

        IList<int> Frequencies { get; }
    }

    public interface IDaisychainSettings
    {
        int MaxDevicesBefore { get; }

        int MaxDevicesAfter { get; }

        int MaxBitsBefore { get; }

        int MaxBitsAfter { get; }

        bool DaisyChainAutoDetect { get; }
    }
}
