using System.Collections;
using System.Collections.Generic;
using Microsoft.Build.Framework;

namespace Tests.ProjectTypes
{
    /// <summary>
    /// MSBuild's part for a task: it takes the task's messages, warnings and errors.
    /// </summary>
    internal sealed class BuildEngine : IBuildEngine
    {
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Warnings = new List<string>();
        public readonly List<string> Messages = new List<string>();

        public void LogErrorEvent(BuildErrorEventArgs e) => Errors.Add(e.Message);
        public void LogWarningEvent(BuildWarningEventArgs e) => Warnings.Add(e.Message);
        public void LogMessageEvent(BuildMessageEventArgs e) => Messages.Add(e.Message);
        public void LogCustomEvent(CustomBuildEventArgs e) => Messages.Add(e.Message);
        public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => false;
        public bool ContinueOnError => false;
        public int LineNumberOfTaskNode => 0;
        public int ColumnNumberOfTaskNode => 0;
        public string ProjectFileOfTaskNode => "app.cproj";
    }
}
