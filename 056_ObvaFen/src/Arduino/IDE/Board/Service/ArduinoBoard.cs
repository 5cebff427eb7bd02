using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Arduino.BoardDescription;
using ObvaFen.Project.Arduino.Board.Service;

namespace Arduino.IDE.Board.Service
{
	public interface IArduinoBoardPropertiesReader
	{
		/// <summary>
		/// The value of a "key=value" line, or null when there is none.
		/// </summary>
		string GetPropertyValue(string key);
	}

	/// <summary>
	/// A boards.txt file of one architecture folder (hardware\vendor\architecture).
	/// </summary>
	public sealed class ArduinoBoardsFile : IArduinoBoardPropertiesReader
	{
		private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

		public string InstalledPath { get; private set; }

		public ArduinoBoardsFile(string installedPath)
		{
			InstalledPath = installedPath;
			foreach (var line in File.ReadAllLines(Path.Combine(installedPath, "boards.txt")))
			{
				var trimmed = line.Trim();
				int eq = trimmed.IndexOf('=');
				if (trimmed.StartsWith("#") || eq <= 0)
				{
					continue;
				}
				properties[trimmed.Substring(0, eq)] = trimmed.Substring(eq + 1);
			}
		}

		public string GetPropertyValue(string key)
		{
			string value;
			return properties.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// One board per prefix that has a name.
		/// </summary>
		public IEnumerable<ArduinoBoard> Boards
		{
			get
			{
				return properties.Keys.Where(k => k.EndsWith(".name") && k.IndexOf('.') == k.Length - 5)
					.Select(k => new ArduinoBoard(this, k.Substring(0, k.Length - 5))).ToList();
			}
		}

		internal IEnumerable<string> Keys
		{
			get { return properties.Keys; }
		}
	}

	/// <summary>
	/// A clock/processor choice of a board: the board's own build settings, or one of its "menu.cpu" entries.
	/// </summary>
	public sealed class ArduinoBoardVariant
	{
		public string Name { get; set; }
		public string Mcu { get; set; }
		public string F_CPU { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A board of boards.txt, named by its prefix.
	/// </summary>
	public sealed class ArduinoBoard
	{
		private readonly ArduinoBoardsFile file;

		public ArduinoBoard(ArduinoBoardsFile file, string prefix)
		{
			this.file = file;
			Prefix = prefix;
			Assets = new List<BoardAsset>();
		}

		public string Prefix { get; private set; }

		public string Name
		{
			get { return Get("name"); }
		}

		/// <summary>
		/// The build.board value, as ARDUINO_&lt;Board&gt; defines it.
		/// </summary>
		public string Board
		{
			get { return Get("build.board") ?? Prefix.ToUpperInvariant(); }
		}

		public string Core
		{
			get { return Get("build.core"); }
		}

		/// <summary>
		/// The architecture folder's name (avr, sam, samd).
		/// </summary>
		public string Platform
		{
			get { return Path.GetFileName(InstalledPath); }
		}

		public string InstalledPath
		{
			get { return file.InstalledPath; }
		}

		public ArduinoBuildVariant BuildVariant
		{
			get { return new ArduinoBuildVariant(Get("build.variant")); }
		}

		public bool SAM
		{
			get { return Platform.StartsWith("sam", StringComparison.OrdinalIgnoreCase); }
		}

		public bool HasUSB
		{
			get { return UsbInfo.VID != null; }
		}

		internal BoardUsbInfo UsbInfo
		{
			get { return new BoardUsbInfo(file, Prefix); }
		}

		public List<BoardAsset> Assets { get; private set; }

		public IEnumerable<ArduinoBoardVariant> Variants
		{
			get
			{
				var menu = Prefix + ".menu.cpu.";
				var cpus = file.Keys.Where(k => k.StartsWith(menu) && k.IndexOf('.', menu.Length) < 0).ToList();
				if (!cpus.Any())
				{
					return new[] { new ArduinoBoardVariant { Name = Get("build.mcu"), Mcu = Get("build.mcu"), F_CPU = Get("build.f_cpu") } };
				}
				return cpus.Select(k => new ArduinoBoardVariant
				{
					Name = file.GetPropertyValue(k),
					Mcu = file.GetPropertyValue(k + ".build.mcu") ?? Get("build.mcu"),
					F_CPU = file.GetPropertyValue(k + ".build.f_cpu") ?? Get("build.f_cpu")
				}).ToList();
			}
		}

		private string Get(string key)
		{
			return file.GetPropertyValue(Prefix + "." + key);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
