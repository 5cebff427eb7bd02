using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Memory interface class - defines a part of a device physical memory
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class AddressSpace : IAddressSpace
    {
        /// <summary>
        /// public constructor
        /// </summary>
        /// <param name="memoryType">memory type</param>
        /// <param name="memorySegments">memory segments</param>
        public AddressSpace(string memoryType, IList<IMemorySegment> memorySegments)
        {
            // Size and Start stay 0 and IsLittleEndian stays false with this constructor, unlike
            // the parameterless one.
            Id = memoryType;
            MemorySegments = memorySegments;
        }

        public AddressSpace()
        {
            // Offsets default to little-endian unless a reader sets otherwise.
            IsLittleEndian = true;
        }

        /// <summary>
        /// Address space name.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Address space id.
        /// Same as memory type
        /// </summary>
        public string Id { get; internal set; }
        /// <summary>
        /// Address space size.
        /// </summary>
        public ulong Size { get; internal set; }

        /// <summary>
        /// Start and Size are not checked against MemorySegments.
        /// </summary>
        public ulong Start { get; internal set; }

        public IList<IMemorySegment> MemorySegments { get; internal set; }

        /// <summary>
        /// This flag indicates whether offsets for all/any segments are Little_Endian(default) or Big_Endian.
        /// </summary>
        public bool IsLittleEndian { get; internal set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
