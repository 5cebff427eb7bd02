using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell;
using ProjectImporter.Core.ProjectConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
	/// <summary>
	/// This class provides method that converts studio4 AssemblerToolchain property values to studio 5.
	/// </summary>
	public class AssemblerToolchainConverter : IToolchainConverter
	{
		#region Variables

		private readonly AvrStudio4.AvrAssemblerInfo _assemblerInfo;
		private readonly string _sourceFolder;
		private readonly string _studio5ProjectFolder;
		private readonly string _deviceName;
		private IAssemblerToolchain _assemblerToolchain;
		public IAssemblerToolchain AssemblerToolchain
		{
			get
			{
				if (_assemblerToolchain == null)
				{
					// Resolved lazily from the toolchain service on first use; the internal setter
					// lets another toolchain be supplied instead.
					_assemblerToolchain = (IAssemblerToolchain)ATServiceProvider.ToolchainService.GetDefaultToolchain("com.Teltarex.AVRAssembler");
				}
				return _assemblerToolchain;
			}
			internal set { _assemblerToolchain = value; }
		}
		/// <summary>
		///  This field has the toolchain configuration with properties to be set in current project type.
		/// </summary>
		private readonly ToolchainConfiguration _toolchainConfiguration = new ToolchainConfiguration();

		#endregion

		/// <summary>
		/// Overloaded Constructor
		/// </summary>
		/// <param name="assemblerInfo"></param>
		/// <param name="sourceFolder"></param>
		/// <param name="studio5ProjectFolder"></param>
		/// <param name="deviceName"></param>
		public AssemblerToolchainConverter(AvrStudio4.AvrAssemblerInfo assemblerInfo, string sourceFolder, string studio5ProjectFolder, string deviceName)
		{
			_assemblerInfo = assemblerInfo;
			_studio5ProjectFolder = studio5ProjectFolder;
			_sourceFolder = sourceFolder;
			_deviceName = deviceName;
		}

		/// <summary>
		/// Get property Id from property name
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		private IEnumerable<string> GetAssemblerPropertyId(string action)
		{
			// Yields the keys of every configuration property whose Action equals the given value;
			// the result is lazy and may be empty.
			return _toolchainConfiguration.Properties.Where(toolchainConfigurationProperty => toolchainConfigurationProperty.Value.Action == action).Select(toolchainConfigurationProperty => toolchainConfigurationProperty.Key);
		}

		/// <summary>
		/// This method is used for converting the AVRStudio4 toolchain settings to Norvadort Studio 5 project settings 
		/// </summary>
		/// <returns>It returns the AVRStudio5ToolchainOptions </returns>
		public ProjectImporter.Core.ProjectConfig.AVRStudio5ToolchainOptions Convert()
		{
			var projectToolchainSettings = this.GetHackedProjectToolchainOptions();
			AVRStudio5ToolchainOptions avrstudio5AssemblerSettings = new AVRStudio5ToolchainOptions(projectToolchainSettings);
			return avrstudio5AssemblerSettings;
		}

		/// <summary>
		/// Get the avr studio4 Toolchain setting for the given option (Assembler)
		/// </summary>
		/// <returns>avrstudio5 ProjectToolchainSeetings</returns>
		private AssemblerToolchainOptions GetHackedProjectToolchainOptions()
		{
			try
			{
				// Options start from the toolchain defaults for the device, and the imported
				// values below overwrite them.
				var projectToolchainSettings = AssemblerToolchain.CreateAssemblerToolchainOptions(string.Empty, _deviceName);

				// Each assembler version stores its include path in its own field; any other
				// version adds no include path.
				switch (_assemblerInfo.AssemblerVersion)
				{
					case 1:
						if (!string.IsNullOrWhiteSpace(_assemblerInfo.IncludePath))
						{
							// The path is made relative to an "OutPutFolder" below the new project
							// folder, so relative paths gain one more ".." than from the project
							// folder itself. Example: project C:\P, include C:\P\inc gives ..\inc.
							var resulpath = GetRelativePath(_assemblerInfo.IncludePath, _sourceFolder, _studio5ProjectFolder + Path.DirectorySeparatorChar + "OutPutFolder");
							// A trailing separator is removed so the stored path ends in a folder
							// name.
							var tempPath = TrimTrailingBackSlash(resulpath);
							projectToolchainSettings.IncludePaths.Add(tempPath);
						}
						break;

					case 2:
						if (!string.IsNullOrWhiteSpace(_assemblerInfo.V2IncludePath))
						{
							var between = GetRelativePath(_assemblerInfo.V2IncludePath, _sourceFolder, _studio5ProjectFolder + Path.DirectorySeparatorChar + "OutPutFolder");
							var tempPath = TrimTrailingBackSlash(between);
							projectToolchainSettings.IncludePaths.Add(tempPath);
						}
						break;
					default: break;
				}

				SetPropertyValue(projectToolchainSettings, "avrasm.assembler.general.WrapRelativeJumps", _assemblerInfo.WrapRelativeJump);
				SetPropertyValue(projectToolchainSettings, "avrasm.assembler.general.GenerateListFile", _assemblerInfo.GenerateListFile);
				SetPropertyValue(projectToolchainSettings, "avrasm.assembler.general.HexOutputFormat", _assemblerInfo.OutputType);
				SetPropertyValue(projectToolchainSettings, "avrasm.assembler.general.UnsupportedInstructions", _assemblerInfo.UnSupportedInstructions);
				// Every value is stored as a one-item list, replacing any default already held
				// under that key.
				SetPropertyValue(projectToolchainSettings, "avrasm.assembler.general.OtherFlags", _assemblerInfo.V2Parameters);

				//set default flags.
				projectToolchainSettings.IncludeFile = "($IncludeFile)";

				return projectToolchainSettings;
			}
			catch (Exception ex)
			{
				// Any failure is wrapped so the caller sees one message, with the cause kept as
				// the inner exception.
				throw new Exception("Failed to get the Assembler ProjectToolchainOptions", ex);
			}

		}

		/// <summary>
		/// This method sets the given property of the assembler toolchain options.
		/// </summary>
		private void SetPropertyValue(AssemblerToolchainOptions assemblerToolchain, string propertyId, string propertyValue)
		{
			assemblerToolchain.OtherProperties[propertyId] = new List<string>() { propertyValue };
		}

		/// <summary>
		///  This method returns a relatve path to new project folder 
		/// </summary>
		/// <param name="filePathRelativeToOldProjectPath"></param>
		/// <param name="oldProjectPath"></param>
		/// <param name="newProjectPath"></param>
		/// <returns></returns>
		private static string GetRelativePath(string filePathRelativeToOldProjectPath, string oldProjectPath, string newProjectPath)
		{
			var filePathFull = Path.GetFullPath(Path.Combine(oldProjectPath, filePathRelativeToOldProjectPath));
			// MakeRelative can return an absolute path when no relative form exists, such as
			// across drives.
			var relativePath = Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelative(newProjectPath, filePathFull);
			return relativePath;
		}

		/// <summary>
		/// This method trims trailing back slash from the given string.
		/// </summary>
		/// <param name="path">Original string with trailing back slash.</param>
		/// <returns>String which is obtained after removing trailing back slash.</returns>
		private static string TrimTrailingBackSlash(string path)
		{
			// TrimEnd removes every trailing separator of the matched kind, not just one.
			if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				return path.TrimEnd(Path.DirectorySeparatorChar);
			else if (path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				return path.TrimEnd(Path.AltDirectorySeparatorChar);
			else
				return path;
		}
	}
}
