/*
 * Reports two statuses of different severity through the status service of a studio host and
 * checks where each one ends up. The output window's General pane shows only the warning. The
 * application status log holds both, and the previous run's log has moved to a ".1" file that
 * holds "earlier run".
 */
using System.IO;
using ObvaFen.Services;
using Xunit;

namespace Tests.CoreServices063
{
    [Collection("ATServiceProvider")]
    public class StatusReportServiceTests
    {
        [Fact]
        public void LogsEveryStatusAndShowsThoseAtTheThreshold()
        {
            using (var host = new StudioHost())
            {
                // Both statuses share the code 12000 and differ only in severity, so the threshold
                // alone decides what the pane shows.
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Warning, "Device file not found"));
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Information, "Build started"));

                // The output window shows warnings and up; the log file keeps both, and the log of the
                // earlier run has moved to .1.
                string general = host.Output.Panes["General"].Text.ToString();
                Assert.Contains("Device file not found", general);
                Assert.DoesNotContain("Build started", general);
                string logPath = Path.Combine(StudioHost.LogFolder, "ApplicationStatus.log");
                string log;
                // FileShare.ReadWrite lets the read succeed even while the log is still open for
                // writing inside the host's using block.
                using (var reader = new StreamReader(new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    log = reader.ReadToEnd();
                }
                Assert.Contains("Device file not found", log);
                Assert.Contains("Build started", log);
                Assert.Equal("earlier run", File.ReadAllText(logPath + ".1").Trim());
            }
        }
    }
}
