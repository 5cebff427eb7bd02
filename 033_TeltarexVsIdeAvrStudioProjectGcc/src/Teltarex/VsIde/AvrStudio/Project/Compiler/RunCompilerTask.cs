/*
 * Builds the AVRTaskInfo that the AVRMakeTask base class asks for, copying the task's MSBuild
 * properties into it. It also adds a custom "MemorySettings" entry and a table that maps
 * MSBuild-style tokens such as "$(Configuration)" to their current values. The "$(ToolchainDir)"
 * and "$(PackRepoDir)" entries are taken from the process environment and appear only when those
 * variables are set.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.Build.Framework;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.Compiler
{
	public class RunCompilerTask : AVRMakeTask
	{
		public string MemorySettings { get; set; }

		/// <summary>
		/// The returned object is rebuilt on every call from the current property values, so
		/// nothing is cached between calls.
		/// </summary>
		protected override AVRTaskInfo GetTaskInfo()
		{
           
			var customInfo = new Dictionary<string, string>
			{
				{"MemorySettings", MemorySettings}
			};
            // Add throws on a duplicate key, so each token is added exactly once, and the two
            // environment tokens are added only conditionally.
            var replaceableProperties = new Dictionary<string, string>();
            replaceableProperties.Add("$(MSBuildProjectName)", Project);
            replaceableProperties.Add("$(MSBuildProjectFullPath)", ProjectFile);
            replaceableProperties.Add("$(ToolchainSettings)", ToolchainSettings);
            replaceableProperties.Add("$(MSBuildProjectDirectory)", Directory);
            // ToLower is only called on a non-empty name, because calling it on null would throw;
            // a null or empty device is stored unchanged.
            if (!string.IsNullOrEmpty(AvrDevice))
            {
                replaceableProperties.Add("$(avrdevice)", AvrDevice.ToLower());
            }
            else
            {
                replaceableProperties.Add("$(avrdevice)", AvrDevice);
            }
            replaceableProperties.Add("$(Configuration)", Configuration);
            replaceableProperties.Add("$(OutputFileName)", OutputFileName);
            replaceableProperties.Add("$(OutputFileExtension)", OutputFileExtension);
            replaceableProperties.Add("$(OutputType)", OutputType);

            string toolchainPath = System.Environment.GetEnvironmentVariable("ToolchainDir");
            if(!string.IsNullOrEmpty(toolchainPath))
            {
                replaceableProperties.Add("$(ToolchainDir)", toolchainPath);
            }

            string packPath = System.Environment.GetEnvironmentVariable("PackRepoDir");
            if(!string.IsNullOrEmpty(packPath))
            {
                replaceableProperties.Add("$(PackRepoDir)", packPath);
            }

            var avrTaskInfo = new AVRTaskInfo
			{
				Project = Project,
				ProjectFile = ProjectFile,
				ToolchainSettings = ToolchainSettings,
				ContentList = ContentList,
				FolderList = FolderList,
				MiscList = MiscList,
				ProjectReferences = ProjectReferences,
				Directory = Directory,
				Device = AvrDevice,
				Configuration = Configuration,
				OutputFile = GetOutputFile(),
				OutputType = OutputType,
				Language = GetLanguage(Language),
				CustomInfo = customInfo,
				ReplaceableProjectProperties = replaceableProperties,
				ToolchainFlavour = ToolchainFlavour,
            };
			return avrTaskInfo;
		}

		/// <summary>
		/// Enum.Parse is case-sensitive here, so "C" matches but "c" does not; an unknown or null
		/// value throws out of GetTaskInfo.
		/// </summary>
		private Language GetLanguage(string value)
		{
			return (Language)System.Enum.Parse(typeof(Language), value);
		}

		/// <summary>
		/// The file name and extension are joined with no separator added, so "App" and ".elf" give
		/// "App.elf".
		/// </summary>
		private string GetOutputFile()
		{
			return OutputFileName + OutputFileExtension;
		}
	}
}
