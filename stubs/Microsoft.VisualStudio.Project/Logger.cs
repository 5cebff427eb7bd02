// Stand-in for the managed project framework (outside code, not served by any registry):
// the MSBuild logger of a build started from the IDE; text goes to the output pane, errors and warnings to the task list.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class IDEBuildLogger : Logger
    {
        private readonly IVsOutputWindowPane outputWindowPane;
        private readonly TaskProvider taskProvider;
        private readonly IVsHierarchy hierarchy;

        /// <summary>
        /// Null task provider or hierarchy is accepted in this stub (a null provider only means no
        /// tasks are added), unlike the framework's logger, which throws ArgumentNullException for
        /// either.
        /// </summary>
        public IDEBuildLogger(IVsOutputWindowPane output, TaskProvider taskProvider, IVsHierarchy hierarchy)
        {
            outputWindowPane = output;
            this.taskProvider = taskProvider;
            this.hierarchy = hierarchy;
            Verbosity = LoggerVerbosity.Normal;
        }

        public IServiceProvider ServiceProvider { get; set; }

        protected IVsHierarchy Hierarchy
        {
            get { return hierarchy; }
        }

        protected TaskProvider TaskProvider
        {
            get { return taskProvider; }
        }

        public override void Initialize(IEventSource eventSource)
        {
            // Only errors, warnings and messages are handled in this stub; the framework's logger
            // also listens to build, project, target and task start and finish events.
            eventSource.ErrorRaised += ErrorHandler;
            eventSource.WarningRaised += WarningHandler;
            eventSource.MessageRaised += MessageHandler;
        }

        protected virtual void ErrorHandler(object sender, BuildErrorEventArgs errorEvent)
        {
            QueueOutputText(GetFormattedErrorMessage(errorEvent.File, errorEvent.LineNumber, errorEvent.ColumnNumber, false, true, false, errorEvent.Code, errorEvent.Message));
            QueueTaskEvent(errorEvent);
        }

        protected virtual void WarningHandler(object sender, BuildWarningEventArgs warningEvent)
        {
            QueueOutputText(GetFormattedErrorMessage(warningEvent.File, warningEvent.LineNumber, warningEvent.ColumnNumber, true, false, false, warningEvent.Code, warningEvent.Message));
            QueueTaskEvent(warningEvent);
        }

        protected virtual void MessageHandler(object sender, BuildMessageEventArgs messageEvent)
        {
            if (IsVerbosityAtLeast(messageEvent.Importance == MessageImportance.High ? LoggerVerbosity.Minimal
                : messageEvent.Importance == MessageImportance.Normal ? LoggerVerbosity.Normal : LoggerVerbosity.Detailed))
            {
                QueueOutputEvent(messageEvent.Importance, messageEvent);
            }
        }

        protected virtual void QueueOutputEvent(MessageImportance importance, BuildEventArgs buildEvent)
        {
            QueueOutputText(buildEvent.Message);
        }

        protected virtual void QueueOutputText(string text)
        {
            if (text == null)
            {
                return;
            }
            if (outputWindowPane != null)
            {
                outputWindowPane.OutputStringThreadSafe(text.EndsWith(Environment.NewLine, StringComparison.Ordinal) ? text : text + Environment.NewLine);
            }
        }

        /// <summary>Adds an error or warning of the build to the task list.</summary>
        protected virtual void QueueTaskEvent(BuildEventArgs errorEvent)
        {
            if (taskProvider == null)
            {
                return;
            }
            var task = new ErrorTask();
            BuildErrorEventArgs error = errorEvent as BuildErrorEventArgs;
            BuildWarningEventArgs warning = errorEvent as BuildWarningEventArgs;
            if (error != null)
            {
                task.ErrorCategory = TaskErrorCategory.Error;
                task.Document = error.File;
                task.Line = Math.Max(0, error.LineNumber - 1);
                task.Column = Math.Max(0, error.ColumnNumber - 1);
            }
            else if (warning != null)
            {
                task.ErrorCategory = TaskErrorCategory.Warning;
                task.Document = warning.File;
                task.Line = Math.Max(0, warning.LineNumber - 1);
                task.Column = Math.Max(0, warning.ColumnNumber - 1);
            }
            else
            {
                task.ErrorCategory = TaskErrorCategory.Message;
            }
            task.Text = errorEvent.Message;
            task.HierarchyItem = hierarchy;
            task.Navigate += (s, e) => OnTaskNavigate((TaskListItem)s);
            taskProvider.Tasks.Add(task);
        }

        /// <summary>
        /// Empty in this stub, so clicking a task goes nowhere; the framework's logger opens the
        /// document at the task's line.
        /// </summary>
        protected virtual void OnTaskNavigate(TaskListItem task)
        {
        }

        /// <summary>"file(line,col): error code: message", the form the error list and the output pane read.</summary>
        protected virtual string GetFormattedErrorMessage(string fileName, int line, int column, bool isWarning, bool isError, bool isInformation, string errorNumber, string errorText)
        {
            string kind = isWarning ? "warning" : isError ? "error" : isInformation ? "info" : "message";
            string location = string.IsNullOrEmpty(fileName) ? string.Empty
                : line > 0 ? string.Format(CultureInfo.InvariantCulture, "{0}({1},{2}): ", fileName, line, column) : fileName + ": ";
            string code = string.IsNullOrEmpty(errorNumber) ? string.Empty : " " + errorNumber;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}: {3}", location, kind, code, errorText);
        }
    }
}
