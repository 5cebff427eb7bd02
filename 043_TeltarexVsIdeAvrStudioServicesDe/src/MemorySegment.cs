using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Memory interface class - defines a part of a device physical memory
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class MemorySegment : IMemorySegment
    {

        /// <summary>
        /// Constructs an instance of MemorySegment with the given start address,
        /// size and memory type.
        /// </summary>
        /// <param name="start">Segment start address</param>
        /// <param name="size">Segment size</param>
        /// <param name="type">Segment memory type</param>
        public MemorySegment(ulong start, ulong size, string type)
        {
            Start = start;
            Size = size;
            Type = type;
            MirrorMask = 0;
        }

        /// <summary>
        /// Spans both segments from the lower Start to the higher EndAddress. The two are assumed
        /// to overlap or touch, otherwise the gap is included. Type, Name, Wordsize and IsExternal
        /// are not copied.
        /// </summary>
        public MemorySegment(IMemorySegment segmentA, IMemorySegment segmentB)
        {
            Start = segmentA.Start < segmentB.Start ? segmentA.Start : segmentB.Start;
            // Example: 0x0 to 0xF and 0x8 to 0x1F give Start 0 and Size 0x20.
            Size = segmentA.EndAddress > segmentB.EndAddress ? segmentA.EndAddress - Start + 1 : segmentB.EndAddress - Start + 1;
            PageSize = segmentA.PageSize > 0 ? segmentA.PageSize: segmentB.PageSize; 
            // A shared mirror mask is kept. Differing masks reset to 0, so the merged segment is
            // treated as unmirrored.
            MirrorMask = ((segmentA.MirrorMask == segmentB.MirrorMask)) ? segmentA.MirrorMask : 0;
        }

        public MemorySegment()
        {
            IsExternal = false;
        }

        /// <summary>
        /// Segment start address
        /// </summary>
        public ulong Start { get; internal set; }

        /// <summary>
        /// Segment size
        /// </summary>
        public ulong Size { get; internal set; }

        /// <summary>
        /// Segment end address
        /// </summary>
        public ulong EndAddress
        {
            // Size 0 gives Start - 1, and wraps to ulong.MaxValue when Start is 0.
            get { return Start + Size - 1; }
        }

        /// <summary>
        /// Mask to calculate start address especially for Send PAGE_MIRROR_MASK to set the unused bits to zero.
        /// </summary>
        public ulong MirrorMask { get; internal set; }

        /// <summary>
        /// Segment name
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Segment memory type
        /// </summary>
        public string Type { get; internal set; }

        /// <summary>
        /// Segment word size
        /// </summary>
        public int Wordsize { get; internal set; }

        /// <summary>
        /// Segment page size
        /// </summary>
        public int PageSize { get; internal set; }

        /// <summary>
        /// Segment caption
        /// </summary>
        public string Caption { get; internal set; }

        /// <summary>
        /// Check if memory segment is extenal to uC (i.e. a plugin part of package description)
        /// </summary>
        public bool IsExternal { get; internal set; }

        /// <summary>
        /// Determines whether the segment overlaps with another memory segment or not.
        /// </summary>
        /// <param name="other">The other segment.</param>
        /// <returns>True if the segment overlaps with another segment else false</returns>
        public bool OverlapsWith(IMemorySegment other)
        {
            if (other == null)
                return false;

            // The mirror bits of both segments are cleared, so mirrored copies compare by their
            // base addresses. Example: with mask 0x8000, 0x8010 and 0x0010 both become 0x0010.
            var effective_this_start = Start & ~MirrorMask & ~other.MirrorMask;
            var effective_this_end = EndAddress & ~MirrorMask & ~other.MirrorMask;

            var effective_other_start = other.Start & ~MirrorMask & ~other.MirrorMask;
            var effective_other_end = other.EndAddress & ~MirrorMask & ~other.MirrorMask;

            // Two closed ranges overlap when the later one starts no later than the earlier one
            // ends.
            if (effective_other_start < effective_this_start)
            {
                return effective_other_end >= effective_this_start;
            }
            return effective_other_start <= effective_this_end;
        }

        /// <summary>
        /// Determines whether the specified memory segment overlaps with this memory segment or not
        /// </summary>
        /// <param name="address">base address</param>
        /// <param name="size">size of the specified memory segment</param>
        /// <param name="memoryType">Memory type of the specified memory segment</param>
        /// <returns>True if overlaps with this memory segment else false.</returns>
        public bool OverlapsWith(ulong address, ulong size, string memoryType)
        {
            // The memory type is stored on the temporary segment but never compared, so overlap is
            // checked on addresses only.
            return OverlapsWith(new MemorySegment(address, size, memoryType));
        }

        /// <summary>
        /// Determines whether a memory segment contains other memory segment/not
        /// </summary>
        /// <param name="other">Memory segment to test against</param>
        /// <returns>True if memory segment contains the supplied segment else false</returns>
        public bool Contains(IMemorySegment other)
        {
            if (other == null)
                return false;

            // A closed-range test on plain addresses that ignores MirrorMask, unlike OverlapsWith.
            return (other.Start >= Start && other.Start <= EndAddress &&
                    other.EndAddress >= Start && other.EndAddress <= EndAddress);
        }

        /// <summary>
        /// Determines whether this memory segment contains the specified memory segment/not
        /// </summary>
        /// <param name="address">base address</param>
        /// <param name="size">size of the specified memory segment</param>
        /// <param name="memoryType">Memory type of the specified memory segment</param>
        /// <returns>True if this memory segment contains the supplied segment else false</returns>
        public bool Contains(ulong address, ulong size, string memoryType)
        {
            // The memoryType is not compared.
            return Contains(new MemorySegment(address, size, memoryType));
        }

        /// <summary>
        /// Checks whether the specified address falls just beside the memory segment
        /// either in the ascending or descending order.
        /// </summary>
        /// <param name="other">The other memory segment.</param>
        /// <returns>Returns true if specified address falls just beside the memory segment
        /// either in the ascending or descending order else false.</returns>
        public bool IsImmediatelyNextTo(IMemorySegment other)
        {
            if (other == null)
                return false;
            // Swaps the arguments so that this is always the lower-starting segment. Equal starts
            // never recurse and give false unless Size is 0.
            if (other.Start < Start)
            {
                return other.IsImmediatelyNextTo(this);
            }
            // Unlike OverlapsWith, this compares plain addresses and ignores MirrorMask. An
            // EndAddress of ulong.MaxValue wraps the +1 to 0.
            return other.Start == EndAddress + 1;
        }

        /// <summary>
        /// Determines whether the specified memory segment is immediately next
        /// to this memory segment or not.
        /// </summary>
        /// <param name="address">base address</param>
        /// <param name="size">size of the specified memory segment</param>
        /// <param name="memoryType">Memory type of the specified memory segment</param>
        /// <returns>True if the specified memory segment is immediately next to
        /// this memory segment else false</returns>
        public bool IsImmediatelyNextTo(ulong address, ulong size, string memoryType)
        {
            // The memoryType is not compared.
            return IsImmediatelyNextTo(new MemorySegment(address, size, memoryType));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
