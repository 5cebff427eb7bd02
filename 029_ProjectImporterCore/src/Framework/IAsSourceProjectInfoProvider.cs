using ProjectImporter.Core.ProjectConfig;
using System.Collections.Generic;

namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Provides project information for Obvafen project converter.
    /// </summary>
    public interface IAsSourceProjectInfoProvider
    {
        /// <summary>
        /// Gets the general settings.
        /// </summary>
        Option<AVRStudio5GeneralSettings> GetGeneralSettings();

        /// <summary>
        /// Gets the toolchain settings.
        /// </summary>
        /// <param name="configuration">Name of the configuration.</param>
        Option<AVRStudio5ToolchainOptions> GetToolchainSettings(string configuration);

        /// <summary>
        /// Gets all configurations.
        /// </summary>
        Option<IEnumerable<string>> GetAllConfigurations();

        /// <summary>
        /// Gets the files information(include,exclude,file).
        /// </summary>
        Option<AVRStudio5FileInformation> GetFilesInformation();

        /// <summary>
        /// Gets the external make file settings.
        /// </summary>
        /// <param name="configName">Name of the configuration.</param>
        Option<AVRStudio5ExternalMakeFileSettings> GetExternalMakeFileSettings(string configName);

        /// <summary>
        /// Gets the file level toolchain settings.
        /// </summary>
        Option<AVRStudio5FileLevelSettings> GetFileLevelToolchainSettings(string configName);

        /// <summary>
        /// Gets the build event settings.
        /// </summary>
        Option<AvrStudio5BuildEventsSettings> GetBuildEventSettings(string configName);

        /// <summary>
        /// Gets the project level toolchain settings.
        /// </summary>
        Option<AvrStudio5ProjectLevelToolchainSettings> GetProjectLevelToolchainSettings();

        /// <summary>
        /// Gets the build dependencies.
        /// </summary>
        Option<AVRStudio5BuildDependencySettings> GetBuildDependencies();

        /// <summary>
        /// Gets the project name.
        /// </summary>
        string ProjectName { get; }
    }
}
