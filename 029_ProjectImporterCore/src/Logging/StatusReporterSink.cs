/*
 * Forwards each log entry to the status service from ATServiceProvider and, for warnings, errors
 * and fatal entries, also to the Visual Studio activity log. Project start and end markers are
 * ignored. The shared Instance is one ready-made sink, but the public constructor allows others to
 * be created.
 */
using System;
using System.Linq;

using ObvaFen.Services;


namespace ProjectImporter.Core.Logging
{
    public class StatusReporterSink : ILoggerSink
    {
        public static readonly StatusReporterSink Instance = new StatusReporterSink();
        private static readonly string moduleName = "ProjectImporter.Core";

        public StatusReporterSink()
        {
        }

        public void Write(LogEntry logEntry)
        {
            LogSeverity severity = logEntry.Severity;
            string message = logEntry.Message;
            Exception exceptionObject = logEntry.Exception;
            // A failure while reporting is swallowed, so it does not reach the caller; if the
            // status report fails, the activity-log write is skipped too.
            try
            {
                IStatus status = new Status(16000, GetSevirity(severity), message, exceptionObject, moduleName); 
                ATServiceProvider.StatusService.ReportStatus(status);
                if (severity == LogSeverity.Warning || severity == LogSeverity.Error || severity == LogSeverity.Fatal)
                {
                    // Fatal and Error both map to LogError and Warning maps to LogWarning; the
                    // activity log receives the module name as its source.
                    GetActivityLog(severity)(moduleName, message); 
                }
            }
            catch (Exception)
            {
                // For now swallow the exception, as we cannot throw this from extension Models. 
            }
        }

        Action<string, string> GetActivityLog(LogSeverity severty)
        {
            switch (severty)
            {
                case LogSeverity.Warning:
                    return Microsoft.VisualStudio.Shell.ActivityLog.LogWarning;
                case LogSeverity.Fatal:
                case LogSeverity.Error:
                    return Microsoft.VisualStudio.Shell.ActivityLog.LogError;

                default:
                    return Microsoft.VisualStudio.Shell.ActivityLog.LogInformation;
            }
        }

        /// <summary>
        /// Maps onto three status levels: Warning stays Warning, Error and Fatal become Error, and
        /// every other severity becomes Information.
        /// </summary>
        StatusSeverity GetSevirity(LogSeverity severty)
        {
            switch (severty)
            {
                case LogSeverity.Warning:
                    return StatusSeverity.Warning; 
                case LogSeverity.Fatal:
                case LogSeverity.Error:
                    return StatusSeverity.Error;

                default:
                    return StatusSeverity.Information;
            }
        }


        public void WriteProjectConversionStart(string projectName)
        {
            // Not Applicable for this Sink. 
        }

        public void WriteProjectConversionEnd(ConversionStatus status)
        {
            // Not Applicable for this Sink. 
        }
    }
}
