/*
 * Forwards log entries to the IDE status service and, for Warning, Error and Fatal, to the Visual
 * Studio activity log. Project start and end calls are ignored. Any failure while reporting is
 * swallowed so that logging cannot stop an import.
 */
using System;
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell;

namespace ConvertAVRtoXC8Wizard.Logger
{
    /// <summary>
    /// Outputs to StatusBar
    /// </summary>
    public class StatusReporterSink : ILoggerSink
    {
        /// <summary>
        /// Passed as the source name to both the status service and the activity log.
        /// </summary>
        static readonly string moduleName = "ProjectImporter.Core";
        public static readonly StatusReporterSink Instance = new StatusReporterSink();

        public void Write(LogEntry logEntry)
        {
            LogSeverity severity = logEntry.Severity;
            var message = logEntry.Message;
            var ex = logEntry.Exception;
            try
            {
                var statusService = ATServiceProvider.StatusService;
                // If the service is unavailable, only the status report is skipped; the activity
                // log below is still written.
                if (statusService != null)
                {
                    IStatus status = new Status(17000, GetSevirity(severity), message, ex, StatusReporterSink.moduleName);
                    statusService.ReportStatus(status);
                }
                // Lower severities go to the status service only.
                if (severity == LogSeverity.Warning || severity == LogSeverity.Error || severity == LogSeverity.Fatal)
                {
                    var activityLog = GetActivityLog(severity);
                    activityLog(StatusReporterSink.moduleName, message);
                }
            }
            catch (Exception)
            {
                //If there is one problem in back end that shouldn't break import process, so ignore
            }
        }

        public void WriteProjectConversionStart(string projectName)
        {
        }

        public void WriteProjectConversionEnd(ConversionStatus status)
        {
        }

        /// <summary>
        /// Fatal and Error map to LogError, Warning maps to LogWarning, and anything else to
        /// LogInformation. Write only calls this for the first three severities.
        /// </summary>
        private Action<string, string> GetActivityLog(LogSeverity severty)
        {
            switch (severty)
            {
                case LogSeverity.Fatal:
                case LogSeverity.Error:
                    return ActivityLog.LogError;
                case LogSeverity.Warning:
                    return ActivityLog.LogWarning;
                default:
                    return ActivityLog.LogInformation;
            }
        }

        /// <summary>
        /// Fatal and Error both become ERROR, so the status service cannot tell them apart.
        /// </summary>
        private StatusSeverity GetSevirity(LogSeverity severty)
        {
            switch (severty)
            {
                case LogSeverity.Fatal:
                    return StatusSeverity.ERROR;
                case LogSeverity.Error:
                    return StatusSeverity.ERROR;
                case LogSeverity.Warning:
                    return StatusSeverity.WARNING;
                default:
                    return StatusSeverity.INFO;
            }
        }
    }
}
