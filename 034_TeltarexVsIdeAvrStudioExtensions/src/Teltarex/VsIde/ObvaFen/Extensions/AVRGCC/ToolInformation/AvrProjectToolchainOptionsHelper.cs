/*
 * Merges option sets, keyed "include", "library" and "libraryPrefix", into a project's include
 * paths, library search paths, library names and device option, or strips them back out. Each
 * method returns its input unchanged when the key it needs is missing. The Add methods copy the
 * incoming list and append only entries not already present. RemoveIncludePaths edits and returns
 * the list it was given, while the other Remove methods return a new list.
 */
namespace Teltarex.VsIde.ObvaFen.Extensions.AVRGCC.ToolInformation
{
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
	using global::ObvaFen.Extensibility.Toolchain;

	internal static class AvrProjectToolchainOptionsHelper
	{
		public static IList<string> AddIncludePaths(IList<string> includePaths, IDictionary<string, IList<string>> optionsToAdd)
		{
			if (!optionsToAdd.ContainsKey("include")) return includePaths;

			var newIncludes = new List<string>(includePaths);
			// Where is lazy, so each candidate is checked against newIncludes as it grows; an
			// include listed twice in optionsToAdd is added only once.
			var filteredIncludes = optionsToAdd["include"].Where(include => !newIncludes.Contains(include));
			foreach (string filteredInclude in filteredIncludes)
				newIncludes.Add(filteredInclude);

			return newIncludes;
		}

		public static IList<string> RemoveIncludePaths(IList<string> includePaths, IDictionary<string, IList<string>> optionsToRemove)
		{
			if (!optionsToRemove.ContainsKey("include")) return includePaths;

			// The loop walks the removal list, not includePaths, so removing from includePaths
			// inside it is allowed; List.Remove drops only the first match for each entry.
			var intersectedIncludes = optionsToRemove["include"].Where(includePaths.Contains);
			foreach (string intersectedInclude in intersectedIncludes)
				includePaths.Remove(intersectedInclude);

			return includePaths;
		}

		public static IDictionary<string, IList<string>> AddDeviceScript(IDictionary<string, IList<string>> otherProperties, IDictionary<string, IList<string>> optionsToAdd,
																	   IToolchain toolchain, string deviceName, ToolFullVersionInfo toolVersionInfo)
		{
			ToolFullVersionInfo version = toolVersionInfo;

			string mmcuDevName = string.Empty;
			string gccSpecs = string.Empty;

			string optionDevice = toolchain.GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName(deviceName);
			// For WinAVR, or a compiler without -specs support, gccSpecs stays empty, so only the
			// -mmcu option is emitted.
			if (version.IsWinAVR || !version.IsSpecsSupported)
			{
				//winAVR or AVR-GCC which don't support -specs
				if (!string.IsNullOrEmpty(optionDevice))
					gccSpecs = string.Empty;
			}
			else if (version.IsSpecsSupported && optionsToAdd.ContainsKey("libraryPrefix"))
			{
				// gccSpecs will hold path to the gccspecs file
				var libraryPrefixValue = optionsToAdd["libraryPrefix"].FirstOrDefault();

				if (!string.IsNullOrEmpty(libraryPrefixValue))
				{
					// For example, a prefix of C:\lib gives -B "C:\lib" followed by a space, ready
					// to append after the device name.
					gccSpecs = "-B \"{0}\" ";
					gccSpecs = string.Format(gccSpecs, libraryPrefixValue);
				}
			}

			// Set device
			mmcuDevName = string.Format(" -mmcu={0} {1}", optionDevice, gccSpecs);
			// The Device entry is always replaced by a single string; with device "dev" and no
			// prefix it is " -mmcu=dev ".
			otherProperties["avrgcc.common.Device"] = new List<string>() { mmcuDevName };

			return otherProperties;
		}

		public static IDictionary<string, IList<string>> RemoveDeviceScript(IDictionary<string, IList<string>> otherProperties,
																   IDictionary<string, IList<string>> optionsToRemove)
		{
			// Only a non-empty libraryPrefix in the removal set clears the device option, and the
			// key stays present, holding one empty string.
			if (optionsToRemove.ContainsKey("libraryPrefix") &&
				!string.IsNullOrEmpty(optionsToRemove["libraryPrefix"].FirstOrDefault()) &&
				otherProperties.ContainsKey("avrgcc.common.Device") &&
				otherProperties["avrgcc.common.Device"] != null)
				otherProperties["avrgcc.common.Device"] = new[] { string.Empty };

			return otherProperties;
		}

		public static IList<string> AddLibrarySearchPaths(IList<string> librarySearchPaths, IDictionary<string, IList<string>> optionsToAdd)
		{
			if (!optionsToAdd.ContainsKey("library") ||
				 !optionsToAdd["library"].Any())
				return librarySearchPaths;

			var newList = new List<string>(librarySearchPaths);
			// Search paths are the library's folder with '/' turned into '\', so
			// "lib/foo/libbar.a" yields "lib\foo".
			var searchPaths = optionsToAdd["library"].Select(libPath => Path.GetDirectoryName(libPath.Replace("/", "\\")));

			foreach (string searchPath in searchPaths)
			{
				if (!newList.Contains(searchPath))
					newList.Add(searchPath);
			}

			return newList;
		}

		public static IList<string> RemoveLibrarySearchPaths(IList<string> librarySearchPaths, IDictionary<string, IList<string>> optionsToRemove)
		{
			if (!optionsToRemove.ContainsKey("library") ||
				 !optionsToRemove["library"].Any())
				return librarySearchPaths;

			var newList = new List<string>(librarySearchPaths);
			// The same folder derivation as AddLibrarySearchPaths is used, so an added path is
			// matched exactly; only its first occurrence is removed.
			var searchPaths = optionsToRemove["library"].Select(libPath => Path.GetDirectoryName(libPath.Replace("/", "\\")));

			foreach (string searchPath in searchPaths)
			{
				newList.Remove(searchPath);
			}

			return newList;
		}

		public static IList<string> AddLibraries(IList<string> libraries, IDictionary<string, IList<string>> optionsToAdd)
		{
			if (!optionsToAdd.ContainsKey("library") ||
				 !optionsToAdd["library"].Any())
				return libraries;

			var newList = new List<string>(libraries);
			// Only the file name is kept, so "lib/foo/libbar.a" adds "libbar.a"; two libraries
			// with the same name in different folders collapse to one entry.
			var lib = optionsToAdd["library"].Select(libPath => Path.GetFileName(libPath));

			foreach (string libPath in lib)
			{
				if (!newList.Contains(libPath))
					newList.Add(libPath);
			}

			return newList;
		}

		public static IList<string> RemoveLibraries(IList<string> libraries, IDictionary<string, IList<string>> optionsToRemove)
		{
			if (!optionsToRemove.ContainsKey("library") ||
				 !optionsToRemove["library"].Any())
				return libraries;

			var newList = new List<string>(libraries);
			// Names are derived exactly as in AddLibraries, so removal matches what was added, one
			// occurrence per name.
			var lib = optionsToRemove["library"].Select(libPath => Path.GetFileName(libPath));

			foreach (string libPath in lib)
			{
				newList.Remove(libPath);
			}

			return newList;
		}
	}
}
