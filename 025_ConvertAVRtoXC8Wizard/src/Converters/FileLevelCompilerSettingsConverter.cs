/*
 * Copies per-file custom compilation settings from the GCC project into the new MSBuild project.
 * For Compile and None files that carry settings, it finds the matching project items by Include
 * path. It then adds one CustomCompilationSetting metadata element per configuration, each
 * conditioned on the converted configuration name. It depends on FilesConverter having added the
 * items already and on BuildProject being set on the node.
 */
using ConvertAVRtoXC8Wizard.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ConvertAVRtoXC8Wizard.Converters
{
    using ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Microsoft.Build.Evaluation;
    using Microsoft.VisualStudio.Project;
    using System.Collections.Generic;
    using System.IO;
    using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
    

    class FileLevelCompilerSettingsConverter : XC8Converter
    {
        public FileLevelCompilerSettingsConverter(Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject gccProject, IProjectHandle projectHandle, AvrProjectNode projectNode, IImportSummaryLogger eventSource = null)
            : base(gccProject, projectHandle, projectNode, eventSource)
        {
        }

        public override void Convert()
        {
            writeLog(new LogEntry(LogSeverity.Info, "Start: add file level compiler settings"));
            addFileLevelCompilerSettingsFor(GccObject.CompileItems, "Compile");
            addFileLevelCompilerSettingsFor(GccObject.NoneItems, "None");
            writeLog(new LogEntry(LogSeverity.Success, "Completed adding file level compiler settings"));
        }

        /// <summary>
        /// Files with a null or empty settings dictionary are skipped. For every other file, the
        /// items of the given type are fetched again and the project is saved once that file is
        /// processed.
        /// </summary>
        private void addFileLevelCompilerSettingsFor(List<GCCSourceFile> fileItems, string itemType)
        {
            foreach (var file in fileItems)
            {
                if (file.CustomCompilationSetting != null && file.CustomCompilationSetting.Count > 0)
                {
                    var FileLevelSettingItems = ((ProjectNode)ProjectNode).BuildProject.GetItems(itemType);

                    iterateAndAddFileLevelSettings(file, FileLevelSettingItems, EventSource);
                    ProjectNode.SaveProject();
                }
            }
        }

        private void iterateAndAddFileLevelSettings(GCCSourceFile gccFile, ICollection<ProjectItem> projectItems, IImportSummaryLogger logEventSource)
        {
            if (projectItems != null)
            {
                foreach (var item in projectItems)
                {
                    // Slashes are normalised on both sides before comparing, so src\a.c matches
                    // src/a.c. The match is otherwise case-sensitive, and every matching item gets
                    // the metadata.
                    if (item.UnevaluatedInclude.Replace(@"\", @"/").Equals(gccFile.Include.Replace(@"\", @"/")))
                    {
                        addCompilerSettingsMetadata(gccFile, item, logEventSource);
                    }
                }
            }
        }

        private void addCompilerSettingsMetadata(GCCSourceFile gccFile, ProjectItem item, IImportSummaryLogger logEventSource)
        {
            // After formatting and Trim, a converted name X yields the MSBuild condition
            // '$(Configuration)' == 'X'.
            var xc8AdvOpConditionFormat = @" '$(Configuration)' == '{0}' ";
            
            foreach (KeyValuePair<String, String> val in gccFile.CustomCompilationSetting)
            {
                var convertedConfigName = ConfigHelper.GetConvertedConfigName(val.Key);
                var xc8AdvOpCondition = string.Format(CultureInfo.InvariantCulture, xc8AdvOpConditionFormat, convertedConfigName).Trim();
              
                // A separate element is added for each configuration. A file with settings for two
                // configurations therefore gets two CustomCompilationSetting entries that differ
                // only in their conditions.
                var metadata = item.Xml.AddMetadata("CustomCompilationSetting", val.Value);
                metadata.Condition = xc8AdvOpCondition;

                var logMessage = string.Format("File: {0} Configuration: {1} CustomCompilationSetting: {2}", gccFile.Include, convertedConfigName, val.Value);

                if (logEventSource != null)
                {
                    logEventSource.Write(new LogEntry(LogSeverity.Info, logMessage));
                }
            }
        }
    }
}
