using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using ObvaFen.Services.Device;

/// <summary>
/// Memory segment helpers that place each segment at Start ORed with its MirrorMask.
/// </summary>
[ExcludeFromCodeCoverage]
public static class MirroredMemorySegmentHelper
{

    /// <summary>
    /// Calculates the end address.
    /// </summary>
    /// <param name="memorySegment">The Memory Segment.</param>
    /// <returns>End address.</returns>
    public static ulong GetEndAddress(this IMemorySegment memorySegment)
    {
        // Example: Start 0x100, mask 0x8000 and Size 0x10 give an end of 0x810F.
        const ulong one = 1;
        // The mirror bits are ORed in, so a segment's range is shifted into its mirrored window.
        ulong mirroredStart = memorySegment.Start | memorySegment.MirrorMask;
        // A Size of 0 gives an end one below the start, and with Start 0 and no mask it wraps to
        // ulong.MaxValue.
        return mirroredStart + memorySegment.Size - one;
    }

    /// <summary>
    /// Merge the segment info of A and B and return a new segment
    /// </summary>
    /// <returns>merged segment</returns>
    public static IMemorySegment CreateMergedMemory(IMemorySegment segmentA, IMemorySegment segmentB)
    {
        var mergedMemorySegment = new MemorySegment();
        // The merged Start is the lower plain Start, not the mirrored one, and the mirror mask is
        // not carried over. The Size below therefore spans from the plain start to the higher
        // mirrored end.
        mergedMemorySegment.Start = segmentA.Start < segmentB.Start ? segmentA.Start : segmentB.Start;
        // Example: A with Start 0 and Size 0x10, and B with Start 0x10 and Size 0x10, give Start 0
        // and Size 0x20.
        mergedMemorySegment.Size = GetEndAddress(segmentA) > GetEndAddress(segmentB) ? GetEndAddress(segmentA) - mergedMemorySegment.Start + 1 : GetEndAddress(segmentB) - mergedMemorySegment.Start + 1;
        mergedMemorySegment.PageSize = segmentA.PageSize; 
        // The page size is taken from A unless A has none. Type, Name and the other properties are
        // left unset.
        if(segmentA.PageSize <= 0)
        {
            mergedMemorySegment.PageSize = segmentB.PageSize;
        }
        return mergedMemorySegment;
    }

    /// <summary>
    /// Merges memory segments of a device which are (1) overlapping or (2) neighbouring
    /// </summary>
    /// <param name="originalMemorySegments">Collection of device memory segments to be merged</param>
    /// <param name="memorySegmentType">Type of memory segment to be merged</param>
    /// <returns>List of device memory segments after merging operation</returns>
    public static List<IMemorySegment> MergeOverlappingAndNeighbouringSegments(IEnumerable<IMemorySegment> originalMemorySegments, string memorySegmentType = null)
    {
        // Works the same as MemorySegmentHelper's merge, but with the mirrored ends. The type
        // filter compares exactly and throws on a null Type.
        var currentSegmentList = string.IsNullOrEmpty(memorySegmentType) ? originalMemorySegments.ToList() : originalMemorySegments.ToList().FindAll(segment => segment.Type.Equals(memorySegmentType));
        bool mergeHappened = true;

        // Repeats passes until a pass makes no merge. Merged entries lose their mirror mask, so
        // later passes compare them on plain addresses.
        while (mergeHappened)
        {
            mergeHappened = false;

            //create the resulting memory segment list after the merging operation
            using (var enumerator = currentSegmentList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    var mergedSegmentList = new List<IMemorySegment> { enumerator.Current };

                    while (enumerator.MoveNext())
                    {
                        var mergedWithPreviousSegment = false;
                        var currentSegment = enumerator.Current;

                        //check the all segments in the current memory segment list with the current segment to see any overlap
                        for (int i = 0; i < mergedSegmentList.Count; i++)
                        {
                            // A segment that touches several entries is merged into each of them.
                            // The next pass collapses the duplicates.
                            if (mergedSegmentList[i].OverlapsWithMirrored(currentSegment) || mergedSegmentList[i].IsImmediatelyNextToMirrored(currentSegment))
                            {
                                mergedWithPreviousSegment = true;
                                mergedSegmentList[i] = CreateMergedMemory(mergedSegmentList[i], currentSegment);
                            }
                        }

                        if (mergedWithPreviousSegment)
                        {
                            mergeHappened = true;
                        }
                        else
                        {
                            mergedSegmentList.Add(currentSegment);
                        }
                    }

                    currentSegmentList = mergedSegmentList;
                }
            }
        }

        return currentSegmentList;
    }

    #region DEVICE_MEMORY_SEGMENTS

    /// <summary>
    /// Checks whether the specified address falls just beside the memory segment
    /// either in the ascending or descending order.
    /// </summary>
    /// <param name="self">The memory segment.</param>
    /// <param name="other">The other memory segment.</param>
    /// <returns> True if the specified address falls just beside the memory segment
    /// either in the ascending or descending order else false</returns>
    private static bool IsImmediatelyNextToMirrored(this IMemorySegment self, IMemorySegment other)
    {
        if (other == null)
            return false;
        // Swaps the arguments so that self is always the lower-starting segment, which makes the
        // check symmetric. Equal starts never recurse.
        if (other.Start < self.Start)
        {
            return other.IsImmediatelyNextToMirrored(self);
        }
        // "Next to" means other starts exactly one past self's mirrored end.
        return other.Start == GetEndAddress(self) + 1;
    }

    /// <summary>
    /// Determines whether the memory segment overlaps with another memory segment.
    /// </summary>
    /// <param name="self">The memory segment.</param>
    /// <param name="other">The other memory segment.</param>
    /// <returns>True if overlapping else false.</returns>
    private static bool OverlapsWithMirrored(this IMemorySegment self, IMemorySegment other)
    {
        if (other == null)
            return false;
        // With self ordered first, the two overlap exactly when other starts at or before self's
        // mirrored end.
        if (other.Start < self.Start)
        {
            return other.OverlapsWithMirrored(self);
        }
        return other.Start <= GetEndAddress(self);
    }

    #endregion
}
