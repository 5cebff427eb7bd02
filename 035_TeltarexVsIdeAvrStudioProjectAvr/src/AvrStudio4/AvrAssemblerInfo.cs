/*
 * Holds the raw string settings of an AVR Studio 4 assembler project and turns them into values a
 * converter can use. Flag fields hold "1" for on, and computed properties map them to
 * "True"/"False", "Warning"/"Error" or an assembler version number. OutputType maps a one-letter
 * FileType code to a format name. GetAllFiles joins the comma-separated SourceFiles with the entry
 * file that GetBestEntryFilePath picks.
 */
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
	public class AvrAssemblerInfo
	{
		public string Folder { get; internal set; }

		public string RelPath { get; internal set; }

		public string EntryFile { get; internal set; }

		public string IncludePath { get; internal set; }

		public string V2IncludePath { get; internal set; }

		public string V2Parameters { get; internal set; }

		public string FileType { get; internal set; }

		public string ObjectName { get; internal set; }

		public string Wrap { get; internal set; }

		public string ErrorAsWarning { get; internal set; }

		public string MapFile { get; internal set; }

		public string ListFile { get; internal set; }

		public string Version1 { get; internal set; }

		public string PreCompile { get; internal set; }

		public string PostCompile { get; internal set; }

		public string SourceFiles { get; internal set; }

		public IEnumerable<string> GetAllFiles()
		{
			// SourceFiles must not be null; empty pieces, as in "a.asm,,b.asm", are dropped. The
			// entry file is added last with no duplicate check, so it appears twice if SourceFiles
			// also lists it.
			var result = SourceFiles.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList<string>();
			result.Add(GetBestEntryFilePath());
			return result;
		}

		/// <summary>
		/// RelPath wins when it is non-empty; otherwise EntryFile is returned, and that can itself
		/// be null.
		/// </summary>
		public string GetBestEntryFilePath()
		{
			if (!string.IsNullOrEmpty(RelPath))
			{
				return RelPath;
			}
			return EntryFile;
		}

		public string OutputType
		{
			get
			{
				var types = new Dictionary<string, string>
				{
					{"I", "Intel"},
					{"M", "Motorola"},
					{"G", "Generic"}
				};
				string result = null;
				// An unknown code such as "X" leaves result null, so the property returns null
				// instead of throwing; a null FileType makes TryGetValue throw.
				types.TryGetValue(FileType, out result);
				return result;
			}
		}

		/// <summary>
		/// Any value other than "1", including null or "0", gives "False"; the same rule holds for
		/// the flag properties below.
		/// </summary>
		public string GenerateMapFile => MapFile == "1" ? "True" : "False";

		public string GenerateListFile => ListFile == "1" ? "True" : "False";

		public string WrapRelativeJump => Wrap == "1" ? "True" : "False";

		public string UnSupportedInstructions => ErrorAsWarning == "1" ? "Warning" : "Error";

		/// <summary>
		/// Anything but "1", including null, selects version 2.
		/// </summary>
		public int AssemblerVersion => Version1 == "1" ? 1 : 2;

		public AvrAssemblerInfo()
		{
		}
	}
}
