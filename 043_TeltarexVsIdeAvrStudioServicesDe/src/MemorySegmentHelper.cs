using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using ObvaFen.Services.Device;

/// <summary>
/// Merges memory segments into a minimal list by repeating single passes until one pass makes no
/// merge. The inputs are not changed; merged entries are new MemorySegment instances.
/// </summary>
[ExcludeFromCodeCoverage]
internal static class MemorySegmentHelper
{
    /// <summary>
    /// Merges memory segments of a device which are (1) overlapping or (2) neighbouring
    /// </summary>
    /// <param name="originalMemorySegments">Collection of device memory segments to be merged</param>
    /// <param name="memorySegmentType">Type of memory segment to be merged</param>
    /// <returns>List of device memory segments after merging operation</returns>
    public static List<IMemorySegment> MergeOverlappingAndNeighbouringSegments(IEnumerable<IMemorySegment> originalMemorySegments, string memorySegmentType = null)
    {
        // With a type filter, only segments whose Type equals it exactly (case-sensitive) are
        // kept, and all others are dropped from the result. A segment with a null Type throws
        // here.
        var currentSegmentList = string.IsNullOrEmpty(memorySegmentType) ? originalMemorySegments.ToList() : originalMemorySegments.ToList().FindAll(segment => segment.Type.Equals(memorySegmentType));
        bool mergeHappened = true;

        // One pass can join two existing entries only indirectly, so passes repeat until a pass
        // merges nothing. An empty list ends after one pass and is returned empty.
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
                            // A segment may merge into several entries in the same pass, which can
                            // leave overlapping entries behind. The next pass collapses them.
                            if ((mergedSegmentList[i]).OverlapsWith(currentSegment) || mergedSegmentList[i].IsImmediatelyNextTo(currentSegment))
                            {
                                mergedWithPreviousSegment = true;
                                mergedSegmentList[i] = new MemorySegment(mergedSegmentList[i], currentSegment);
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

                    // Only a pass that saw at least one segment replaces the list, so an empty
                    // input is returned as the same empty list.
                    currentSegmentList = mergedSegmentList;
                }
            }
        }

        return currentSegmentList;
    }
}
