using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.Framework;
using ProjectImporter.Core.ProjectConfig;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter
{
	/// <summary>
	/// This class provides all the information required for the AVRConversion Engine 
	/// </summary>
	public class AVRStudio4ProjectInfoProvider : IAsSourceProjectInfoProvider
	{
		AvrStudio4Project sourceProject = null;
		ConversionSettings settings = null;

		/// <summary>
		/// Gets the project name provided during project creation
		/// </summary>
		public string ProjectName
		{ 
			get;private set;
		}

		public AVRStudio4ProjectInfoProvider(ConversionSettings settings, AvrStudio4Project sourceProject)
		{           
			this.settings = settings;
			this.ProjectName = settings.ProjectName;      
			this.sourceProject = sourceProject;
		}
			   
		/// <summary>
		/// Returns an AVRStudio5GeneralSettings object.   
		/// </summary>
		/// <returns>AVRStudio4 settings from General Tab</returns>
		public virtual Option<AVRStudio5GeneralSettings> GetGeneralSettings()
		{
            // General settings are always wrapped, unlike the other getters which may return an
            // empty option.
            return Option.Create<AVRStudio5GeneralSettings>(sourceProject.CreateGeneralSettingsConverter().Convert());            			
		}

		/// <summary>
		/// Returns the toolchain settings for a specific configuration.
		/// </summary>
		/// <param name="configName">Configuration name</param>
		/// <returns>AvrStudio5Config object containing the toolchain option for specific configuration.</returns>
		public virtual Option<AVRStudio5ToolchainOptions> GetToolchainSettings(string configName)
		{
			// Directory of the source project file, without a trailing separator.
			string targetDir = Path.GetDirectoryName(settings.SourceProjectPath);
			IToolchainConverter toolchainConverter = sourceProject.CreateToolChainConverter(configName, targetDir);
			
			// A null converter means this configuration has no toolchain settings, and an empty
			// option is returned.
			if (toolchainConverter != null)
			{
				//ToolchainSettings conversion from AvrStudio4 to Avr5
				AVRStudio5ToolchainOptions toolchainOptions = toolchainConverter.Convert();

				//Memory settings is part of linker section in Avr5 so it 
				//needs to be handled separately and this should be called after convert.
				IAVRStudio4MemorySettings avrStudio4MemorySettings = sourceProject.GetMemorySettingsByConfigurationName(configName);
				// Memory settings are applied only after the toolchain conversion, because they
				// write into the linker section it produces; converting later would discard them.
				IAVRStudio4To5MemorySettingsConverter avrStudio4To5MemorySettings = sourceProject.GetMemorySettingsConverter();		
				if (avrStudio4To5MemorySettings != null)
				{
					avrStudio4To5MemorySettings.SetAVRStudio4MemorySettings(avrStudio4MemorySettings);

					//Let the AVR Studio4 Memory Settings updates the Linker Settings
					if (toolchainOptions.ToolchainOptions != null)
					{
						// Skipped when the conversion produced no toolchain options, so memory
						// settings are silently dropped in that case.
						avrStudio4To5MemorySettings.Convert(toolchainOptions.ToolchainOptions.Linker);
					}
				}
				
                return Option.Create<AVRStudio5ToolchainOptions>(toolchainOptions);        
			}			
			return new Option<AVRStudio5ToolchainOptions>();
		}
		
		public virtual Option<IEnumerable<string>> GetAllConfigurations()
		{
            // An empty or null list is reported as an empty option, not an empty sequence.
            IEnumerable<string> configurations = sourceProject.GetConfigNames();
            if (configurations != null && configurations.Count() > 0)
            {
                // Project config names are read a second time here, not reused from the check
                // above.
                return Option.Create<IEnumerable<string>>(sourceProject.GetConfigNames()); 
            }

            return new Option<IEnumerable<string>>();           
		}

		/// <summary>
		/// Returns the file informations.
		/// </summary>
		/// <returns>File Information</returns>
		public virtual Option<AVRStudio5FileInformation> GetFilesInformation()
		{
            // Null when the project type has no file converter.
            FilesConverter converter = sourceProject.GetFileConverter();   
            if (converter != null)
            {
                return Option.Create<AVRStudio5FileInformation>(converter.Convert());
            }
            return new Option<AVRStudio5FileInformation>();
		}     

		/// <summary>
		/// Returns the project level toolchain settings such as external makefile settings.
		/// </summary>
		/// <returns>AvrStudio5ProjectLevelToolchainSettings</returns>
		public virtual Option<AvrStudio5ProjectLevelToolchainSettings> GetProjectLevelToolchainSettings()
		{
			// Project-level options such as external makefile settings; absent for types without a
			// converter.
			ProjectLevelToolchainSettingsConverter converter = sourceProject.GetProjectLevelToolchainSettingsConverter();

			if (converter != null)
			{				
				return Option.Create<AvrStudio5ProjectLevelToolchainSettings>(converter.Convert());	
			}
			return new Option<AvrStudio5ProjectLevelToolchainSettings>();
		}     

		public virtual Option<AVRStudio5ExternalMakeFileSettings> GetExternalMakeFileSettings(string configName)
		{
			// External makefile paths are resolved against the source directory and rewritten
			// relative to the new project path.
			string targetDir =  Path.GetDirectoryName(settings.SourceProjectPath);
			string projectPath = settings.ProjectPath;
			ExternalMakeFileConverter externalMake = sourceProject.GetExternalMakeFileConverter(configName,targetDir,projectPath);

			if (externalMake != null)
			{
				return Option.Create<AVRStudio5ExternalMakeFileSettings>(externalMake.Convert());	
			}
			return new Option<AVRStudio5ExternalMakeFileSettings>();
		}

		/// <summary>
		/// Returns the file level toolchain settings such as assembler additional option settings.
		/// </summary>
		/// <returns>FileLevelToolchainSettings</returns>
		public virtual Option<AVRStudio5FileLevelSettings> GetFileLevelToolchainSettings(string configName)
		{                    
			// Per-file settings for one configuration, such as additional assembler options.
			FileLevelSettingConverter converter = sourceProject.GetFileLevelSettingConverter(configName);	
			if (converter != null)
			{				
				return Option.Create<AVRStudio5FileLevelSettings>(converter.Convert());	
			}
			return new Option<AVRStudio5FileLevelSettings>();  
		}

		/// <summary>
		/// Gets the Pre Build and Post Build Events Settings of the Project
		/// </summary>
		/// <param name="configName">Configuration name of the project </param>
		/// <returns>AvrStudio5BuildEventsSettings</returns>
		public virtual Option<AvrStudio5BuildEventsSettings>GetBuildEventSettings(string configName)
		{
			// configName is ignored; the same build events apply to every configuration.
			AssemblerBuildEventsConverter converter = sourceProject.GetBuildEventsConverter();

			if(converter != null)
			{
				return Option.Create<AvrStudio5BuildEventsSettings>(converter.Convert());	
			}
			return new Option<AvrStudio5BuildEventsSettings>(); 
		}

		public Option<AVRStudio5BuildDependencySettings> GetBuildDependencies()
		{
			// Build dependencies are never converted; always an empty option.
			return new Option<AVRStudio5BuildDependencySettings>();
		}
	} 
}
