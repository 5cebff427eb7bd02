using System.Collections.Generic;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// An address space of a device and the memory segments in it.
    /// </summary>
    public interface IAddressSpace
    {
        string Name { get; }
        string Id { get; }
        ulong Start { get; }
        ulong Size { get; }
        IList<IMemorySegment> MemorySegments { get; }
        bool IsLittleEndian { get; }
    }

    /// <summary>
    /// A part of an address space: flash, ram, eeprom, fuses...
    /// </summary>
    public interface IMemorySegment
    {
        ulong Start { get; }
        ulong Size { get; }
        ulong EndAddress { get; }
        ulong MirrorMask { get; }
        string Name { get; }
        string Type { get; }
        int PageSize { get; }
        bool IsExternal { get; }

        bool OverlapsWith(IMemorySegment other);
        bool IsImmediatelyNextTo(IMemorySegment other);
    }
}
