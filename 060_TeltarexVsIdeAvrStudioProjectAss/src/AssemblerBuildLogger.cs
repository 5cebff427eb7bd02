namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    using System;

    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.Assembler.BuildLogger;
    using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
    using Teltarex.VsIde.AvrStudio.Utils;

    using Microsoft.Build.Framework;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// Build logger that turns the assembler output into build log messages and tasks.
    /// </summary>
    internal class AssemblerBuildLogger : IDEBuildLoggerEx
    {
        #region fields

        /// <summary>
        /// The path of the project being built.
        /// </summary>
        private string _projectPath;

        /// <summary>
        /// The toolchain name.
        /// </summary>
        private readonly string _toolchainName;

        /// <summary>
        /// The language of the toolchain.
        /// </summary>
        private readonly string _language;

        /// <summary>
        /// The toolchain flavour.
        /// </summary>
        private string _toolchainFlavour;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblerBuildLogger" /> class.
        /// </summary>
        /// <param name="output">The output window pane.</param>
        /// <param name="taskProvider">The task provider.</param>
        /// <param name="hierarchy">The project hierarchy.</param>
        /// <param name="toolchainName">The toolchain name.</param>
        /// <param name="flavour">The toolchain flavour.</param>
        /// <param name="language">The toolchain language.</param>
        public AssemblerBuildLogger(IVsOutputWindowPane output, TaskProvider taskProvider, IVsHierarchy hierarchy, string toolchainName, string flavour, string language)
            : base(output, taskProvider, hierarchy)
        {
            // The path stays null unless the hierarchy is an IVsProject, and it is passed on that
            // way to message processing.
            this.GetProjectPath(hierarchy);
            this._toolchainName = toolchainName;
            this._toolchainFlavour = flavour;
            this._language = language;
        }

        #endregion

        #region methods

        /// <summary>
        /// Processes a build message and queues its text and task.
        /// </summary>
        /// <param name="buildEventArgsInput">The build event.</param>
        /// <returns><c>true</c> if the message was handled; otherwise, <c>false</c>.</returns>
        protected override bool ProcessBuildMessage(BuildEventArgs buildEventArgsInput)
        {
            bool handled = false;

            try
            {
                string outputText;
                bool createTask;
                // The toolchain is looked up again for every message and may be null when there is
                // no toolchain service; the processor gets it as it is.
                BuildEventArgs taskEventArgs = BuildLogMessageProcessor.ProcessBuildMessage(
                    this.GetCurrentToolchain(),
                    this._projectPath,
                    buildEventArgsInput,
                    this.OnFormatBuildLogMessage,
                    out outputText,
                    out createTask);

                // A message counts as handled only when the processor returns event args and
                // non-empty text; otherwise the caller falls back to its default handling.
                if (taskEventArgs != null && !string.IsNullOrEmpty(outputText))
                {
                    this.QueueOutputText(outputText);

                    // Text is always queued before its task, so a task is never added without a
                    // matching output line.
                    if (createTask)
                    {
                        this.QueueTaskEvent(taskEventArgs);
                    }

                    handled = true;
                }
            }
            catch (Exception ex)
            {
                // A faulty message is reported and left unhandled so one bad line cannot stop the
                // build log.
                ATServiceProvider.StatusService.ReportError(string.Format(Resources.CouldNotProcessOutputMessageInBuildLogger, ex.Message));
            }

            return handled;
        }

        /// <inheritdoc />
        protected override void ErrorHandler(object sender, BuildErrorEventArgs errorEvent)
        {
            // Filtered events are dropped entirely, so they reach neither the output pane nor the
            // task list.
            if (!ShouldFilterErrorEvent(errorEvent))
            {
                base.ErrorHandler(sender, errorEvent);
            }
        }

        /// <inheritdoc />
        protected override void WarningHandler(object sender, BuildWarningEventArgs warningEvent)
        {
            if (!ShouldFilterWarningEvent(warningEvent))
            {
                base.WarningHandler(sender, warningEvent);
            }
        }

        /// <inheritdoc />
        protected override void MessageHandler(object sender, BuildMessageEventArgs messageEvent)
        {
            if (!ShouldFilterInformationEvent(messageEvent))
            {
                base.MessageHandler(sender, messageEvent);
            }
        }

        /// <summary>
        /// Navigates to the document location of the task.
        /// </summary>
        /// <param name="task">The task.</param>
        protected override void OnTaskNavigate(Task task)
        {
            try
            {
                // Navigation failures only produce a warning; the task list click itself never
                // throws.
                NavigationHelper.NavigateToDocument(this.ServiceProvider, task);
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportWarning(string.Format(Resources.CouldNotNavigateToLocationInDocumentFromTask, ex.Message));
            }
        }

        /// <summary>
        /// Gets the project path from the hierarchy.
        /// </summary>
        /// <param name="hierarchy">The project hierarchy.</param>
        private void GetProjectPath(IVsHierarchy hierarchy)
        {
            var project = hierarchy as IVsProject;

            if (project != null)
            {
                // The root item's moniker is the project file path, which message processing uses
                // as its reference.
                project.GetMkDocument(VSConstants.VSITEMID_ROOT, out this._projectPath);
            }
        }

        /// <summary>
        /// Formats a build log message.
        /// </summary>
        /// <param name="buildLogMessage">The build log message.</param>
        /// <returns>The formatted message.</returns>
        private string OnFormatBuildLogMessage(BuildOutputLogMessage buildLogMessage)
        {
            return this.GetFormattedErrorMessage(
                buildLogMessage.FilePath,
                buildLogMessage.LineNumber,
                buildLogMessage.ColumnNumber,
                buildLogMessage.IsWarning,
                buildLogMessage.IsError,
                buildLogMessage.IsInformation,
                buildLogMessage.ErrorNumber,
                buildLogMessage.LogMessageText);
        }

        /// <summary>
        /// Determines whether the error event should be filtered.
        /// </summary>
        private static bool ShouldFilterErrorEvent(BuildErrorEventArgs errorEvent)
        {
            return BuildLogMessageProcessor.ShouldFilterErrorEvent(errorEvent);
        }

        /// <summary>
        /// Determines whether the warning event should be filtered.
        /// </summary>
        private static bool ShouldFilterWarningEvent(BuildWarningEventArgs warningEvent)
        {
            return BuildLogMessageProcessor.ShouldFilterWarningEvent(warningEvent);
        }

        /// <summary>
        /// Determines whether the message event should be filtered.
        /// </summary>
        private static bool ShouldFilterInformationEvent(BuildMessageEventArgs messageEvent)
        {
            return BuildLogMessageProcessor.ShouldFilterInformationEvent(messageEvent);
        }

        /// <summary>
        /// Gets the assembler toolchain in use.
        /// </summary>
        /// <returns>The toolchain, or null if there is no toolchain service.</returns>
        private IAssemblerToolchain GetCurrentToolchain()
        {
            IAssemblerToolchain toolchain = null;
            IToolchainService toolchainService = ATServiceProvider.ToolchainService;

            if (toolchainService != null)
            {
                // Null when no toolchain matches this name and flavour.
                toolchain = toolchainService.GetAssemblerToolchain(this._toolchainName, this._toolchainFlavour);
            }

            return toolchain;
        }

        #endregion
    }
}
