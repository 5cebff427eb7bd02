/*
 * Describes one copy job: which files to take from a source folder (chosen by a type-based pattern
 * or a custom filter), how deep to search, and the project path they go to. The flavours build
 * lists of these.
 */
using System;
using System.IO;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    internal class ArduinoFileCopyInfo
	{
		internal readonly bool Overwrite;
		internal readonly bool Link;
		internal readonly string SourceFolder;
		private readonly string customFileFilter;
		internal readonly string DestinationPath;
		internal readonly string Suffix;
		internal readonly ArduinoFileType Type;
		internal readonly SearchOption SearchOption;


		internal string Filter
		{
			get
			{
				// A non-empty custom filter wins, so an empty string means the type's pattern is
				// used. For None or an unknown type, GetFilter throws InvalidOperationException,
				// but only when Filter is read.
				if (!string.IsNullOrEmpty(customFileFilter))
				{
					return customFileFilter;
				}
				return GetFilter();
			}
		}

		internal bool SetupLookupPaths
		{
			get
			{
				return Type == ArduinoFileType.Header || Type == ArduinoFileType.LinkerScript;
			}
		}

		internal ArduinoFileCopyInfo(string destinationPath, ArduinoFileType fileType, string sourceFolder, string destinationSuffix = "", string customFileFilter = "", SearchOption searchOption = SearchOption.AllDirectories, bool overwrite = false, bool link = false)
		{
			// With the default empty suffix, Path.Combine returns destinationPath unchanged;
			// include\core\ with suffix "samd21" becomes include\core\samd21. Suffix keeps the raw
			// value.
			DestinationPath = Path.Combine(destinationPath, destinationSuffix);
			SourceFolder = sourceFolder;
			Suffix = destinationSuffix;
			Type = fileType;
			this.customFileFilter = customFileFilter;
			SearchOption = searchOption;
			Overwrite = overwrite;
			Link = link;
		}

		private string GetFilter()
		{
			switch (Type)
			{
				case ArduinoFileType.Header:
					return "*.h??";
				case ArduinoFileType.SourceFile:
					return "*.c??";
				case ArduinoFileType.Sketch:
					return "*.ino";
				case ArduinoFileType.LinkerScript:
					return "*.ld";
				case ArduinoFileType.PreprocessingAssembly:
					return "*.S";
				case ArduinoFileType.None:
					throw new InvalidOperationException("Not a valid Arduino File Type");
				default:
					throw new InvalidOperationException("Not a valid Arduino File Type");
			}
		}
		
	}
}
