using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.Framework;
using ProjectImporter.Core.ProjectConfig;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    /// <summary>
    /// Hands the settings of one Eclipse managed-build project to the conversion engine: its
    /// configurations, device, output, source tree, toolchain and per-file options, and the
    /// projects it references.
    /// </summary>
    public class AVR32ProjectInfoProvider : IAsSourceProjectInfoProvider
    {
        private readonly AVR32Project sourceProject;

        public string ProjectName { get; private set; }

        public AVR32ProjectInfoProvider(ConversionSettings settings, AVR32Project sourceProject)
        {
            this.ProjectName = settings.ProjectName;
            this.sourceProject = sourceProject;
        }

        public Option<AVRStudio5GeneralSettings> GetGeneralSettings()
        {
            var artifact = sourceProject.ActiveConfiguration.ArtifactInfo;
            // An Eclipse project names no debug tool, so the simulator is taken; an artifact
            // without a name is named after the project.
            var outputName = string.IsNullOrEmpty(artifact.ArtifactName) ? sourceProject.Name : artifact.ArtifactName;
            return Option.Create(new AVRStudio5GeneralSettings
            {
                ProjectName = ProjectName,
                DeviceName = sourceProject.DeviceName,
                ToolName = ToolBundleName.Simulator,
                ActiveConfigName = sourceProject.ActiveConfigurationName,
                ConfigurationNames = sourceProject.GetBuildConfigurations().Select(c => c.Name).ToList(),
                OutputFile = artifact.ArtifactPrefix + outputName + "." + artifact.ArtifactExtension,
                OutputType = artifact.ArtifactType.ToString(),
                Language = sourceProject.Language
            });
        }

        public Option<IEnumerable<string>> GetAllConfigurations()
        {
            var names = sourceProject.GetBuildConfigurations().Select(c => c.Name).ToList();
            return names.Count > 0 ? Option.Create<IEnumerable<string>>(names) : new Option<IEnumerable<string>>();
        }

        public Option<AVRStudio5ToolchainOptions> GetToolchainSettings(string configuration)
        {
            // Without a toolchain service the options are not made, and the new project keeps its
            // defaults.
            var toolChain = sourceProject.GetBuildConfiguration(configuration).ToolChainInfo;
            if (toolChain == null || toolChain.ProjectToolchainOptions == null)
            {
                return new Option<AVRStudio5ToolchainOptions>();
            }
            return Option.Create(new AVRStudio5ToolchainOptions(toolChain.ProjectToolchainOptions));
        }

        public Option<AVRStudio5FileInformation> GetFilesInformation()
        {
            return Option.Create(new AVRStudio5FileInformation(sourceProject.ActiveConfiguration.SourceTree));
        }

        public Option<AVRStudio5ExternalMakeFileSettings> GetExternalMakeFileSettings(string configName)
        {
            // A managed build makes its own makefile.
            return new Option<AVRStudio5ExternalMakeFileSettings>();
        }

        public Option<AVRStudio5FileLevelSettings> GetFileLevelToolchainSettings(string configName)
        {
            var settings = new AVRStudio5FileLevelSettings();
            settings.fileOptions.AddRange(sourceProject.GetBuildConfiguration(configName).FileLevelToolChainInfo.FileOptions);
            return Option.Create(settings);
        }

        public Option<AvrStudio5BuildEventsSettings> GetBuildEventSettings(string configName)
        {
            return new Option<AvrStudio5BuildEventsSettings>();
        }

        public Option<AvrStudio5ProjectLevelToolchainSettings> GetProjectLevelToolchainSettings()
        {
            return new Option<AvrStudio5ProjectLevelToolchainSettings>();
        }

        public Option<AVRStudio5BuildDependencySettings> GetBuildDependencies()
        {
            return Option.Create(new AVRStudio5BuildDependencySettings { BuildDependencies = sourceProject.DependencyProjectNames.ToList() });
        }
    }
}
