/*
 * Base class for imported AVR Studio 4 projects. It parses management, code-creation and
 * debug-target data from the project file, lets subclasses add their own fields, and exposes hooks
 * the importer uses to build converters. Loading runs Populate, which fills the base fields, then
 * the subclass fields, then logs a usage metric. Most hooks return null or empty by default.
 * AVRStudio4ObjectProject overrides only the output name, the device name and a fixed "Debug"
 * configuration.
 */
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
	public abstract class AvrStudio4Project
	{
		protected Avr4ProjectFileHandler ProjectFileHandler;

		public ManagementInfo Management { get; private set; }
		public CodeCreationInfo CodeCreation { get; private set; }

		public DebugTargetInfo DebugTarget { get; private set; }

		protected string Studio5ProjectFolder { get; private set; }
		protected string Studio4ProjectFolder { get; private set; }

		/// <summary>
		/// Creates empty info objects so the properties are not null before loading; LoadProject
		/// later replaces them with parsed ones.
		/// </summary>
		protected AvrStudio4Project(string studio5ProjectFolder, string studio4ProjectFolder)
		{
			Management = new ManagementInfo();
			CodeCreation = new CodeCreationInfo();
			DebugTarget = new DebugTargetInfo();
			Studio5ProjectFolder = studio5ProjectFolder;
			Studio4ProjectFolder = studio4ProjectFolder;
		}

		/// <summary>
		/// This constructor sets no folders, so Studio5ProjectFolder and Studio4ProjectFolder stay
		/// null.
		/// </summary>
		protected AvrStudio4Project(Avr4ProjectFileHandler avr4ProjectFileHandler)
		{
			LoadProject(avr4ProjectFileHandler);
		}

		/// <summary>
		/// Parses the given XML text into a new handler, which replaces any earlier one, and then
		/// repopulates every field.
		/// </summary>
		protected void LoadProject(string projectXml)
		{
			ProjectFileHandler = new Avr4ProjectFileHandler(projectXml);
			Populate();
		}

		protected void LoadProject(Avr4ProjectFileHandler avr4ProjectFileHandler)
		{
			ProjectFileHandler = avr4ProjectFileHandler;
			Populate();
		}

		private void PopulateBaseFields()
		{
			Management = ProjectFileHandler.ParseManagementInfo();
			CodeCreation = ProjectFileHandler.ParseCodeCreationInfo();
			DebugTarget = ProjectFileHandler.ParseDebugTargetInfo();
		}

		private void Populate()
		{
			// Base fields come first so subclass parsing can read them, and Log runs last so
			// DeviceName and Language reflect subclass data.
			PopulateBaseFields();
			PopulateProjectSpecificFields();
			Log();
		}


		protected virtual void PopulateProjectSpecificFields()
		{
		}

		public virtual SourceTree GetSourceTree()
		{
			return new SourceTree(Enumerable.Empty<SourceNode>());
		}

		public virtual IEnumerable<string> GetFileList()
		{
			return new List<string>();
		}

		public virtual string OutputFileName => string.Empty;

		public virtual string DeviceName => string.Empty;

		public virtual string Language => string.Empty;

		public virtual GeneralSettingsConverter CreateGeneralSettingsConverter()
		{
			// Uses the virtual members, so a subclass's device, output name and configuration
			// names reach the converter; DebugTarget, Management and CodeCreation must not be
			// null.
			return new GeneralSettingsConverter(DeviceName, DebugTarget.CurrentTarget, OutputFileName, Management.ProjectName, GetActiveConfigName(), GetConfigNames(), CodeCreation.ObjectFile, Language);
		}

		protected void  Log()
		{
			// If no metric service is registered, the null-conditional call below skips logging.
			// Build is sent with its spaces removed, so "4.18 Build 716" becomes "4.18Build716".
			var metricService = global::ObvaFen.Services.ATServiceProvider.GetService<Teltarex.AVRStudio.Branding.UsageExperiencePackage.SMetricService, Teltarex.AVRStudio.Branding.UsageExperiencePackage.IMetricService>();
			metricService?.LogAsync("project-import", new Dictionary<string, string>
			{
				["device"] = this?.DeviceName,
				["language"] = this?.Language,
				["project_type"] = this?.Management?.ProjectTypeName,
				["avrstudio4_version"] = this?.Management?.Build?.Replace(" ", ""),
				["debug_target"] = this?.DebugTarget?.CurrentTarget,
				["type"] = "avrstudio4project",
				["id"] = Teltarex.AVRStudio.Branding.UsageExperiencePackage.MetricHelpers.GetMachineId()
			});
		}

		public virtual IToolchainConverter CreateToolChainConverter(string configName, string targetFolder)
		{
			return null;
		}

		public virtual IEnumerable<string> GetConfigNames()
		{
			return new List<string>();
		}

		public virtual string GetActiveConfigName()
		{
			return string.Empty;
		}

		protected SourceTree ConstructSourceTree(IEnumerable<string> files)
		{
			// Each file becomes one flat FileNode, in input order, with no folder grouping.
			return new SourceTree(files.Select(fileName => new FileNode(fileName)));
		}

		public virtual IAVRStudio4To5MemorySettingsConverter GetMemorySettingsConverter()
		{
			return null;
		}

		public virtual IAVRStudio4MemorySettings GetMemorySettingsByConfigurationName(string configName)
		{
			return null;
		}

		public virtual ExternalMakeFileConverter GetExternalMakeFileConverter(string configName, string SourceFolder, string TargetFolder)
		{
			return null;
		}

		public virtual FilesConverter GetFileConverter()
		{
			return null;
		}

		public virtual FileLevelSettingConverter GetFileLevelSettingConverter(string configName)
		{
			return null;
		}

		public virtual ProjectLevelToolchainSettingsConverter GetProjectLevelToolchainSettingsConverter()
		{
			return null;
		}

		public virtual AssemblerBuildEventsConverter GetBuildEventsConverter()
		{
			return null;
		}

		internal int GetConfigCount()
		{
			// Counts by enumerating GetConfigNames; the base class gives zero.
			return GetConfigNames().Count();
		}
	}

	/// <summary>
	/// A project built only from an object file. It takes the device from the debug target's part
	/// and the output name from the object file.
	/// </summary>
	public class AVRStudio4ObjectProject : AvrStudio4Project
	{
		public AvrGccPluginInfo AvrGccPlugin { get; private set; }

		public AVRStudio4ObjectProject(Avr4ProjectFileHandler avr4ProjectFileHandler, string studio5ProjectFolder, string studio4ProjectFolder)
			: base(studio5ProjectFolder, studio4ProjectFolder)
		{
			LoadProject(avr4ProjectFileHandler);
		}

		public override string OutputFileName => CodeCreation.ObjectFile;

		public override string DeviceName => DebugTarget.CurrentPart;

		public override string GetActiveConfigName()
		{
			// Always returns "Debug", although GetConfigNames is not overridden here and still
			// gives an empty list.
			return "Debug";
		}
	}
}
