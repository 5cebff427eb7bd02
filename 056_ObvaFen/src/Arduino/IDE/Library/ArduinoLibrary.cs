using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Arduino.IDE.Library
{
	/// <summary>
	/// A library folder of an Arduino installation: its sources, headers and keywords.txt entries.
	/// </summary>
	public sealed class ArduinoLibrary
	{
		private static readonly string[] SourceExtensions = { ".c", ".cpp", ".S" };

		public string Path { get; private set; }

		public string Name { get; private set; }

		public ArduinoLibrary(string path)
		{
			this.Path = path;
			this.Name = System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
		}

		public IEnumerable<string> CompilationUnits
		{
			get { return Files().Where(f => SourceExtensions.Contains(System.IO.Path.GetExtension(f))); }
		}

		public IEnumerable<string> IncludeFiles
		{
			get { return Files().Where(f => System.IO.Path.GetExtension(f).StartsWith(".h", StringComparison.OrdinalIgnoreCase)); }
		}

		/// <summary>
		/// Lines "key TAB value" of keywords.txt; comments and lines without a value are skipped.
		/// </summary>
		public IEnumerable<Keyword> Keywords
		{
			get
			{
				var file = System.IO.Path.Combine(this.Path, "keywords.txt");
				if (!File.Exists(file))
				{
					return Enumerable.Empty<Keyword>();
				}
				return File.ReadAllLines(file)
					.Where(line => !line.TrimStart().StartsWith("#"))
					.Select(line => line.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
					.Where(parts => parts.Length >= 2)
					.Select(parts => new Keyword(parts[0].Trim(), parts[1].Trim()))
					.ToList();
			}
		}

		private IEnumerable<string> Files()
		{
			// Examples are sketches, not library sources.
			var examples = System.IO.Path.Combine(this.Path, "examples") + System.IO.Path.DirectorySeparatorChar;
			return Directory.EnumerateFiles(this.Path, "*", SearchOption.AllDirectories).Where(f => !f.StartsWith(examples, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// The libraries folder of an Arduino installation.
	/// </summary>
	public sealed class LibraryService
	{
		private readonly string idePath;

		public LibraryService(string idePath)
		{
			this.idePath = idePath;
		}

		public IEnumerable<ArduinoLibrary> EnumerateLibraries()
		{
			return Directory.EnumerateDirectories(System.IO.Path.Combine(this.idePath ?? string.Empty, "libraries")).Select(dir => new ArduinoLibrary(dir)).ToList();
		}
	}
}
