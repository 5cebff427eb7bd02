/*
 * Reads a source project into a new AVRStudio5ProjectProperties by queueing parser activities,
 * which all share that one object and fill it from the IAsSourceProjectInfoProvider. Configuration
 * names come from the provider while the workflow is being built, and construction throws if the
 * provider gives none. After Execute, GetOutput returns the filled object, whose type is the one
 * AS5ProjectCreatorWorkflow.SetProperties takes.
 */
using ProjectImporter.Core.Framework.Activities;
using ProjectImporter.Core.ProjectConfig;
using ProjectImporter.Core.Logging;
using System;
using System.Linq;

namespace ProjectImporter.Core.Framework
{
    internal class SourceProjectParserWorkflow : WorkflowBase
    {
        private IAsSourceProjectInfoProvider sourceProjectInfoProvider;
        private readonly ImportSummaryLogger logger;
        private AVRStudio5ProjectProperties properties;

        public SourceProjectParserWorkflow(IAsSourceProjectInfoProvider sourceProjectInfo, ImportSummaryLogger logger)
        {
            this.logger = logger;
            sourceProjectInfoProvider = sourceProjectInfo;

            // Created before InitializeWorkFlow so that the activities receive this exact
            // instance. GetOutput later returns the same reference.
            properties = new AVRStudio5ProjectProperties();
            InitializeWorkFlow();
        }

        private void InitializeWorkFlow()
        {
            SourceProjectParserActivities activities = new SourceProjectParserActivities(sourceProjectInfoProvider, properties, logger);

            PrepareConfigurations();

            // Configuration Independent Activities
            QueueConfigurationIndependentActivity(activities.ProcessGeneralSettings);
            QueueConfigurationIndependentActivity(activities.ProcessProjectFiles);
            QueueConfigurationIndependentActivity(activities.ProcessBuildDependencySettings);
            QueueConfigurationIndependentActivity(activities.ProcessProjectLevelToolchainSettings);

            // Configuration Dependent Activities - Execution per project configuration
            QueueConfigurationDependentActivity(activities.ProcessToolchainSettings);
            QueueConfigurationDependentActivity(activities.ProcessExternalMakeFileSettings);
            QueueConfigurationDependentActivity(activities.ProcessFileLevelToolchainSettings);
            QueueConfigurationDependentActivity(activities.ProcessBuildEventsSettings);
        }

        private void PrepareConfigurations()
        {
            Option<System.Collections.Generic.IEnumerable<string>> allConfigurations = sourceProjectInfoProvider.GetAllConfigurations();

            if (allConfigurations.HasValue)
            {
                SetConfigNames(allConfigurations.Value);
            }
            else
            {
                // Thrown from inside the constructor, so no workflow object exists for a source
                // that reports no configurations.
                throw new InvalidOperationException("No project configurations provided by source");
            }
        }

        /// <summary>
        /// Gets the properties of the selected project.
        /// </summary>
        /// <returns>AVRStudio5ProjectProperties</returns>
        internal AVRStudio5ProjectProperties GetOutput()
        {
            // Before Execute has run this is still the freshly constructed object, not yet filled
            // by any activity.
            return properties;
        }

        /// <summary>
        /// Returns the activity count.
        /// </summary>
        public override int GetActivityCount()
        {
            // Example: 4 project-wide plus 4 per-configuration activities over 3 configurations
            // gives 4 + 4 × 3 = 16.
            return ConfigurationIndependentProjectActions.Count + ConfigurationDependentProjectActions.Count * ConfigNames.Count();
        }
    }
}
