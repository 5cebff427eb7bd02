/*
 * Property-grid objects for virtual file nodes. The base class shows file name, directory and size
 * on disk, and it resolves the project's current toolchain once, in its constructor, by walking up
 * the parent chain to an AvrProjectNode. The EEPROM, HEX and ELF subclasses ask that toolchain for
 * memory usage of the matching .elf file and format the sizes with GetFileSizeString. When no
 * toolchain was found, the file is missing, or a segment key is absent, they show "Unknown".
 */
using ObvaFen.Extensibility.Toolchain;
using Microsoft.VisualStudio.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	public class AvrVirtualFileNodeProperties : NodeProperties {
		protected AvrVirtualFileNode VirtualFileNode;
		protected readonly IToolchain tc;

		public AvrVirtualFileNodeProperties(AvrVirtualFileNode avrVirtualFileNode)
			: base(avrVirtualFileNode) {
			VirtualFileNode = avrVirtualFileNode;
			// Resolved only here. A node with no AvrProjectNode ancestor at this moment leaves tc
			// null for the life of this object.
			tc = GetToolchain(avrVirtualFileNode);
		}
		public override string GetClassName() {
			return "File Properties";
		}

		/// <summary>
		/// Climbs Parent links until it reaches an AvrProjectNode or runs out of parents; returns
		/// null in the latter case.
		/// </summary>
		protected IToolchain GetToolchain(AvrVirtualFileNode avrVirtualFileNode) {
			HierarchyNode node = avrVirtualFileNode.Parent;
			while (node != null && !(node is AvrProjectNode)) {
				node = node.Parent;
			}
			AvrProjectNode avrProjectNode = node as AvrProjectNode;
			if (avrProjectNode != null) {
				return avrProjectNode.GetCurrentToolchain();
			}
			return null;
		}

		[SRCategory("Misc")]
		[DisplayName("File name")]
		[AutomationBrowsable(true)]
		public string FileName {
			get { return Path.GetFileName(VirtualFileNode.FullFilePath); }
		}
		[SRCategory("Misc")]
		[DisplayName("Path")]
		[Description("The path to the file")]
		[AutomationBrowsable(true)]
		public string FilePath {
			get { return Path.GetDirectoryName(VirtualFileNode.FullFilePath); }
		}
		[SRCategory("Misc")]
		[DisplayName("Size")]
		[Description("File size on disk")]
		[AutomationBrowsable(true)]
		public virtual string FileSize {
			// Shows "0 KB" when the path is null or empty, the file is absent, or the file is zero
			// bytes long.
			get {
				const string size0KB = "0 KB";
				string outputFilePath = VirtualFileNode.FullFilePath;
				if (outputFilePath != null && outputFilePath.Length > 0) {
					if (File.Exists(outputFilePath)) {
						FileInfo fi = new FileInfo(outputFilePath);
						double length = fi.Length;
						if (length > 0) {
							return GetFileSizeString(length);
						}
					}
				}
				return size0KB;
			}
		}
		/// <summary>
		/// Truncates, not rounds, to two decimals of KB. Example: 1000 bytes gives 1000/1024*100 =
		/// 97.66, floored to 97, then 0.97, so "0.97 KB (1000 Bytes)"; 1536 bytes gives "1.5 KB
		/// (1536 Bytes)".
		/// </summary>
		internal static string GetFileSizeString(double bytes) {
			double size = Math.Floor(bytes / 1024 * 100) / 100;
			return string.Format("{0} KB ({1} Bytes)", size.ToString(CultureInfo.InvariantCulture), bytes);
		}
	}

	public class EepOutputFileNodeProperties : AvrVirtualFileNodeProperties {
		public override string GetClassName() {
			return "EEPROM File Properties";
		}
		public EepOutputFileNodeProperties(AvrVirtualFileNode avrVirtualFileNode)
			: base(avrVirtualFileNode) {
		}

		[SRCategory("Output File Properties")]
		[DisplayName("EEPROM size")]
		[Description("Actual size of eeprom segment")]
		public virtual string EEPROM {
			get {
				string eepromUsage = "Unknown";
				// The sizes come from the sibling .elf file. Every ".eep" in the path is replaced,
				// so app.eep is looked up as app.elf.
				if (tc != null && File.Exists(VirtualFileNode.FullFilePath.Replace(".eep", ".elf"))) {
					// Get memory size information
					Dictionary<string, ulong> memoryUsage = tc.GetMemoryUsage(VirtualFileNode.FullFilePath.Replace(".eep", ".elf"));

					// Update EEPROM size based on earlier read memory sizes
					if (memoryUsage.ContainsKey("eeprom")) {
						eepromUsage = GetFileSizeString(memoryUsage["eeprom"]);
					}
				}
				return eepromUsage;
			}
		}
	}
	
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")] //1506 doesn't make these methods less coupled
	public class HexOutputFileNodeProperties : AvrVirtualFileNodeProperties {
		public override string GetClassName() {
			return "Intel HEX File Properties";
		}
		public HexOutputFileNodeProperties(AvrVirtualFileNode avrVirtualFileNode)
			: base(avrVirtualFileNode) {
		}

		[SRCategory("Output File Properties")]
		[DisplayName("Flash size")]
		[Description("Actual size of flash segment")]
		public virtual string Flash {
			get {
				string flashUsage = "Unknown";
				// The .hex path is turned into its .elf sibling the same way, by replacing every
				// ".hex".
				if (tc != null && File.Exists(VirtualFileNode.FullFilePath.Replace(".hex", ".elf"))) {
					// Get memory size information
					Dictionary<string, ulong> memoryUsage = tc.GetMemoryUsage(VirtualFileNode.FullFilePath.Replace(".hex", ".elf"));

					// Update Flash size based on earlier read memory sizes
					if (memoryUsage.ContainsKey("flash")) {
						double flashSizeInBytes = memoryUsage["flash"];
						// Same truncation as GetFileSizeString: 2048 bytes gives "2 KB (2048
						// Bytes)".
						double flashSizeInKB = Math.Floor(flashSizeInBytes / 1024 * 100) / 100;
						flashUsage = flashSizeInKB.ToString(CultureInfo.InvariantCulture) + " KB (" + flashSizeInBytes + " Bytes)";
					}
				}
				return flashUsage;
			}
		}

		[SRCategory("Output File Properties")]
		[DisplayName("RAM size")]
		[Description("Actual size of RAM segment")]
		public virtual string SRAM {
			get {
				string ramUsage = "Unknown";
				// Runs the same toolchain query as Flash again, so each property read asks the
				// toolchain anew.
				if (tc != null && File.Exists(VirtualFileNode.FullFilePath.Replace(".hex", ".elf"))) {
					// Get memory size information
					Dictionary<string, ulong> memoryUsage = tc.GetMemoryUsage(VirtualFileNode.FullFilePath.Replace(".hex", ".elf"));

					// Update RAM size based on earlier read memory sizes
					if (memoryUsage.ContainsKey("ram")) {
						ramUsage = GetFileSizeString(memoryUsage["ram"]);
					}
				}
				return ramUsage;
			}
		}
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")] //1506 doesn't make these methods less coupled
	public class ElfOutputFileNodeProperties : AvrVirtualFileNodeProperties {
		public override string GetClassName() {
			return "ELF File Properties";
		}
		public ElfOutputFileNodeProperties(AvrVirtualFileNode avrVirtualFileNode)
			: base(avrVirtualFileNode) {
		}

		[SRCategory("Output File Properties")]
		[DisplayName("Flash size")]
		[Description("Actual size of flash segment")]
		public virtual string Flash {
			get {
				string flashUsage = "Unknown";
				// The node's own path is the ELF file, so no extension swap is needed.
				if (tc != null && File.Exists(VirtualFileNode.FullFilePath)) {
					// Get memory size information
					Dictionary<string, ulong> memoryUsage = tc.GetMemoryUsage(VirtualFileNode.FullFilePath);

					// Update Flash size based on earlier read memory sizes
					if (memoryUsage.ContainsKey("flash")) {
						flashUsage = GetFileSizeString(memoryUsage["flash"]);
					}
				}
				return flashUsage;
			}
		}

		[SRCategory("Output File Properties")]
		[DisplayName("EEPROM size")]
		[Description("Actual size of eeprom segment")]
		public virtual string EEPROM {
			get {
				string eepromUsage = "Unknown";
				// A missing "eeprom" key leaves the text "Unknown", as when the file does not
				// exist.
				if (tc != null && File.Exists(VirtualFileNode.FullFilePath)) {
					// Get memory size information
					Dictionary<string, ulong> memoryUsage = tc.GetMemoryUsage(VirtualFileNode.FullFilePath);

					// Update EEPROM size based on earlier read memory sizes
					if (memoryUsage.ContainsKey("eeprom")) {
						eepromUsage = GetFileSizeString(memoryUsage["eeprom"]);
					}
				}
				return eepromUsage;
			}
		}

		[SRCategory("Output File Properties")]
		[DisplayName("RAM size")]
		[Description("Actual size of RAM segment")]
		public virtual string SRAM {
			get {
				string ramUsage = "Unknown";
				// A missing "ram" key likewise yields "Unknown".
				if (tc != null && File.Exists(VirtualFileNode.FullFilePath)) {
					// Get memory size information
					Dictionary<string, ulong> memoryUsage = tc.GetMemoryUsage(VirtualFileNode.FullFilePath);

					// Update RAM size based on earlier read memory sizes
					if (memoryUsage.ContainsKey("ram")) {
						ramUsage = GetFileSizeString(memoryUsage["ram"]);
					}
				}
				return ramUsage;
			}
		}
	}
}
