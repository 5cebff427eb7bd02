using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader;
using System;
using System.Collections.Generic;
using System.Linq;
using ExtensibilityToolchain = ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{

	/// <summary>
	/// This class converts the gcc memory setiings
	/// </summary>
	public class GccMemorySettingsConverter : IAVRStudio4To5MemorySettingsConverter
	{
		/// <summary>
		/// Name of config is used to reinitialize the properties every time.
		/// </summary>
		private string configName;

		/// <summary>
		/// Memory settings info of avrstudio4
		/// </summary>
		private IAVRStudio4MemorySettings memorySettingsData = null;

		/// <summary>
		/// Default constructer
		/// </summary>
		public GccMemorySettingsConverter()
		{ }

		/// <summary>
		/// Sets the config.
		/// </summary>
		/// <param name="name">Name of the config.</param>
		/// <exception cref="System.ArgumentNullException">name</exception>
		public void SetConfigName(string name)
		{
			// Empty names are rejected as well as null, though both raise ArgumentNullException.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			configName = name;
		}

		/// <summary>
		/// AvrStudio4 MemorySettingsInfo avr project
		/// </summary>
		/// <param name="data">The data.</param>
		/// <exception cref="System.ArgumentNullException">data</exception>
		public void SetAVRStudio4MemorySettings(IAVRStudio4MemorySettings data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			memorySettingsData = data;
		}

		/// <summary>
		/// Converts the specified linker options.
		/// </summary>
		/// <param name="linkerOptions">The linker options.</param>
		/// <exception cref="System.ArgumentNullException">
		/// </exception>
		public void Convert(ExtensibilityToolchain.LinkerOptions linkerOptions)
		{
			if (memorySettingsData == null)
			{
				// SetAVRStudio4MemorySettings must be called before Convert; the argument here is
				// a message, not a parameter name.
				throw new ArgumentNullException("Memory Settings is null");
			}
			IList<ImportedMemorySegment> segments = GetMemorySegments(memorySettingsData);
			var memSettingsUpgrader = new MemorySettingsUpgrader();
			// The language is always passed as C++ regardless of the project's own language.
			memSettingsUpgrader.AddAvrStudio5MemorySettings(segments, memorySettingsData.SpecifyInitialStackAddress, memorySettingsData.InitialStackAddress, linkerOptions, ExtensibilityToolchain.Language.CPP);
		}

		private IList<ImportedMemorySegment> GetMemorySegments(IAVRStudio4MemorySettings memorySettingsInfo)
		{
			List<SegmentInfo> segmentInfoList = memorySettingsInfo.SegmentInfoList;
			// A null or empty segment list yields an empty list, so the upgrader never receives
			// null.
			if ((segmentInfoList != null) && (segmentInfoList.Count() > 0))
			{
				return memorySettingsInfo.SegmentInfoList.Select(memorySegment => GetSegment(memorySegment)).ToList();
			}
			return new List<ImportedMemorySegment>();
		}

		private ImportedMemorySegment GetSegment(SegmentInfo segmentInfo)
		{
			var imem = new ImportedMemorySegment
			{
				Name = segmentInfo.Name,
				MemoryType = (segmentInfo.Segment == "FLASH") ? "Flash" : segmentInfo.Segment,
				Address = segmentInfo.Address,
			};
			return imem;
		}

	}
}
