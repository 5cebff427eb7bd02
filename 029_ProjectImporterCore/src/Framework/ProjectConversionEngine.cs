/*
 * Drives a conversion through two workflows: a parser workflow reads the source project's settings
 * into an AVRStudio5ProjectProperties container, and a creator workflow applies them to the
 * conversion target. Run builds both workflows, logs the paths, totals their activity counts, runs
 * the parser, hands its output to the creator and then runs the creator. A parse failure is
 * recorded but does not stop project creation, while an exception during creation marks the whole
 * run as failed. Completed activities from both workflows are merged into one progress percentage
 * raised through ConversionStatusChanged.
 */
namespace ProjectImporter.Core.Framework
{
    using ProjectImporter.Core.Logging;
    using ProjectImporter.Core.ProjectConfig;
    using System;
    using System.Linq;
    using System.IO;

    public class ProjectConversionEngine
    {
        /// <summary>
        /// Workflow to parse and read source project configuration
        /// </summary>
        private SourceProjectParserWorkflow parseSourceProjectWorkflow;

        /// <summary>
        /// Workflow to create Target project
        /// </summary>
        private AS5ProjectCreatorWorkflow _as5ProjectCreatorWorkflow;

        /// <summary>
        /// Logger for Summary report
        /// </summary>
        private ImportSummaryLogger logger;

        /// <summary>
        /// Project information container
        /// </summary>
        private IAsSourceProjectInfoProvider sourceProjectInfo;

        /// <summary>
        /// Target Project information container
        /// </summary>
        private IAsProjectConversionTarget conversionTarget;

        /// <summary>
        /// Container to hold all AVR Legacy project configuration
        /// </summary>
        private AVRStudio5ProjectProperties studio5ProjectProperties;

        /// <summary>
        /// Sum of both workflows' activity counts, set in Run before either workflow starts; it is
        /// the denominator of every progress percentage.
        /// </summary>
        private int activitesCount;

        /// <summary>
        /// With this constructor the logger stays null, so every logging helper below does nothing.
        /// </summary>
        public ProjectConversionEngine(IAsSourceProjectInfoProvider sourceProjectInfoProvider, IAsProjectConversionTarget conversionTarget)
        {
            this.sourceProjectInfo = sourceProjectInfoProvider;
            this.conversionTarget = conversionTarget;
        }

        public ProjectConversionEngine(IAsSourceProjectInfoProvider provider, IAsProjectConversionTarget target, ImportSummaryLogger eventSource) : 
            this(provider, target)
        {
            this.logger = eventSource;
        }

        /// <summary>
        /// Runs the conversion process from AVR Legacy to AVR Studio 5
        /// </summary>
        public void Run()
        {
            var status = ConversionStatus.Success;
            // The value returned here is passed to the creator workflow's constructor and is not
            // used anywhere else in Run.
            var sourceProjectPath = this.sourceProjectInfo.GetAllConfigurations();
            this.parseSourceProjectWorkflow = new SourceProjectParserWorkflow(this.sourceProjectInfo, logger);
            this._as5ProjectCreatorWorkflow = new AS5ProjectCreatorWorkflow(this.conversionTarget,sourceProjectPath);

            WriteProjectStart(sourceProjectInfo.ProjectName);
            ProjectImport.Core.Framework.ConversionSettings conversionSettings = this.conversionTarget.ConversionSettings;

            // These two file names are built only for the log entries below; the target's own
            // settings decide the real files.
            var projectFile = string.Format("{0}{1}", conversionSettings.ProjectName, ".avrgccproj");
            var solutionFile = string.Format("{0}{1}", conversionSettings.SolutionName, ".atsln");
            Write(new LogEntry(LogSeverity.Info, string.Format("Source Project Path: {0}", conversionSettings.SourceProjectPath)));
            Write(new LogEntry(LogSeverity.Info, string.Format("Studio5 Project Path: {0}", Path.Combine(conversionSettings.ProjectPath, projectFile))));
            Write(new LogEntry(LogSeverity.Info, string.Format("Studio5 Solution Path: {0}", Path.Combine(conversionSettings.AvrStudioSolutionPath, solutionFile))));

            try
            {
                // The total must be known before any activity completes, because
                // onWorkflowActivityCompleted divides by it.
                this.activitesCount = this.parseSourceProjectWorkflow.GetActivityCount() + this._as5ProjectCreatorWorkflow.GetActivityCount();
                // ConvertSourceProject catches parse exceptions and returns them in the result
                // instead of throwing, so execution always reaches project creation.
                ConversionResult result = ConvertSourceProject();
                if (!result.Success)
                {
                    // A parse failure downgrades the status but does not abort the run; whatever
                    // the parser produced is still used.
                    status = ConversionStatus.SuccessWithErrors;
                    Write(new LogEntry(LogSeverity.Error, result.Error.Message, result.Error));
                }

                // The parser's output is handed over even after a parse failure, so the creator
                // may receive partial or empty settings.
                this._as5ProjectCreatorWorkflow.SetProperties(this.parseSourceProjectWorkflow.GetOutput());
                // Any exception thrown while creating the project is not caught here and falls
                // through to the catch below, which marks the run as Failure.
                this.CreateTargetProject();

                switch (status)
                {
                    case ConversionStatus.Success:
                        Write(new LogEntry(LogSeverity.Success, "ObvaFen 7.0 Project Created Successfully"));
                        break;
                    case ConversionStatus.SuccessWithErrors:
                        // The result is reused here, and its Error is always set in this branch
                        // because SuccessWithErrors is only assigned when the parse failed.
                        Write(new LogEntry(LogSeverity.Error, "ObvaFen 7.0 Project Created With Errors:" + result.Error.Message, result.Error));
                        break;
                }
            }
            catch (Exception ex)
            {
                status = ConversionStatus.Failure;

                Write(new LogEntry(LogSeverity.Fatal, "Conversion Failed:" + ex.Message, ex));
            }
            finally
            {
                // Runs on success and on failure, so the logger always receives a closing status
                // and subscribers always see 100 percent.
                this.WriteProjectEnd(status);
                this.ConversionStatusChanged(this, new ConversionStatusChangedEventArgs(100));
            }
        }

        /// <summary>
        /// Raised once for each completed activity in either workflow, with the sending workflow as
        /// sender, and once more by Run with the engine as sender.
        /// </summary>
        public event EventHandler<ConversionStatusChangedEventArgs> ConversionStatusChanged;

        /// <summary>
        /// Returns null until a parse has completed without throwing, because the field is assigned
        /// only on that path.
        /// </summary>
        private AVRStudio5ProjectProperties GetProperties()
        {
            return this.studio5ProjectProperties;
        }

        private ConversionResult ConvertSourceProject()
        {
            // The same handlers are used for both workflows; onWorkflowActivityCompleted tells
            // them apart by the sender's type.
            this.parseSourceProjectWorkflow.OnActivityStarted += this.onWorkflowActivityStarted;
            this.parseSourceProjectWorkflow.OnActivityCompleted += this.onWorkflowActivityCompleted;
            ConversionResult result = null;
            try
            {
                this.parseSourceProjectWorkflow.Execute();
                // Stored only when Execute returns normally; if it throws, the field keeps its
                // previous value.
                this.studio5ProjectProperties = this.parseSourceProjectWorkflow.GetOutput();
                result = new ConversionResult(true, null);
            }
            catch (Exception ex)
            {
                result = new ConversionResult(false, ex);
            }

            return result;
        }

        /// <summary>
        /// Each call subscribes the handlers again, so progress and log entries come out once for
        /// every time this has been called.
        /// </summary>
        public void CreateTargetProject()
        {
            this._as5ProjectCreatorWorkflow.OnActivityStarted += this.onWorkflowActivityStarted;
            this._as5ProjectCreatorWorkflow.OnActivityCompleted += this.onWorkflowActivityCompleted;
            this._as5ProjectCreatorWorkflow.Execute();
        }

        private void onWorkflowActivityCompleted(object sender, ActivityEventArgs e)
        {
            // Activities of the creator workflow are counted after all of the parser's activities,
            // so the parser's count is added as an offset.
            int completedactCnt = 0;//accounting completed activities in preceeding workflow
            if (sender is AS5ProjectCreatorWorkflow)
                completedactCnt = parseSourceProjectWorkflow.GetActivityCount();

            Write(new LogEntry(LogSeverity.Info, string.Format("Completed : {0}", e.ActionName)));
            // For example, with 4 parser activities and 6 creator activities the total is 10, and
            // creator activity number 3 gives ceiling((4 + 3) / 10 * 100) = 70 percent.
            var percent = (int)Math.Ceiling((((double)(completedactCnt + e.ActionNumber) / (double)activitesCount) * 100));
            this.ConversionStatusChanged(sender, new ConversionStatusChangedEventArgs(percent));
        }

        private void onWorkflowActivityStarted(object sender, ActivityEventArgs e)
        {
            Write(new LogEntry(LogSeverity.Info, string.Format("Started : {0}", e.ActionName)));
        }

        /// <summary>
        /// Logging is optional: when no logger was supplied, entries are dropped without any error.
        /// </summary>
        private void Write(LogEntry entry)
        {
            if (this.logger != null)
            {
                this.logger.Write(entry);
            }
        }

        private void WriteProjectStart(string projectName)
        {
            if (this.logger != null)
            {
                this.logger.WriteProjectConversionStart(projectName);
            }
        }

        private void WriteProjectEnd(ConversionStatus status)
        {
            if (this.logger != null)
            {
                this.logger.WriteProjectConversionEnd(status);
            }
        }
    }    
}
