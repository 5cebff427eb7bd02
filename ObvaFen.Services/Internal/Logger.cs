// The studio log: entries go to the status service, or to the trace when it is not there.
using System;
using System.Diagnostics;
using ObvaFen.Services;

namespace ObvaFen.Internal
{
    public static class Logger
    {
        public static void LogError(int componentId, string message)
        {
            Log(new Status(componentId, StatusSeverity.Error, message));
        }

        /// <summary>
        /// Takes no component id, so the status carries 0 where the other overloads put the
        /// caller's id.
        /// </summary>
        public static void LogError(string message, Exception exception)
        {
            Log(new Status(0, StatusSeverity.Error, message, exception));
        }

        public static void LogWarning(int componentId, string message)
        {
            Log(new Status(componentId, StatusSeverity.Warning, message));
        }

        public static void LogWarning(int componentId, string message, Exception exception)
        {
            Log(new Status(componentId, StatusSeverity.Warning, message, exception));
        }

        public static void LogInfo(string message)
        {
            // Passes 0 as the component id, the same value the exception overload of LogError
            // uses.
            LogInfo(message, 0);
        }

        public static void LogInfo(string message, int componentId)
        {
            Log(new Status(componentId, StatusSeverity.Information, message));
        }

        private static void Log(IStatus status)
        {
            // Looked up afresh on every entry and held in a local, so the null test and the report
            // use one object; entries go to the trace until a package provides the service, and
            // they are not sent to it later.
            IStatusReportService statusService = ATServiceProvider.StatusService;
            if (statusService != null)
            {
                statusService.ReportStatus(status);
            }
            else
            {
                Trace.WriteLine(status.ToString());
            }
        }
    }
}
