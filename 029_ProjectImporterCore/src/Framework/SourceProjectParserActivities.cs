/*
 * Reads each kind of setting from a source project info provider and stores it in a shared
 * AVRStudio5ProjectProperties container. Every Process method has the same shape: it fetches an
 * Option for one kind of setting, either globally or for a single configuration name, and passes
 * it to ProcessInput with a closure that writes the value into the container. When the option is
 * missing or empty, the container is left untouched and a warning naming that kind of setting is
 * logged instead. Logging goes through an optional ImportSummaryLogger, and the Description
 * attributes give each activity a readable label.
 */
using System;
using ProjectImporter.Core.ProjectConfig;
using ProjectImporter.Core.Logging;
using System.ComponentModel;

namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Each Process method stands alone; one that runs later only adds its own kind of setting to
    /// the container and does not depend on earlier ones.
    /// </summary>
    internal class SourceProjectParserActivities {

        [Description("Processing General settings from source project")]
        internal void ProcessGeneralSettings()
        {
            var generalSettings = this.sourceProjectInfo.GetGeneralSettings();
            // The closure captures generalSettings, so ProcessInput runs the store step only after
            // it has checked the option itself.
            this.ProcessInput <AVRStudio5GeneralSettings>(generalSettings,
            () =>
            {
                this.as5ProjectProperties.SetGeneralSettings(generalSettings.Value);
            },
            "General Settings"
            );            
        }

        [Description("Processing Toolchain settings from source project")]
        internal void ProcessToolchainSettings(string configName)
        {
                var toolchainSettings = this.sourceProjectInfo.GetToolchainSettings(configName);

                this.ProcessInput<AVRStudio5ToolchainOptions>(toolchainSettings,
                () =>
                {
                    this.as5ProjectProperties.SetToolchainSettings(configName, toolchainSettings.Value);
                },
                "Toolchain Settings", configName);
        }

        [Description("Processing Project files information from source project")]
        internal void ProcessProjectFiles()
        {
                // get files list from avr4 project file
                var filesInfo = this.sourceProjectInfo.GetFilesInformation();

                this.ProcessInput<AVRStudio5FileInformation>(filesInfo,
                () =>
                {
                    this.as5ProjectProperties.SetFileInformation(filesInfo.Value);
                }, "Files Information");
        }

        [Description("Processing ProjectLevel Toolchain settings from source project")]
        internal void ProcessProjectLevelToolchainSettings()
        {
            var projectLevelToolchainSettings = this.sourceProjectInfo.GetProjectLevelToolchainSettings();

            this.ProcessInput<AvrStudio5ProjectLevelToolchainSettings>(projectLevelToolchainSettings,
            () =>
            {
                this.as5ProjectProperties.SetProjectLevelToolchainSettings(projectLevelToolchainSettings.Value);
            }, "ProjectLevelToolchainSettings");
        }

        [Description("Processing external makefile settings")]
        internal void ProcessExternalMakeFileSettings(string configName)
        {
            var extMakefileSettings = this.sourceProjectInfo.GetExternalMakeFileSettings(configName);

            this.ProcessInput<AVRStudio5ExternalMakeFileSettings>(extMakefileSettings,
            () =>
            {
                this.as5ProjectProperties.SetExternalMakeFileSettings(configName, extMakefileSettings.Value);
            }, "Memory settings");
        }

        [Description("Processing File level Toolchain settings from Source Project")]
        internal void ProcessFileLevelToolchainSettings(string configName)
        {
            var fileLevelToolchainSettings = this.sourceProjectInfo.GetFileLevelToolchainSettings(configName);

            this.ProcessInput<AVRStudio5FileLevelSettings>(fileLevelToolchainSettings,
            () =>
            {
                this.as5ProjectProperties.SetFileLevelToolchainSettings(configName, fileLevelToolchainSettings.Value);
            }, "File level Toolchain settings");
        }

        [Description("Processing Pre/Post Build event settings from source project")]
        internal void ProcessBuildEventsSettings(string configName)
        {
            var buildEventsSettings = this.sourceProjectInfo.GetBuildEventSettings(configName);

            this.ProcessInput<AvrStudio5BuildEventsSettings>(buildEventsSettings,
            () =>
            {
                this.as5ProjectProperties.SetBuildEventsSettings(configName, buildEventsSettings.Value);
            }, "Pre/Post build event settings");
        }

        [Description("Processing Build Dependency settings from the source project")]
        internal void ProcessBuildDependencySettings()
        {
            var buildDependencySettings = this.sourceProjectInfo.GetBuildDependencies();

            this.ProcessInput<AVRStudio5BuildDependencySettings>(buildDependencySettings,
            () =>
            {
                this.as5ProjectProperties.SetBuildDependencies(buildDependencySettings.Value);
            }, "Build Dependency settings");
        }

        /// <summary>
        /// This is the container passed to the constructor, so the caller sees every value written
        /// here through its own reference.
        /// </summary>
        internal AVRStudio5ProjectProperties as5ProjectProperties { get; private set; }
        private IAsSourceProjectInfoProvider sourceProjectInfo;
        private readonly ImportSummaryLogger logger;

        internal SourceProjectParserActivities(IAsSourceProjectInfoProvider sourceProjectInfo, AVRStudio5ProjectProperties properties, 
            ImportSummaryLogger logger)
        {
            this.sourceProjectInfo = sourceProjectInfo;
            this.as5ProjectProperties = properties;
            this.logger = logger;
        }

        /// <summary>
        /// The context string only labels the skip warning, and the store action runs at most once
        /// for each call.
        /// </summary>
        private void ProcessInput<T>(Option<T> settings, Action action, string context, string config = "") 
											where T: class
        {
            // All three checks must pass: a null option, a null value or an option without a value
            // each lead to the skip branch.
            if (settings != null && settings.Value != null && settings.HasValue)
            {
                action();
            }
            else
            {
                // The caller gets no exception here; a missing setting shows up only as a Warning
                // entry in the log.
                this.LogReadSkipped(context);
            }
        }

        /// <summary>
        /// An empty configName, the default, leaves the configuration suffix off the info message.
        /// </summary>
        private void LogReadCompleted<T>(string moduleName, T obj, string configName = "")
        {
            if (configName != "")
            {
                this.WriteLogInfo(string.Format("Completed reading {0} settings from Source Project [Configuration : {1}]", moduleName, configName));
            }
            else
            {
                this.WriteLogInfo(string.Format("Completed reading {0} settings from Source Project", moduleName));
            }
            
            // The full settings object is written at Trace level using its ToString text.
            this.WriteLogTrace(string.Format("{0} : [{1}]", moduleName, obj.ToString()));
        }

        private void WriteLogInfo(string message)
        {
            this.Write(LogSeverity.Info, message);
        }

        private void WriteLogTrace(string message)
        {
            this.Write(LogSeverity.Trace, message);
        }

        /// <summary>
        /// When the logger is null, the message is dropped without any error.
        /// </summary>
        private void Write(LogSeverity severity, string message, Exception ex = null)
        {
            if (this.logger != null)
            {
                this.logger.Write(new LogEntry(severity, message, ex));
            }
        }

        private void LogReadSkipped(string moduleName)
        {
            this.Write(LogSeverity.Warning, string.Format("Skipped reading {0} from source project. It is either invalid or not provided.", moduleName));
        }
        /// <summary>
        /// Both events start with an empty handler that callers cannot remove, so raising them
        /// needs no null check.
        /// </summary>
        public event EventHandler<ActivityEventArgs> ActionStarted = (sender, e) => { };        
        public event EventHandler<ActivityEventArgs> ActionCompleted = (sender, e) => { };
    }
}
