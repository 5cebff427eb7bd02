using System;
using System.Collections.Generic;
using System.Linq;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
	//EEPROM and DATA memories may overlap or be immediately next to one another in the converted memory segments,
	//which is what the actual device supports. 
	//Consider data memory from 0x2000 - 0x3000 and eeprom from 0xF00 - 0x2000. These two segments can 
	//be collapased to form a single memory segment starting from 0xF00 - 0x3000
	internal class Memory
	{
		/// <summary>
		/// Start, Size and MirrorMask are parsed from hexadecimal strings.
		/// </summary>
		public UInt64 Start;
		public UInt64 Size;
		public UInt64 MirrorMask;

		public Memory(AtMemory at)
		{
			// Convert.ToUInt64 with base 16 throws FormatException on a non-hex value and
			// OverflowException on one wider than 64 bits.
			Start = Convert.ToUInt64(at.Start, 16);
			Size = Convert.ToUInt64(at.Size, 16);
			MirrorMask = 0;
			// Only String.Empty counts as having no mask; a null MirrorMask would throw here.
			if (!at.MirrorMask.Equals(String.Empty))
			{
				MirrorMask = Convert.ToUInt64(at.MirrorMask, 16);
			}
		}

		/// <summary>
		/// A merged segment leaves MirrorMask at zero, so later overlap checks treat it as
		/// unmirrored.
		/// </summary>
		public Memory(Memory segmentA, Memory segmentB)
		{
			Start = segmentA.Start < segmentB.Start ? segmentA.Start : segmentB.Start;
			UInt64 endA = segmentA.Start + segmentA.Size;
			UInt64 endB = segmentB.Start + segmentB.Size;
			// The size is the span from the lower start to the higher end. For example, 0xF00 of size
			// 0x1100 merged with 0x2000 of size 0x1000 gives end 0x3000 and size 0x2100.
			Size = endA > endB ? endA - Start : endB - Start;
		}

		public bool OverlapsWith(Memory other)
		{
			// For our purposes call null segments non-overlapping
			if (other == null)
			{
				return false;
			}

		
		    // Address bits set in either mirror mask are cleared so that mirrored aliases compare
		    // as the same addresses. Start+Size wraps if the sum exceeds 64 bits.
		    UInt64 startInVisibleMask = Start & (~MirrorMask) & (~other.MirrorMask);
		    UInt64 endInVisibleMask = (Start + Size) & (~MirrorMask) & (~other.MirrorMask);

		    UInt64 startInOtherInvisibleMask = other.Start & (~MirrorMask) & (~other.MirrorMask);
		    UInt64 endInOtherInvisibleMask = (other.Start + other.Size) & (~MirrorMask) & (~other.MirrorMask);

		    // An end that touches the other segment's start counts as overlap, since both
		    // comparisons are inclusive.
		    if (startInOtherInvisibleMask < startInVisibleMask)
		    {
		        return endInOtherInvisibleMask >= startInVisibleMask;
		    }

		    return startInOtherInvisibleMask <= endInVisibleMask;
		}

		public bool IsImmediatelyNextTo(Memory other)
		{
			if (other == null)
			{
				return false;
			}

			if (other.Start < Start)
			{
				return other.IsImmediatelyNextTo(this);
			}
			// Segments count as adjacent only when there is a one-address gap, at Start+Size+1. A
			// segment starting exactly at Start+Size is caught as overlapping instead.
			return other.Start == Start + Size + 1;
		}
	}

	internal static class DeviceMemory
	{
		internal const string NotAvailable = @"N/A";

		#region Private Methods

		/// <summary>
		/// Returns data memory size for devices which has IRAM sepcified in comp file.
		/// </summary>
		private static UInt64 GetIramSizeIfPresent(IEnumerable<AtMemory> memorySegments, out bool isIramPresent)
		{
			isIramPresent = false;
			UInt64 size = 0;
			if (memorySegments != null)
			{
				// Several IRAM entries are added together, and the sizes are hexadecimal.
				foreach (var memorySegment in memorySegments.Where(memorySegment => memorySegment.Name == "IRAM"))
				{
					size += Convert.ToUInt64(memorySegment.Size, 16);
					isIramPresent = true;
				}
			}

			return size;
		}

		/// <summary>
		/// Returns segmentType in valid format which will be compared while matching with the segments present in project
		/// </summary>
		/// <param name="memoryType">different segment types viz flash,prog,ram,sram,data,sramx</param>
		/// <returns>valid segment type</returns>
		public static string GetValidMemorySegmentType(string memoryType)
		{
			string validSegmentType;
			// ToLower depends on culture, and a null memoryType throws here.
			switch (memoryType.ToLower())
			{
				case "prog":
				case "flash":
					validSegmentType = "flash";
					break;
				case "sram":
				case "sramx":
				case "ram":
				case "data":
					validSegmentType = "ram";
					break;
				case "eeprom":
					validSegmentType = "eeprom";
					break;
				case "signatures":
					validSegmentType = "signatures";
					break;
				case "user_signatures":
					validSegmentType = "user_signatures";
					break;
				case "user_page":
					validSegmentType = "user_page";
					break;
				case "io":
					validSegmentType = "io";
					break;
				case "regs":
					validSegmentType = "regs";
					break;
				default:
					validSegmentType = "unknown";
					break;
			}

			return validSegmentType;
		}
		#endregion
		/// <summary>
		/// Return all the segments that matches with the required device type.
		/// </summary>
		/// <param name="device">hold the complete info.of respective device </param>
		/// <param name="memoryType">required memory type</param>
		/// <returns>memory segments that matches the required device type</returns>
		private static IEnumerable<AtMemory> GetAllNonMappedSegmentsOfType(IDevice device, string memoryType)
		{
			string segmentType = GetValidMemorySegmentType(memoryType);
			// Distinct uses AtMemory's own equality. Entries whose name contains "MAPPED" are
			// excluded so that mapped views are not counted twice.
			return device.GetAtMemoryList().Where(m => (m.Type != null) && (m.Type.Equals(segmentType)) && (m.Name == null || !(m.Name.Contains("MAPPED")))).Distinct();
		}

		/// <summary>
		/// Returns null rather than an empty list when there are no segments.
		/// </summary>
		public static List<Memory> createCopy(IEnumerable<AtMemory> memorysegments)
		{
			List<Memory> memory = null;
			var enumerator = memorysegments.ToList().GetEnumerator();
			if (enumerator.MoveNext())
			{
				Memory temp = new Memory(enumerator.Current);
				memory = new List<Memory> { temp };

				while (enumerator.MoveNext())
				{
					temp = new Memory(enumerator.Current);
					memory.Add(temp);
				}
			}
			return memory;
		}

		/// <summary>
		/// Merge overlapping and neighbouring segments and return them
		/// </summary>
		/// <param name="originalMemorySegments">Hold the complete info. of memory segments.</param>
		/// <returns>A new list of memory where all the overlapping and neighbouring segments are merged into one single segment</returns>
		public static List<Memory> MergeOverlappingAndNeighbouringSegments(IEnumerable<AtMemory> originalMemorySegments)
		{
			var memory = createCopy(originalMemorySegments);
			bool merged = true;

			// Each pass folds every segment into the first earlier one it touches. Passes repeat
			// until nothing merges, because a merged segment can newly reach another one.
			while (merged)
			{
				merged = false;
				var mEnum = memory.GetEnumerator();
				if (mEnum.MoveNext())
				{
					var segmentList = new List<Memory> { mEnum.Current };
					while (mEnum.MoveNext())
					{
						bool segmentMerged = false;
						Memory temp = mEnum.Current;
						for (int i = 0; i < segmentList.Count; i++)
						{
							if (segmentList[i].OverlapsWith(temp) || segmentList[i].IsImmediatelyNextTo(temp))
							{
								segmentMerged = true;
								// One segment can merge into several list entries in the same
								// pass, and those entries then overlap; the next pass merges them.
								segmentList[i] = new Memory(segmentList[i], temp);
							}
						}
					    if (segmentMerged)
					    {
					        merged = true;
					    }
					    else
					    {
					        segmentList.Add(temp);
					    }
					}
					memory = segmentList;
				}
			}
			return memory;
		}

		/// <summary>
		/// Returns EEPROM size of device by merging all overlapping and neighbouring segments, adding these segments and return.
		/// </summary>
		/// <param name="device">hold complete info. of device</param>
		/// <returns>EEPROM size in string</returns>
		public static string GetEeprom(IDevice device)
		{
			var memorySegments = GetAllNonMappedSegmentsOfType(device, "eeprom");
			if (!memorySegments.Any())
			{
				return NotAvailable;
			}
			UInt64 memorySize = 0;

			List<Memory> memory = MergeOverlappingAndNeighbouringSegments(memorySegments);

			if (memory != null)
			{
				// The sum is taken only after merging, so overlapping ranges are not counted
				// twice.
				memorySize = memory.Aggregate<Memory, UInt64>(0,
				                                              (current, mem) => current + mem.Size);
				return memorySize.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return NotAvailable;
		}

		/// <summary>
		/// Returns Data memory size of device by merging all overlapping and neighbouring segments, adding these segments and return.
		/// </summary>
		/// <param name="device">hold complete info. of device</param>
		/// <returns>Data memory size in string</returns>
		public static string GetDataMemory(IDevice device)
		{
			// External must not be null, or ToLowerInvariant throws. External segments are left
			// out of the data size.
			var memorySegments = GetAllNonMappedSegmentsOfType(device, "data").Where(m => !(m.External.ToLowerInvariant().Equals("true"))); ;

			if (!memorySegments.Any())
			{
				return NotAvailable;
			}
			UInt64 memorySize;

			bool isIramPresent;
			UInt64 dataMemorySizeFromIRAM = GetIramSizeIfPresent(memorySegments, out isIramPresent);

			// When IRAM is present, its total alone is reported and the other data segments are
			// ignored.
			if (isIramPresent)
			{
				return dataMemorySizeFromIRAM.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			memorySize = 0;

			List<Memory> memory = MergeOverlappingAndNeighbouringSegments(memorySegments);

			if (memory != null)
			{
				memorySize = memory.Aggregate<Memory, UInt64>(0,
															  (current, mem) => current + mem.Size);
				return memorySize.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return NotAvailable;
		}

		/// <summary>
		/// Returns Program memory size of device by merging all overlapping and neighbouring segments, adding these segments and return.
		/// </summary>
		/// <param name="device">hold complete info. of device</param>
		/// <returns>Program memory size in string</returns>
		public static string GetProgramMemory(IDevice device)
		{
			var memorySegments = GetAllNonMappedSegmentsOfType(device, "prog");

			if (!memorySegments.Any())
			{
				return NotAvailable;
			}

			List<Memory> memory = MergeOverlappingAndNeighbouringSegments(memorySegments);

			double progMemory2 = 0;

			if (memory != null)
			{
				// The size is given in KiB rounded to two places, e.g. 0x8000 bytes gives "32".
				// The other sizes are given in bytes.
				progMemory2 = memory.Aggregate<Memory, double>(0,
					(current, mem) => current + mem.Size) / 1024;

				progMemory2 = Math.Round(progMemory2, 2);
				return progMemory2.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return NotAvailable;
		}
	}

}
