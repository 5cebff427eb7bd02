/*
 * Copies the pre- and post-build event commands from each GCC configuration into the matching
 * converted configuration of the new project, then saves the project and logs completion.
 */
using System;
using Microsoft.VisualStudio.Project;
using ConvertAVRtoXC8Wizard.Logger;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace ConvertAVRtoXC8Wizard.Converters
{
    using ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Microsoft.Build.Evaluation;
    using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
    public class ProjectBuildOptionsConverter : XC8Converter
    {
        public ProjectBuildOptionsConverter(Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject gccProject, IProjectHandle projectHandle, AvrProjectNode projectNode, IImportSummaryLogger eventSource = null)
            : base(gccProject, projectHandle, projectNode, eventSource)
        {
        }

        public override void Convert()
        {
            SetBuildOptions();
            ProjectNode.SaveProject();
            writeLog(new LogEntry(LogSeverity.Success, "Completed adding build events"));
        }

        private void SetBuildOptions()
        {           

            if (GccObject.Configurations != null)
            {
                foreach (GCCConfiguration config in GccObject.Configurations)
                {
                    var convertedConfigName = ConfigHelper.GetConvertedConfigName(config.ConfigName);

                    writeLog(new LogEntry(LogSeverity.Info, string.Format("Start: adding build events for configuration {0}", convertedConfigName)));

                    // Null or empty commands are not written, so that property is left untouched
                    // for the configuration.
                    if (!string.IsNullOrEmpty(config.PreBuildEventCommand))
                    {
                            // The converted configuration name passed here follows the same naming
                            // that ConfigurationConverter used when creating the configurations.
                            ProjectHandle.SetProperty("PreBuildEvent", config.PreBuildEventCommand, convertedConfigName);
                    }
                    if (!string.IsNullOrEmpty(config.PostBuildEventCommand))
                    {
                            ProjectHandle.SetProperty("PostBuildEvent", config.PostBuildEventCommand, convertedConfigName);
                    }
                }
            }
        }
    }
}
