/*
 * Adds IStatus extension methods that forward a status to the StatusService of ATServiceProvider,
 * either interactively or plainly. When that service is null, the status is silently dropped.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
    public static class StatusExtensions
    {
        // Shortcut for ReportStatusInteractive
        public static void ReportStatusInteractive(this IStatus status)
        {
            // The service is fetched again on every call rather than cached.
            IStatusReportService IStatusReportService = ATServiceProvider.StatusService;
            if (null != IStatusReportService)
            {
                IStatusReportService.ReportStatusInteractive(status);
            }
        }

        // Shortcut for ReportStatus
        public static void ReportStatus(this IStatus status)
        {
            IStatusReportService IStatusReportService = ATServiceProvider.StatusService;
            if (null != IStatusReportService)
            {
                IStatusReportService.ReportStatus(status);
            }
        }
    }
}
