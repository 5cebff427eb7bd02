/*
 * Base for the architecture flavours that turn a selected Arduino board and sketch into project
 * content. GetCopyableFilesInfo assembles copy entries for the sketch folder, detected libraries,
 * the core and the variant, then lets the subclass append its own. Symbols merges the environment,
 * USB and architecture symbols. Paths and values come from the shared wizard context. The IDE
 * version and library paths are computed once per instance and then reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Arduino.IDE.Info.Service;

namespace ObvaFen.Project.Arduino.ProjectImport
{
	internal abstract partial class ArduinoProjectFlavour
	{
		/// <summary>
		/// These destination prefixes end in a backslash and are joined with suffixes through
		/// Path.Combine in ArduinoFileCopyInfo.
		/// </summary>
		internal static readonly string CORE_SRC = @"src\core\";
		internal static readonly string CORE_INC = @"include\core\";
		internal static readonly string VARIANT_SRC = @"src\variants\";
		internal static readonly string VARIANT_INC = @"include\variants\";
		protected readonly IArduinoWizardContext context;
		private string versionNumberWithoutDots;
		private IEnumerable<string> libraryPaths;

		internal abstract bool CustomLinkerFileCommand { get; }
		internal abstract string ToolchainName { get; }

		internal abstract void SetOptions(ref Extensibility.Toolchain.ProjectToolchainOptions options);

		internal ArduinoProjectFlavour(IArduinoWizardContext context)
		{
			this.context = context;
		}

		internal virtual string LinkerFile()
		{
			return "";
		}

		internal IEnumerable<ArduinoFileCopyInfo> GetCopyableFilesInfo()
		{
			IList<ArduinoFileCopyInfo> list = new List<ArduinoFileCopyInfo>();

			// Headers next to the sketch go to include\. Entries are collected in this fixed
			// order, and subclass entries always come last.
			list.Add(new ArduinoFileCopyInfo(@"include\", ArduinoFileType.Header, Path.GetDirectoryName(context.FullPathToSketch)));

			AddLibraryFiles(list);
			AddCoreFiles(list);
			AddVariantSourceFiles(list);

			list.Add(new ArduinoFileCopyInfo(Path.Combine(VARIANT_SRC, "PreprocessingAssembly"), ArduinoFileType.PreprocessingAssembly, VariantDir));
			list.Add(new ArduinoFileCopyInfo(Path.Combine(CORE_SRC, "PreprocessingAssembly"), ArduinoFileType.PreprocessingAssembly, CoreDir));

			AddArchitectureSpecificFiles(list);

			return list.AsEnumerable();
		}

		internal virtual void AddArchitectureSpecificFiles(IList<ArduinoFileCopyInfo> list)
		{
		}

		internal virtual IEnumerable<string> GetArchitectureSpecificIncludePaths()
		{
			return Enumerable.Empty<string>();
		}

		/*
		 * Symbols
		 */

		internal IEnumerable<string> Symbols
		{
			get
			{
				// Union drops duplicate strings, so a symbol produced by two sources appears once,
				// and the environment symbols come first.
				return GetEnvSymbols().Union(GetUsbSymbols()).Union(GetArchitectureSpecificSymbols());
			}
		}

		internal virtual IEnumerable<string> GetArchitectureSpecificSymbols()
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Wraps the arguments in a new list, the value shape that each OtherProperties key is
		/// assigned.
		/// </summary>
		protected List<string> List(params string[] entries)
		{
			return new List<string>(entries);
		}

		protected string VariantDir
		{
			get
			{
				var board = context.SelectedBoard;
				return Path.Combine(board.InstalledPath, "variants", board.BuildVariant.Name);
			}
		}

		protected string CoreDir
		{
			get
			{
				// A core of the form "arduino:avr" lives in the IDE's own hardware tree: the
				// prefix is removed, giving IDE\hardware\arduino\<Platform>\cores\avr. Any other
				// core name is looked up under the board's installed path.
				if (context.SelectedBoard.Core.StartsWith("arduino:"))
				{
					return Path.Combine(context.ArduinoIdeBaseDirectory, "hardware", "arduino", context.SelectedBoard.Platform, "cores", context.SelectedBoard.Core.Remove(context.SelectedBoard.Core.IndexOf("arduino:", StringComparison.Ordinal), "arduino:".Length));
				}
				return Path.Combine(context.SelectedBoard.InstalledPath, "cores", context.SelectedBoard.Core);
			}
		}

		private IEnumerable<string> GetUsbSymbols()
		{
			var board = context.SelectedBoard;
			if (board == null)
			{
				return Enumerable.Empty<string>();
			}
			List<string> usbSymbols = new List<string>();

			if (board.HasUSB)
			{
				Board.Service.BoardUsbInfo usbinfo = board.UsbInfo;
				// VID and PID go in unchanged. Product and manufacturer become escaped C string
				// literals with their outer quotes trimmed first, so product "My Board" yields
				// USB_PRODUCT="\"My Board\"". A null or empty product is left out.
				usbSymbols.Add($"USB_VID={usbinfo.VID}");
				usbSymbols.Add($"USB_PID={usbinfo.PID}");
				string product = usbinfo.Product;
				if (!string.IsNullOrEmpty(product))
				{
					usbSymbols.Add($"USB_PRODUCT=\"\\\"{product.Trim('"')}\\\"\"");
				}
				usbSymbols.Add($"USB_MANUFACTURER=\"\\\"{usbinfo.Manufacturer.Trim('"')}\\\"\"");
			}

			return usbSymbols;
		}

		private IEnumerable<string> GetEnvSymbols()
		{
			return new string[]
			{
			$"F_CPU={context.SelectedVariant.F_CPU}",
			$"ARDUINO={GetIDEVersion()}",
			$"ARDUINO_{context.SelectedBoard.Board}",
			$"ARDUINO_ARCH_{context.SelectedBoard.Platform.ToUpper()}",
			};
		}

		private string GetIDEVersion()
		{
			// Version "1.8.13" becomes 1*10000 + 8*100 + 13 = 10813. If any part is not an
			// integer, the parts are joined with zeros instead, so "1.8.x" gives "1080x". A
			// version without exactly three parts leaves the field null, so ARDUINO= gets no value
			// and the lookup repeats on the next call.
			if (versionNumberWithoutDots == null)
			{
				ArduinoIDE ide = new ArduinoIDE(context.ArduinoIdeBaseDirectory);
				string[] numeric = ide.Version.Split('.');
				if (numeric.Length == 3)
				{
					int major, minor, patch;
					versionNumberWithoutDots = (int.TryParse(numeric[0], out major) && int.TryParse(numeric[1], out minor) && int.TryParse(numeric[2], out patch))
						? (major * 10000 + minor * 100 + patch).ToString()
						: $"{numeric[0]}0{numeric[1]}0{numeric[2]}";
				}
			}
			return versionNumberWithoutDots;
		}

		private void AddLibraryFiles(IList<ArduinoFileCopyInfo> list)
		{
			foreach (string path in GetLibraryPaths())
			{
				string libraryName = GetLibraryNameReliably(path);
				// Each library gets two entries under its own name: headers go to
				// include\libraries\<name> and sources to src\libraries\<name>.
				list.Add(new ArduinoFileCopyInfo(@"include\libraries", ArduinoFileType.Header, path, libraryName));
				list.Add(new ArduinoFileCopyInfo(@"src\libraries", ArduinoFileType.SourceFile, path, libraryName));
			}
		}

		private static string GetLibraryNameReliably(string path)
		{
			char[] separator = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			// Empty entries are removed so a trailing separator does not produce an empty last
			// part. "...\libraries\Servo" gives "servo" (lowercased), while
			// "...\libraries\Servo\src" takes the parent name "Servo" without lowercasing.
			string[] parts = path.Split(separator, StringSplitOptions.RemoveEmptyEntries);

			var libraryName = parts.Last().ToLower();

			if (libraryName == "src")
			{
				/* ProjectFilesCopy.CopyFiles with search option AllDirectories, is crashing when source contains multiple subdirectories. For the sake of simplicity, we're simply circumventing this issue as we're aware that all respective folders are named as the library */
				libraryName = parts.ElementAt(parts.Count() - 2);
			}
			return libraryName;
		}

		#region FileCopyInfos
		private void AddVariantSourceFiles(IList<ArduinoFileCopyInfo> list)
		{
			list.Add(new ArduinoFileCopyInfo(VARIANT_SRC, ArduinoFileType.SourceFile, VariantDir));
		}

		private void AddCoreFiles(IList<ArduinoFileCopyInfo> list)
		{
			list.Add(new ArduinoFileCopyInfo(CORE_INC, ArduinoFileType.Header, CoreDir));
			list.Add(new ArduinoFileCopyInfo(CORE_SRC, ArduinoFileType.SourceFile, CoreDir));
		}
		#endregion

		#region LibraryCopying

		private IEnumerable<string> GetLibraryPaths()
		{
			// The library search runs once per instance, and later calls return the stored list.
			if (libraryPaths == null)
			{
				List<string> ls = new List<string>();
				var iter = new ArduinoLibrariesFinder(context.FullPathToSketch, context.ArduinoIdeBaseDirectory);
				foreach (string path in iter.GetLibraries())
				{
					ls.Add(path);
				}
				libraryPaths = ls.AsEnumerable();
			}
			return libraryPaths;
		}

		#endregion

	}
}
