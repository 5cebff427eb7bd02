using ObvaFen.Services.Interfaces;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.ProjectConfig;

namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Provides access to necessary services to convert project defntition to Obvafen 7.0 specific project.
    /// </summary>
    public interface IAsProjectConversionTarget
    {
        /// <summary>
        /// Gets the conversion settings.
        /// </summary>
        ConversionSettings ConversionSettings { get; }

        /// <summary>
        /// Creates the AS5 project.
        /// </summary>
        void CreateProject();

        /// <summary>
        /// Applies the general settings defined in AVRStudio5GeneralSettings to the project.
        /// </summary>
        /// <param name="settings">The settings.</param>
        void UpdateGeneralSettings(AVRStudio5GeneralSettings settings);

        /// <summary>
        /// Updates the file information(include,exclude,file) of the project.
        /// </summary>
        /// <param name="info">The info.</param>
        void UpdateFileInformation(AVRStudio5FileInformation info);

        /// <summary>
        /// Copies the file.
        /// </summary>
        /// <param name="info">The file.</param>
        void CopyFiles(AVRStudio5FileInformation info);

        /// <summary>
        /// Saves the project to solution.
        /// </summary>
        void AddProjectToSolution();

        /// <summary>
        /// Updates the configurations according to the source project settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        void UpdateConfigurationsInNewProject(AVRStudio5GeneralSettings settings);

        /// <summary>
        /// Updates the memory settings.
        /// </summary>
        /// <param name="configName">Name of the config.</param>
        /// <param name="settings">The settings.</param>
        void UpdateMemorySettings(string configName, AVRStudio5MemorySettings settings);

        /// <summary>
        /// Updates the tool chain settings.
        /// </summary>
        /// <param name="configName">Name of the config.</param>
        /// <param name="settings">The settings.</param>
        void UpdateToolChainSettings(string configName, AVRStudio5ToolchainOptions settings);

        /// <summary>
        /// Updates the file level settings.
        /// </summary>
        /// <param name="configName">Name of the config.</param>
        /// <param name="settings">The settings.</param>
        void UpdateFileLevelSettings(string configName, AVRStudio5FileLevelSettings settings);

        /// <summary>
        /// Updates the external make file settings.
        /// </summary>
        /// <param name="configName">Name of the config.</param>
        /// <param name="settings">The settings.</param>
        void UpdateExternalMakeFileSettings(string configName, AVRStudio5ExternalMakeFileSettings settings);

        /// <summary>
        /// Updates the after other configuration dependent activities.
        /// </summary>
        /// <param name="avrStudio5ProjectProperties">The AVR studio5 project properties.</param>
        void ActionsAfterConfigurationDependentActivities(AVRStudio5ProjectProperties avrStudio5ProjectProperties);

        /// <summary>
        /// Updates the project level build dependencies.
        /// </summary>
        /// <param name="settings">The settings.</param>
        void UpdateBuildDependencies(AVRStudio5BuildDependencySettings settings);

        /// <summary>
        /// Updates the project level toolchain settings for the new as5 type project
        /// </summary>
        /// <param name="settings">The settings.</param>
        void UpdateProjectLevelToolchainSettings(AvrStudio5ProjectLevelToolchainSettings settings);

        /// <summary>
        /// Updates the build event settings for the new as5 type project
        /// </summary>
        /// <param name="configName">Name of the config.</param>
        /// <param name="settings">The settings.</param>
        void UpdateBuildEventSettings(string configName, AvrStudio5BuildEventsSettings settings);

        /// <summary>
        /// Adds the component.
        /// </summary>
        void AddComponent();
    }
}
