/*
 * Locates the Arduino IDE preferences file and reads selected settings from it as plain text. The
 * constructor looks for an Arduino15 folder holding preferences.txt, first under roaming and then
 * under local application data, and records whether it was found. Each public property returns an
 * empty value when no file was found; otherwise a private getter passes a regex to GetProp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Arduino.IDE
{
	public sealed class ArduinoPreferences
	{
		//=========================================================================
		public IEnumerable<string> RecentSketches
		{
			get
			{
				if (havePreferences)
				{
					return GetRecentSketches();
				}
				else
				{
					return Enumerable.Empty<string>();
				}
			}
		}
		//=========================================================================
		private IEnumerable<string> GetRecentSketches()
		{
			// Takes the first matching line; for "recent.sketches=a.ino,b.ino" the value
			// "a.ino,b.ino" splits into two entries, and an absent key gives an empty sequence.
			string recentsketches = GetProp("^recent\\.sketches", false);

			if (!string.IsNullOrEmpty(recentsketches))
			{
				return recentsketches.Split(',').AsEnumerable();
			}
			else
			{
				return Enumerable.Empty<string>();
			}
		}
		//=========================================================================
		public string LastUsedSketch
		{
			get
			{
				if (havePreferences)
				{
					var lastSketch = GetLastUsedSketch();
					// File.Exists is false for an empty string, so a missing key and a deleted
					// sketch both give an empty result.
					var fileExists = File.Exists(lastSketch);
					return fileExists ? lastSketch : string.Empty;
				}
				else
				{
					return string.Empty;
				}
			}
		}
		//=========================================================================
		public string InstallationPath
		{
			get
			{
				if (havePreferences)
				{
					return GetInstallationPath();
				}
				else
				{
					return string.Empty;
				}
			}
		}
		//=========================================================================
		public string LastUsedBoardName
		{
			get
			{
				if (havePreferences)
				{
					return GetLastUsedBoardName();
				}
				else
				{
					return string.Empty;
				}
			}
		}
		//=========================================================================
		private string GetLastUsedBoardName()
		{
			return GetProp("^board=");
		}
		//=========================================================================
		//=========================================================================
		private string preferencesFile;
		private bool havePreferences;
		//=========================================================================
		public ArduinoPreferences()
		{
			havePreferences = false;

			CheckAppData(Environment.SpecialFolder.ApplicationData);

			// The local folder is tried only when the roaming folder gave no preferences file, and
			// its check then replaces preferencesFile.
			if (!havePreferences)
			{
				CheckAppData(Environment.SpecialFolder.LocalApplicationData);
			}
		}
		//=========================================================================
		void CheckAppData(Environment.SpecialFolder specialFolder)
		{
			// Only a direct child named Arduino15 matches; deeper subfolders are not searched.
			IEnumerable<string> possiblehits = Directory.EnumerateDirectories(Environment.GetFolderPath(specialFolder), "Arduino15", SearchOption.TopDirectoryOnly);

			if (!possiblehits.Any())
			{
				return;
			}

			string folder = possiblehits.First();

			preferencesFile = Path.Combine(folder, "preferences.txt");

			if (File.Exists(preferencesFile))
			{
				havePreferences = true;
			}
		}
		//=========================================================================
		private string GetInstallationPath()
		{
			// Passes true so that, among several matching last.ide entries, the one nearest the
			// end of the file is used.
			string path = GetProp("last\\.ide(.)*hardwarepath", true);

			if (string.IsNullOrEmpty(path))
			{
				return string.Empty;
			}
			else if (!Directory.Exists(path))
			{
				return string.Empty;
			}


			// The returned values is build from these elements:
			//	last.ide.{major}.{minor}.{revision}.hardwarePath

			// Discard the '\hardware' part
			path = Path.GetDirectoryName(path);

			return path;
		}
		//=========================================================================
		private string GetLastUsedSketch()
		{
			return GetProp("last\\.sketch(.)*path");
		}
		//=========================================================================
		private string GetProp(string propPattern, bool last = false)
		{
			// Each call rereads the whole file, and the pattern may match anywhere in a line
			// unless it starts with ^.
			var query = File.ReadAllLines(preferencesFile).Where(line => Regex.IsMatch(line, propPattern));

			if (!query.Any())
			{
				return string.Empty;
			}


			string candidate = string.Empty;

			if (last)
			{
				// Only the text between the first and second '=' is kept; a line without '=' gives
				// null, which becomes an empty string below.
				candidate = query.Last().Split('=').ElementAtOrDefault(1);
			}
			else
			{
				candidate = query.First().Split('=').ElementAtOrDefault(1);
			}

			return candidate ?? string.Empty;
		}
		//=========================================================================
	}
}
