using System;
using ObvaFen.Services;

namespace Toolchain.XC8ToolchainProvider.Toolchain.C.ToolchainOptionsHelper
{

    /// <summary>
    /// Provides a method to Report Status to the tool window
    /// </summary>
    static class XC8ToolchainStatusReportService
    {
        /// <summary>
        /// Object that holds the StatusReport service
        /// </summary>
        static private IStatusReportService StatusReporter;

        /// <summary>
        /// Intialises the private static Status reporter
        /// </summary>
        static XC8ToolchainStatusReportService()
        {
            // Resolved once in the static constructor; if the service is not available at that
            // moment, every later report is dropped.
            StatusReporter = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(ObvaFen.Services.SStatusReportService)) as IStatusReportService;
        }


        /// <summary>
        /// Method that reports the status to the Output Window
        /// </summary>
        public static void ReportStatus(StatusSeverity severity, string message)
        {
            if (StatusReporter != null)
            {
                // Every message is reported with the fixed code 17000.
                StatusReporter.ReportStatus(new Status(17000, severity, message));
            }
        }
    }
}
