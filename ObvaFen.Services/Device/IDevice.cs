/*
 * Describes one device as the device service returns it: its identity, its signature, lists of
 * variants, interfaces, property groups, address spaces and peripherals, and queries keyed by type
 * strings. The register lookups in DeviceExtensions walk Peripherals down through the nested
 * register groups.
 */
using System.Collections.Generic;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// A device as read from its description file: memories, peripherals, interfaces and variants.
    /// </summary>
    public interface IDevice
    {
        string Name { get; }
        string Architecture { get; }
        string Family { get; }
        string Series { get; }
        /// <summary>
        /// DeviceSignatures.MatchesDevice compares a read signature with this value for equality.
        /// </summary>
        uint Signature { get; }
        IList<IVariant> Variants { get; }
        IList<IToolDeviceInterface> Interfaces { get; }
        IList<IPropertyGroup> PropertyGroups { get; }
        IList<IAddressSpace> AddressSpaces { get; }
        IList<IPeripheral> Peripherals { get; }

        bool ContainsMemory(string memoryType);
        bool HasRegister(string registerType);
        bool HasFeature(FeatureTypes featureTypes);
        /// <summary>
        /// DeviceSignatures.MatchesDevice calls this for JTAG ID entries instead of comparing them
        /// with Signature.
        /// </summary>
        bool MatchesJtagId(uint matchJtagId);
        ulong GetMemorySize(string memoryType);
        IAddressSpace GetAddressSpace(string addressSpaceType);
        IList<IMemorySegment> GetAddressSpaceSegmentsMerged(string addressSpaceType, string memorySegmentType);
        IList<IRegisterGroup> GetFuses();
        IList<IRegisterGroup> GetRegister(string registerType);
    }
}
