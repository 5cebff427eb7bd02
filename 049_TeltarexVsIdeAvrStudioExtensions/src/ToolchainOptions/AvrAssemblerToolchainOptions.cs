using System;
using System.Collections.Generic;
using System.IO;
using ObvaFen.Extensibility.Toolchain;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainOptions
{
	using System.Runtime.InteropServices;
	using Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper;

	/// <summary>
	/// Contains the options ObvaFen needs to provide to this compiler's
	/// command line
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisibleAttribute(true)]
	public class AvrAssemblerToolchainOptions : AssemblerToolchainOptions
	{
    	private ToolchainPackage _toolchainPackage;

		/// <summary>
		/// IncludePaths and SymbolDefines are not set here and must be assigned before AddOptions,
		/// RemoveOptions or CommandLine use them.
		/// </summary>
		public AvrAssemblerToolchainOptions(IDictionary<string, string> replacements, ToolchainPackage toolchainPackage)
		{
            Replacements = replacements;
            _toolchainPackage = toolchainPackage;
		}

		#region Propertys
		public override string IncludeFile { get; set; }

		public override string ToString()
		{
			return AssemblerToolchainSettingsHelper.GetAsToolchainSettingsXml(this);
		}

		/// <summary>
		/// Add options to the compiler command line
		/// </summary>
		/// <remarks>Each value in the enumerable may be an empty string or null, but the
		/// key associated with that value(s) must exist in order for the option to be
		/// added.
		/// </remarks>
		public override void AddOptions(IDictionary<string, IList<string>> optionsToAdd)
		{
			// Paths already present are skipped, so adding the same include twice keeps one entry.
			if (optionsToAdd.ContainsKey("include"))
			{
				var includes = optionsToAdd["include"].Where(include => !IncludePaths.Contains(include));
				foreach(var toadd in includes)
				{
					IncludePaths.Add(toadd);
				}
			}
			if (optionsToAdd.ContainsKey("header"))
			{
				// Only the first header is used; its file name becomes the include file and its
				// folder joins the include paths.
				IncludeFile = Path.GetFileName(optionsToAdd["header"].FirstOrDefault());
                string IncludeFilePath = Path.GetDirectoryName(optionsToAdd["header"].FirstOrDefault());

                if (!IncludePaths.Contains(IncludeFilePath))
                {
                    IncludePaths.Add(IncludeFilePath);
                }
			}
		}

		/// <summary>
		/// Removes options from the compiler command line
		/// </summary>
		/// <remarks>Each value in the enumerable may be an empty string or null, but the
		/// key associated with that value(s) must exist in order for the option to be
		/// removed.
		/// </remarks>
		public override void RemoveOptions(IDictionary<string, IList<string>> optionsToRemove)
		{
			if (optionsToRemove.ContainsKey("include"))
			{
				var removable_includes = optionsToRemove["include"].Where(include => IncludePaths.Contains(include));
				foreach (var toremove in removable_includes)
				{
					IncludePaths.Remove(toremove);
				}
			}

			if (optionsToRemove.ContainsKey("header"))
			{
				// Clears the include file and drops its folder, even when another include entry
				// shares that folder.
				IncludeFile = "";
				string IncludeFilePath = Path.GetDirectoryName(optionsToRemove["header"].FirstOrDefault());

				if (IncludePaths.Contains(IncludeFilePath))
				{
                    IncludePaths.Remove(IncludeFilePath);
				}
			}
		}

		public override IList<string> IncludePaths { get; set; }

		public override IList<string> SymbolDefines { get; set; }
		#endregion    

		#region Misc
		public override string CommandLine
		{
            get
            {
                // Requires Replacements to hold a "($DEVICE)" key; a missing key throws on read.
                return AssemblerToolchainSettingsHelper.GetAsCommandLineOption(IncludeFile, IncludePaths, OtherProperties, _toolchainPackage, Replacements["($DEVICE)"]);
            }
		}
		#endregion
	}
}
