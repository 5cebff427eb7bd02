using ProjectImporter.Core.ProjectConfig;
using System.ComponentModel;

namespace ProjectImporter.Core.Framework.Activities
{
    /// <summary>
    /// Activities to convert project definition from source to AVR Studio specific format.
    /// </summary>
    internal class AVRStudio5ProjectCreatorActivities
    {
        #region Fields

        /// <summary>
        /// Target of project conversion.
        /// </summary>
        private readonly IAsProjectConversionTarget _target;

        /// <summary>
        ///  Provides project information such as files , settings.
        /// </summary>
        private AVRStudio5ProjectProperties _studio5ProjectProperties;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AVRStudio5ProjectCreatorActivities"/> class.
        /// </summary>
        /// <param name="target">AS conversion target.</param>
        public AVRStudio5ProjectCreatorActivities(IAsProjectConversionTarget target)
        {
            _target = target;
        }

        #endregion

        #region Method

        /// <summary>
        /// Has to be called before any Update or Copy step, as they all read from these properties.
        /// </summary>
        internal void SetProperties(AVRStudio5ProjectProperties studio5ProjectProperties)
        {
            _studio5ProjectProperties = studio5ProjectProperties;
        }

        /// <summary>
        /// Updates the general settings.
        /// </summary>
        [Description("Updating ObvaFen 7.0 GeneralSettings")]
        internal void UpdateGeneralSettings()
        {
            // A missing section is skipped without error, so the target keeps what it had before.
            AVRStudio5GeneralSettings settings = _studio5ProjectProperties.GeneralSettings;

            if (settings != null)
            {
                _target.UpdateGeneralSettings(settings);
            }
        }

        /// <summary>
        /// Updates the file information.
        /// </summary>
        [Description("Updating ObvaFen 7.0 FileInformation")]
        internal void UpdateFileInformation()
        {
            AVRStudio5FileInformation info = _studio5ProjectProperties.FileInformation;

            if (info != null)
            {
                _target.UpdateFileInformation(info);
            }
        }

        /// <summary>
        /// Copies the individual files present in the soruce system.
        /// </summary>
        [Description("Copying Files")]
        internal void CopyFiles()
        {
            AVRStudio5FileInformation info = _studio5ProjectProperties.FileInformation;

            if (info != null)
            {
                _target.CopyFiles(info);
            }
        }

        /// <summary>
        /// Adds project to solution.
        /// </summary>
        [Description("Saving ObvaFen 7.0 Solution")]
        internal void AddProjectToSolution()
        {
            _target.AddProjectToSolution();
        }

        /// <summary>
        /// Updates the configurations for both debug and release configuration .
        /// </summary>
        [Description("Updating Configurations In ObvaFen 7.0 Project")]
        internal void UpdateConfigurationsInNewProject()
        {
            // Unlike the other steps, the general settings are passed on even when they are null.
            _target.UpdateConfigurationsInNewProject(_studio5ProjectProperties.GeneralSettings);
        }

        /// <summary>
        /// Updates the EMF settings.
        /// </summary>
        /// <param name="name">The name.</param>
        [Description("Updating ExternalMakeFileSettings In ObvaFen 7.0 Project")]
        internal void UpdateExternalMakeFileSettings(string name)
        {
            // GetPropertiesByConfig is expected to return a value for every configuration name,
            // since its result is used without a null check.
            AVRStudio5ExternalMakeFileSettings external = _studio5ProjectProperties.GetPropertiesByConfig(name).ExternalMakeFileSettings;

            if (external != null)
            {
                _target.UpdateExternalMakeFileSettings(name, external);
            }
        }

        /// <summary>
        /// Updates the pre and post build events.
        /// </summary>
        /// <param name="name">The name.</param>
        [Description("Updating BuildEvents In ObvaFen 7.0 Project")]
        internal void UpdateBuildEventSettings(string name)
        {
            AvrStudio5BuildEventsSettings buildEventsSettings = _studio5ProjectProperties.GetPropertiesByConfig(name).BuildEventsSettings;
            if (buildEventsSettings != null)
            {
                _target.UpdateBuildEventSettings(name, buildEventsSettings);
            }
        }

        /// <summary>
        /// Updates the project level setting.
        /// </summary>
        [Description("Updating ProjectLevelToolchainSettings In ObvaFen 7.0 Project")]
        internal void UpdateProjectLevelToolchainSettings()
        {
            AvrStudio5ProjectLevelToolchainSettings plts = _studio5ProjectProperties.ProjectLevelToolchainSettings;

            if (plts != null)
            {
                _target.UpdateProjectLevelToolchainSettings(plts);
            }
        }

        /// <summary>
        /// Updates the file level settings.
        /// </summary>
        /// <param name="name">The name.</param>
        [Description("Updating FileLevelSettings In ObvaFen 7.0 Project")]
        internal void UpdateFileLevelSettings(string name)
        {
            // Runs after the toolchain step for the same configuration, following the order queued
            // in the workflow.
            AVRStudio5FileLevelSettings fileLevelSettings = _studio5ProjectProperties.GetPropertiesByConfig(name).FileLevelSettings;

            if (fileLevelSettings != null)
            {
                _target.UpdateFileLevelSettings(name, fileLevelSettings);
            }
        }

        /// <summary>
        /// Updates the tool chain settings.
        /// </summary>
        /// <param name="name">The name.</param>
        [Description("Updating ToolChainSettings In ObvaFen 7.0 Project")]
        internal void UpdateToolChainSettings(string name)
        {
            AVRStudio5ToolchainOptions toolChainSettings = _studio5ProjectProperties.GetPropertiesByConfig(name).ToolchainSettings;
            if (toolChainSettings != null)
            {
                _target.UpdateToolChainSettings(name, toolChainSettings);
            }
        }

        /// <summary>
        /// Updates the build dependencies.
        /// </summary>
        [Description("Updating Build Dependencies in ObvaFen 7.0 Solution for the project")]
        internal void UpdateBuildDependencies()
        {
            AVRStudio5BuildDependencySettings buildDependencySettings = _studio5ProjectProperties.BuildDependencies;

            if (buildDependencySettings != null)
            {
                _target.UpdateBuildDependencies(buildDependencySettings);
            }
        }

        /// <summary>
        /// Creates the project.
        /// </summary>
        [Description("Create ObvaFen 7.0 Project")]
        internal void CreateProject()
        {
            _target.CreateProject();
        }

        /// <summary>
        /// Adds the components.
        /// </summary>
        /// <param name="obj">The obj.</param>
        [Description("Adding Components for ObvaFen 7.0 Project")]
        internal void AddComponents(string obj)
        {
            // The argument is not used; it exists only to match the per-configuration step
            // signature.
            _target.AddComponent();
        }

        #endregion
    }
}
