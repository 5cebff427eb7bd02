/*
 * Builds the conversion workflow that writes a parsed project into the target. Each queued
 * activity reads from one shared AVRStudio5ProjectProperties and hands that data to the
 * IAsProjectConversionTarget. The constructor queues eight project-wide steps and four
 * per-configuration steps, and WorkflowBase runs them in queue order. After all per-configuration
 * steps the target gets one final call. SetProperties must be called before Execute, because the
 * activities and that final call read the properties object, which is null until then.
 */
using ProjectImporter.Core.Framework.Activities;
using ProjectImporter.Core.ProjectConfig;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace ProjectImporter.Core.Framework
{
    internal class AS5ProjectCreatorWorkflow : WorkflowBase
    {
        private IAsProjectConversionTarget target;
        private AVRStudio5ProjectProperties studio5ProjectProperties;
        private readonly Option<IEnumerable<string>> configs;
        private AVRStudio5ProjectCreatorActivities activities;

        internal AS5ProjectCreatorWorkflow(IAsProjectConversionTarget conversionTarget, Option<IEnumerable<string>> configs)
        {
            target = conversionTarget;
            this.configs = configs;
            // Configuration names are set before any activity is queued. If configs has no value,
            // ConfigNames stays empty and the four per-configuration activities never run.
            InitializeWorkFlow();
        }

        private void InitializeWorkFlow()
        {
            activities = new AVRStudio5ProjectCreatorActivities(target);

            InitializeConfigurations();

            //Configuration Independent Activities
            QueueConfigurationIndependentActivity(activities.CreateProject);
            QueueConfigurationIndependentActivity(activities.UpdateGeneralSettings);
            QueueConfigurationIndependentActivity(activities.UpdateFileInformation);
            QueueConfigurationIndependentActivity(activities.CopyFiles);
            QueueConfigurationIndependentActivity(activities.AddProjectToSolution);
            QueueConfigurationIndependentActivity(activities.UpdateConfigurationsInNewProject);
            QueueConfigurationIndependentActivity(activities.UpdateBuildDependencies);
            QueueConfigurationIndependentActivity(activities.UpdateProjectLevelToolchainSettings);

            //Configuration Dependent Activities - Execution per project configuration
            QueueConfigurationDependentActivity(activities.UpdateToolChainSettings);
            QueueConfigurationDependentActivity(activities.UpdateFileLevelSettings);
            QueueConfigurationDependentActivity(activities.UpdateExternalMakeFileSettings);
            QueueConfigurationDependentActivity(activities.UpdateBuildEventSettings);

            // This handler runs after every per-configuration activity has finished. It is not
            // reached if any activity throws, because WorkflowBase.Execute stops at the wrapped
            // exception.
            OnAfterConfigurationDependentActivities += workflow_OnAfterConfigurationDependentActivities;
        }

        private void InitializeConfigurations()
        {
            if (configs.HasValue)
            {
                SetConfigNames(configs.Value);
            }
        }

        /// <summary>
        /// Execute the activities to convert project.
        /// </summary>
        public void Execute()
        {
            // This method hides WorkflowBase.Execute rather than overriding it, so AddComponents
            // runs after the queued activities only when Execute is called on an
            // AS5ProjectCreatorWorkflow reference.
            base.Execute();
            activities.AddComponents(string.Empty);
        }

        /// <summary>
        /// Returns the activity count.
        /// </summary>
        public override int GetActivityCount()
        {
            // Example: 8 project-wide activities plus 4 per-configuration activities over 2
            // configurations gives 8 + 4 × 2 = 16. AddComponents is not queued, so it is not
            // counted.
            return ConfigurationIndependentProjectActions.Count + ConfigurationDependentProjectActions.Count * ConfigNames.Count();
        }

        internal void workflow_OnAfterConfigurationDependentActivities(object sender, EventArgs e)
        {
            target.ActionsAfterConfigurationDependentActivities(studio5ProjectProperties);
        }

        internal void SetProperties(AVRStudio5ProjectProperties aVRStudio5ProjectProperties)
        {
            studio5ProjectProperties = aVRStudio5ProjectProperties;
            // The same object is passed to the activities, so the queued steps and the
            // after-dependent handler both read one set of properties.
            activities.SetProperties(studio5ProjectProperties);
        }
    }
}
