/*
 * Locates a CMSIS device folder for SAMD boards and turns it into header copy entries for the core
 * include folder. GetFiles runs SetPath first. SetPath tries the IDE's hardware\tools\CMSIS device
 * folder, then tools folders three levels above the board path. When no folder is found, GetFiles
 * returns an empty sequence. Calculate builds a fresh instance for each call, so nothing is kept
 * between boards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaFen.Project.Arduino.ProjectImport
{
	internal class ArduinoDFPFolderCalculator
	{
		private readonly string boardsBasePath;
		private string ideBasePath;
		private string dfpFolder;
		public ArduinoDFPFolderCalculator(string boardBasePath, string ideBasePath)
		{
			boardsBasePath = boardBasePath;
			this.ideBasePath = ideBasePath;
		}

		internal static IEnumerable<ArduinoFileCopyInfo> Calculate(string boardBasePath, string ideBasePath)
		{
			return (new ArduinoDFPFolderCalculator(boardBasePath, ideBasePath)).GetFiles();
		}

		private void SetPath()
		{
			dfpFolder = string.Empty;
			//Look in new location
			string dfpIdeNewPath = Path.Combine(ideBasePath, "hardware", "tools", "CMSIS", "Device", "Teltarex");
			// This location is used only when samd.h sits directly in it; otherwise the search
			// falls back to the board-relative tools folders.
			if(Directory.Exists(dfpIdeNewPath) && Directory.EnumerateFiles(dfpIdeNewPath, "samd.h", SearchOption.TopDirectoryOnly).Any())
			{
				dfpFolder = dfpIdeNewPath;
				return;
			}
			// Three levels up from the boards path, "CMSIS-Teltarex" is tried before "CMSIS". If both
			// are missing, the search stops.
			string cmsisPath = Path.Combine(boardsBasePath, "..","..","..","tools", "CMSIS-Teltarex");
			string foundFolder = "CMSIS-Teltarex";
			if (!Directory.Exists(cmsisPath))
			{
				cmsisPath = Path.Combine(boardsBasePath, "..","..","..","tools", "CMSIS");
				if (!Directory.Exists(cmsisPath))
				{
					return;
				}
				foundFolder = "CMSIS";
			}

			// An empty result leaves dfpFolder empty, which GetFiles treats as meaning there are
			// no files.
			string deviceFolder = getDeviceFolder(cmsisPath, foundFolder);
			if (deviceFolder == string.Empty)
			{
				return;
			}
			dfpFolder = deviceFolder;

		}

		private string getDeviceFolder(string baseFolder, string foundFolder)
		{
			// Only the first subdirectory returned by the enumeration is inspected, so when
			// several versions sit side by side, the choice follows the file system's enumeration
			// order.
			IEnumerable<string> subDirectories = Directory.EnumerateDirectories(baseFolder, "*", SearchOption.TopDirectoryOnly);

			if (!subDirectories.Any())
			{
				return string.Empty;
			}
			string firstSubDirectory = subDirectories.First();

			string deviceFolder;
			// The two layouts differ by one level: under the suffixed CMSIS package the device
			// folder sits below an extra CMSIS directory (<version>\CMSIS\Device\...), while plain
			// CMSIS has <version>\Device\... directly.
			if (foundFolder == "CMSIS-Teltarex")
			{
				deviceFolder = Path.Combine(firstSubDirectory, "CMSIS", "Device", "Teltarex");
			}
			else
			{
				deviceFolder = Path.Combine(firstSubDirectory, "Device", "Teltarex");
			}

			if (!Directory.Exists(deviceFolder))
			{
				return string.Empty;
			}
			return deviceFolder;
		}

		internal IEnumerable<ArduinoFileCopyInfo> GetFiles()
		{
			SetPath();

			if(string.IsNullOrEmpty(dfpFolder))
			{
				return Enumerable.Empty<ArduinoFileCopyInfo>();
			}

			List<ArduinoFileCopyInfo> directories = new List<ArduinoFileCopyInfo>();
			// The first two entries copy only sam.h and samd.h from the top of dfpFolder into
			// include\core\samd21; the custom filter overrides the header pattern.
			directories.Add(new ArduinoFileCopyInfo(ArduinoProjectFlavour.CORE_INC, ArduinoFileType.Header, dfpFolder, "samd21", "sam.h", SearchOption.TopDirectoryOnly, false, false));

			string specialFileSource = Path.Combine(dfpFolder, "samd21");
			directories.Add(new ArduinoFileCopyInfo(ArduinoProjectFlavour.CORE_INC, ArduinoFileType.Header, dfpFolder, "samd21", "samd.h", SearchOption.TopDirectoryOnly, false, false));

			if (Directory.Exists(specialFileSource))
			{
				// With an empty custom filter, this entry falls back to the default header pattern
				// and takes headers from every subfolder of samd21, but only when that folder
				// exists.
				directories.Add(new ArduinoFileCopyInfo(ArduinoProjectFlavour.CORE_INC, ArduinoFileType.Header, specialFileSource, "samd21", "", SearchOption.AllDirectories, false, false));
			}

			return directories.AsEnumerable();
		}
	}
}
