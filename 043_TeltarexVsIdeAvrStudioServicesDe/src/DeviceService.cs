/*
 * Defines the device model for a device service: an options page holding a device library path, a
 * module record, a Device that answers queries about memory, address spaces, register groups,
 * interfaces and features, and GUID constants. Device objects are filled in through internal
 * setters, and reading Peripherals triggers V3Parser.ParseAdvanced on the device once. Memory-size
 * queries gather non-mapped segments of a type from every address space, drop external ones, and
 * merge them before summing. Register queries find peripherals by exact module name and return
 * their register groups. Supported features are computed on the first HasFeature call and cached
 * in a field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.Services.DeviceService.Parsers;
using System.ComponentModel;
using ObvaFen;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// Attribute carrying one string, fixed at construction and read back through Value.
	/// </summary>
	public class StringValueAttribute : Attribute
	{
		private string _value;

		public StringValueAttribute(string value)
		{				
			_value = value;
		}

		public string Value
		{
			get { return _value; }				
		}
	}

	/// <summary>
	/// This GUID string is the same as GuidList.guidDeviceServiceOptions, so the two must be
	/// changed together.
	/// </summary>
	[Guid("87D9006D-6577-42FB-A478-F77FA81E3BD0")]
	public class DeviceServiceOptions : DialogPage, IDeviceServiceOptions
	{
		/// <summary>
		/// Starts as an empty string, so DeviceLibraryPath returns empty rather than null until
		/// something assigns it.
		/// </summary>
		private string deviceLocation = string.Empty;

		/// <summary>
		/// The Category and Description attributes supply the heading and help text that the
		/// DialogPage property grid shows for this setting.
		/// </summary>
		[Category("Device and Tool libraries")]
		[System.ComponentModel.Description("Specify a device library path. In order to use the new device library you need to restart Studio.")]
		public string DeviceLibraryPath
		{
			get { return deviceLocation; }
			set { deviceLocation = value; }
		}
	}

	/// <summary>
	/// Plain data record whose properties are set from inside the assembly; ToString returns Name
	/// so a module shows by its name in lists.
	/// </summary>
	internal class Module : IModule
	{
		public string Guid { get; internal set; }
		public string FromRevision { get; internal set; }
		public string ToRevision { get; internal set; }
		public string Name { get; internal set; }
		public string Caption { get; internal set; }
		public string Doc { get; internal set; }
		public IList<IRegisterGroup> RegisterGroups { get; internal set; }
		public IList<IValueGroup> ValueGroups { get; internal set; }
		public IList<IInterruptGroup> InterruptGroups { get; internal set; }
		public IList<ISignal> Signals { get; internal set; }
		public IList<IPropertyGroup> PropertyGroups { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	internal class Device : IDevice
	{
		/// <summary>
		/// Bit set of features; None doubles as the "not yet resolved" marker checked by
		/// HasFeature.
		/// </summary>
		private FeatureTypes supportedFeatures;
		private IList<IPeripheral> peripherals;
		/// <summary>
		/// Set before the parse runs, so any later call to RunLazyParsing returns at once,
		/// including a call made while that parse is still in progress.
		/// </summary>
		private bool lazyParsingStarted = false;
		public uint Signature
		{
			get;
			internal set;
		}

		public uint JtagId
		{
			get;
			internal set;
		}

		public string FromRevision
		{
			get;
			internal set;
		}

		public string ToRevision
		{
			get;
			internal set;
		}

		public string Architecture
		{
			get;
			internal set;
		}

		public string Family
		{
			get;
			internal set;
		}

		public string Series
		{
			get;
			internal set;
		}

		public string Name
		{
			get;
			internal set;
		}

		public IList<IVariant> Variants
		{
			get;
			internal set;
		}

		public IList<IToolDeviceInterface> Interfaces
		{
			get;
			set;
		}

		public IList<IPropertyGroup> PropertyGroups
		{
			get;
			internal set;
		}

		public IList<IAddressSpace> AddressSpaces
		{
			get;
			internal set;
		}

		/// <summary>
		/// Only the getter triggers parsing, so a value assigned through the setter is still
		/// followed by one parse on the first read.
		/// </summary>
		public IList<IPeripheral> Peripherals
		{
			get
			{
				RunLazyParsing();
				return peripherals;
			}
			internal set
			{
				peripherals = value;
			}
		}

		public string DeviceDescriptionFile
		{
			get;
			set;
		}

		internal List<Module> Modules
		{
			get;
			set;
		}

		/// <summary>
		/// True when the merged size of the non-external, non-mapped segments of this type is
		/// nonzero.
		/// </summary>
		public bool ContainsMemory(string memoryType)
		{
			return GetMemorySize(memoryType) != 0ul;
		}

		/// <summary>
		/// The query is upper-cased and any name containing JTAG collapses to "JTAG" before an
		/// exact Equals on Interfaces names, so stored names must be upper case to match; for
		/// example "jtag" becomes "JTAG".
		/// </summary>
		public bool HasInterface(string interfaceName)
		{
			interfaceName = interfaceName.ToUpper();
			if (interfaceName.Contains("JTAG"))
			{
				interfaceName = "JTAG";
			}
			return Interfaces.Any(module => module.Name.Equals(interfaceName));
		}

		public bool HasRegister(string registerType)
		{
			return GetRegister(registerType).Count > 0;
		}

		/// <summary>
		/// All requested bits must be present, so asking for two features returns false if only one
		/// is supported, and asking for None returns true. If resolution finds no feature, the
		/// field stays None and resolution reruns on each call.
		/// </summary>
		public bool HasFeature(FeatureTypes featureTypes)
		{
			// Resolve all the supported features during the first call
			if (supportedFeatures == FeatureTypes.None)
			{
				ResolveSupportedFeatures();
			}

			return (supportedFeatures & featureTypes) == featureTypes;
		}

		public ulong GetMemorySize(string memoryType)
		{
			IEnumerable<IMemorySegment> memorySegments = GetAllNonMappedSegmentsOfType(memoryType).Where(segment => !segment.IsExternal);

			// The raw memoryType is compared with "data" here, before any type mapping. When IRAM
			// segments exist, their summed size is returned unmerged and other data segments are
			// ignored.
			if (memoryType == "data")
			{
				bool isIramPresent;
				ulong iramSize = GetIramSizeIfPresent(memorySegments, out isIramPresent);

				if (isIramPresent)
				{
					return iramSize;
				}
			}

			if (memorySegments != null)
			{
				memorySegments = MemorySegmentHelper.MergeOverlappingAndNeighbouringSegments(memorySegments, null);
			}

			// Sizes are summed after merging, so neighbouring or overlapping segments pass through
			// MemorySegmentHelper first, with no segment-type filter.
			return memorySegments == null ? 0 : memorySegments.Aggregate(0ul, (current, memorySegment) => current + memorySegment.Size);
		}

		/// <summary>
		/// Lookup order: an address space whose Id equals the mapped type, then the first space
		/// holding a segment of the mapped segment type, then, for data, prog or user_page only,
		/// the space with Id "base". A type that maps to "unknown" returns null at once.
		/// </summary>
		public IAddressSpace GetAddressSpace(string addressSpaceType)
		{
			string validAddressSpaceType = Teltarex.AVRStudio.Internal.Device.AddressSpaceMapper.GetValidAddressSpaceType(addressSpaceType);
			if (validAddressSpaceType == "unknown")
			{
				return null;
			}

			//Get the address space using the address space name added in the device descriptor file.
			IAddressSpace result = AddressSpaces.FirstOrDefault(space => space.Id != null && space.Id.Equals(validAddressSpaceType));

			if (result == null)
			{
				string validMemorySegmentType = Teltarex.AVRStudio.Internal.Device.AddressSpaceMapper.GetValidMemorySegmentType(addressSpaceType);
				result = GetAddressSpaceContainingSegmentWithType(validMemorySegmentType);
			}

			if (result != null)
			{
				return result;
			}

			if (validAddressSpaceType.Equals("data")
				|| validAddressSpaceType.Equals("prog")
				|| validAddressSpaceType.Equals("user_page"))
			{
				//Get the base address space for the given memory segment type.
				return AddressSpaces.FirstOrDefault(space => (space.Id != null) && space.Id.Equals("base"));
			}

			return null;
		}

		/// <summary>
		/// Address spaces are checked in list order and the first one with any segment of exactly
		/// this Type wins.
		/// </summary>
		public IAddressSpace GetAddressSpaceContainingSegmentWithType(string segmentType)
		{
			return AddressSpaces.FirstOrDefault(space => space.MemorySegments.FirstOrDefault(segment => (segment.Type.Equals(segmentType))) != null);
		}

		public IList<IMemorySegment> GetAddressSpaceSegmentsMerged(string addressSpaceType)
		{
			return GetAddressSpaceSegmentsMerged(addressSpaceType, null, false);
		}

		public IList<IMemorySegment> GetAddressSpaceSegmentsMerged(string addressSpaceType, string memorySegmentType)
		{
			return GetAddressSpaceSegmentsMerged(addressSpaceType, memorySegmentType, false);
		}

		/// <summary>
		/// Returns an empty list, never null, when no address space is found; the shorter overloads
		/// pass a null segment type and no mirrored merging, and mergeMirroredMemory selects
		/// MirroredMemorySegmentHelper instead.
		/// </summary>
		public IList<IMemorySegment> GetAddressSpaceSegmentsMerged(string addressSpaceType, string memorySegmentType, bool mergeMirroredMemory)
		{
			//Get the address space from the device descriptor file.
			IAddressSpace addressSpace = GetAddressSpace(addressSpaceType);

			if (addressSpace == null)
			{
				return new List<IMemorySegment>();
			}

			//Return the address space's memory segments merging the overlapping and neighbouring segments that satisfies the mirrored memory status.
			return (mergeMirroredMemory == false) ? MemorySegmentHelper.MergeOverlappingAndNeighbouringSegments(addressSpace.MemorySegments, memorySegmentType) : MirroredMemorySegmentHelper.MergeOverlappingAndNeighbouringSegments(addressSpace.MemorySegments, memorySegmentType);
		}

		public IList<IRegisterGroup> GetFuses()
		{
			return GetRegister("Fuses").ToList();
		}

		/// <summary>
		/// Exact, case-sensitive names; any other string yields an empty list.
		/// </summary>
		public IList<IRegisterGroup> GetRegister(string registerType)
		{
			switch (registerType)
			{
				case "Fuses":
					return GetFuseRegister();
				case "Lockbits":
					return GetLockbitRegister();
				case "ProductionSignatures":
					return GetProductionSignatureRegister();
				case "GPNVM Bits":
					return GetGPNVMRegister();
				default:
					return new List<IRegisterGroup>();
			}
		}

		/// <summary>
		/// Only the low 28 bits are compared, so the top four bits are ignored: 0x1970203F and
		/// 0x4970203F match.
		/// </summary>
		public bool MatchesJtagId(uint matchJtagId)
		{
			uint eMaskedJtagId = matchJtagId & 0x0fffffff;
			uint maskedJtagId = JtagId & 0x0fffffff;

			return eMaskedJtagId == maskedJtagId;
		}

		/// <summary>
		/// Returns the groups of the first peripheral whose name matches exactly, or an empty
		/// collection when none does; the loop returns on its first match.
		/// </summary>
		public Collection<IRegisterGroup> GetRegisterGroupsInNamedModule(string moduleName)
		{
			RunLazyParsing();
			foreach (IPeripheral module in Peripherals.Where(module => module.Name.Equals(moduleName)))
			{
				return new Collection<IRegisterGroup>(module.RegisterGroups);
			}

			return new Collection<IRegisterGroup>();
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Identity rests on Name alone, so two description files with the same file name in
		/// different folders give equal devices.
		/// </summary>
		public override bool Equals(object obj)
		{
			var device = obj as Device;

			return device != null && Name.Equals(device.Name);
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}

		/// <summary>
		/// Reading Peripherals here may trigger the lazy parse first.
		/// </summary>
		internal void UpdateRegisterAddresses()
		{
			foreach (IRegisterGroup registerGroup in Peripherals.SelectMany(module => module.RegisterGroups))
			{
				UpdateRegisterAddressesForRegisterGroup(registerGroup);
			}
		}

		private static void UpdateRegisterAddressesForRegisterGroup(IRegisterGroup registerGroup)
		{
			foreach (IRegister register in registerGroup.Registers)
			{
				// Each child group uses its own Address, not its parent's, so group addresses must
				// already be absolute; a group at 0x20 with register offset 0x05 gives 0x25.
				register.Address = register.Offset + registerGroup.Address;
			}
			foreach (IRegisterGroup childRegisterGroup in registerGroup.RegisterGroups)
			{
				UpdateRegisterAddressesForRegisterGroup(childRegisterGroup);
			}
		}

		public Device(string partDescriptionFile, IEnumerable<IAddressSpace> addressSpaces)
		{
			DeviceDescriptionFile = partDescriptionFile;
			var fileInfo = new FileInfo(partDescriptionFile);
			// The file name is lower-cased and every ".xml" is removed: "ATmega128.XML" gives
			// "atmega128".
			Name = fileInfo.Name.ToLower().Replace(".xml", string.Empty);
			AddressSpaces = addressSpaces.ToList();
		}

		/// <summary>
		/// AddressSpaces stays unset here, so it must be assigned before any memory or
		/// address-space query.
		/// </summary>
		public Device(string partDescriptionFile)
		{
			DeviceDescriptionFile = partDescriptionFile;
			var fileInfo = new FileInfo(partDescriptionFile);
			Name = fileInfo.Name.ToLower().Replace(".xml", string.Empty);
		}

		internal Device()
		{
		}

		/// <summary>
		/// Sums every segment named exactly "IRAM"; isIramPresent is true if at least one exists,
		/// even one of size zero.
		/// </summary>
		private static ulong GetIramSizeIfPresent(IEnumerable<IMemorySegment> memorySegments, out bool isIramPresent)
		{
			isIramPresent = false;
			ulong iramSize = 0;

			if (memorySegments != null)
			{
				foreach (IMemorySegment memorySegment in memorySegments.Where(memorySegment => memorySegment.Name == "IRAM"))
				{
					iramSize += memorySegment.Size;
					isIramPresent = true;
				}
			}

			return iramSize;
		}

		/// <summary>
		/// Groups from both a "FUSE" and a "FUSES" module are combined, in that order.
		/// </summary>
		private List<IRegisterGroup> GetFuseRegister()
		{
			var registerGroups = new List<IRegisterGroup>();
			IList<IRegisterGroup> modules = GetRegisterGroupsInNamedModule("FUSE");
			if (modules != null && modules.Count > 0)
			{
				registerGroups.AddRange(modules);
			}

			modules = GetRegisterGroupsInNamedModule("FUSES");
			if (modules != null && modules.Count > 0)
			{
				registerGroups.AddRange(modules);
			}

			return registerGroups;
		}

		/// <summary>
		/// "LOCK" is consulted only when "LOCKBIT" gives no groups; the null checks never trigger
		/// because the lookup always returns a collection.
		/// </summary>
		private List<IRegisterGroup> GetLockbitRegister()
		{
			var registerGroups = new List<IRegisterGroup>();
			IList<IRegisterGroup> modules = GetRegisterGroupsInNamedModule("LOCKBIT");
			if (modules != null && !modules.Any())
			{
				modules = GetRegisterGroupsInNamedModule("LOCK");
			}

			if (modules != null)
			{
				registerGroups.AddRange(modules);
			}

			return registerGroups;
		}

		private List<IRegisterGroup> GetProductionSignatureRegister()
		{
			var registerGroups = new List<IRegisterGroup>();
			IList<IRegisterGroup> modules = GetRegisterGroupsInNamedModule("PROD_SIGNATURES");
			if (modules != null)
			{
				registerGroups.AddRange(modules);
			}

			return registerGroups;
		}

		/// <summary>
		/// GPNVM bits are the fuse groups named exactly "GPNVMBITS", so they also appear in the
		/// Fuses result.
		/// </summary>
		private List<IRegisterGroup> GetGPNVMRegister()
		{
			IEnumerable<IRegisterGroup> registerGroups = GetRegister("Fuses").Where(fuse => fuse.Name.Equals("GPNVMBITS"));
			return registerGroups.ToList();
		}

		/// <summary>
		/// The memory type is mapped to a segment type, then every address space contributes its
		/// segments of that type whose Name is null or does not contain "MAPPED".
		/// </summary>
		private IList<IMemorySegment> GetAllNonMappedSegmentsOfType(string memoryType)
		{
			var nonMappedSegments = new List<IMemorySegment>();
			string segmentType = MemorySegmentUtils.GetValidMemorySegmentType(memoryType);

			foreach (List<IMemorySegment> allMemorySegments in AddressSpaces.Select(addressSpace => addressSpace.MemorySegments.ToList()).Select(memorySegments => memorySegments.FindAll(segment => (segment.Type != null) && (segment.Type.Equals(segmentType)) && (segment.Name == null || !segment.Name.Contains("MAPPED")))))
			{
				nonMappedSegments.AddRange(allMemorySegments);
			}

			return nonMappedSegments;
		}

		/// <summary>
		/// Rules: 8-bit AVR families get LastPc; 32-bit families get ProgFlashControl unless the
		/// name contains "SAMB11"; 32-bit AVR adds precision software breakpoints and warm-reset
		/// debug; 32-bit ARM adds GPR reads, plus precision breakpoints when the name contains
		/// "SAM4L" or "SAMD20".
		/// </summary>
		private void ResolveSupportedFeatures()
		{
			supportedFeatures = FeatureTypes.None;

			if (DeviceFamily.Is8BitAVRDeviceFamily(this.Family))
			{
				supportedFeatures |= FeatureTypes.LastPc;
			}

			if (DeviceFamily.Is32BitDeviceFamily(this.Family))
			{
				if (this.Name.Contains("SAMB11") == false)
				{
					supportedFeatures |= FeatureTypes.ProgFlashControl;
				}

				if (DeviceFamily.Is32BitAVRDeviceFamily(this.Family))
				{
					supportedFeatures |= FeatureTypes.PrecisionSWBreakpoint;
					supportedFeatures |= FeatureTypes.WarmResetDebug;
				}

				if (DeviceFamily.Is32BitARMDeviceFamily(this.Family))
				{
					supportedFeatures |= FeatureTypes.GprReadFromDebugEnviroment;

					if (this.Name.Contains("SAM4L")
						|| this.Name.Contains("SAMD20"))
					{
						supportedFeatures |= FeatureTypes.PrecisionSWBreakpoint;
					}
				}
			}
		}

		private void RunLazyParsing()
		{
			// RunLazyParsing is not thread safe. It will prevent crash, but it is possible that the returned information
			// is not correct in some race conditions.
			if (lazyParsingStarted)
			{
				return;
			}
			lazyParsingStarted = true;
			V3Parser.ParseAdvanced(this);
		}
	}

	internal static class GuidList
	{
		public const string guidDeviceServicePkgString = "9a7a9659-4d19-49ce-9838-099ea5896b86";
		public const string guidDeviceServiceCmdSetString = "51990aa6-8c4c-4711-a3fd-bdedfb572891";
		public const string guidDeviceServiceOptions = "87D9006D-6577-42FB-A478-F77FA81E3BD0";

		/// <summary>
		/// Parsed once from the command-set string so callers share a ready Guid value.
		/// </summary>
		public static readonly Guid guidDeviceServiceCmdSet = new Guid(guidDeviceServiceCmdSetString);
	}
}
