using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Windows;
using ObvaFen.Services;
using Tests.Tool;

namespace Tests.CoreServices
{
    /// <summary>
    /// The host the core services run in: a service container with the status service, handed to
    /// ATServiceProvider.
    /// </summary>
    internal class CoreHost : IDisposable
    {
        public readonly ServiceContainer Services = new ServiceContainer();
        public readonly List<string> Errors;

        public CoreHost()
        {
            PresentationFrameworkResolver.Install();
            Errors = AddStatusService(Services);
            ATServiceProvider.SetServiceProvider(Services);
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> AddStatusService(ServiceContainer services)
        {
            var log = new StatusLog();
            services.AddService(typeof(SStatusReportService), log);
            return log.Errors;
        }

        /// <summary>
        /// Keeps the errors reported to the status service and written to the output window.
        /// </summary>
        private class StatusLog : IStatusReportService, SStatusReportService
        {
            public readonly List<string> Errors = new List<string>();

            public void ReportStatus(IStatus status)
            {
                if (status.Severity == StatusSeverity.Error)
                {
                    lock (Errors)
                    {
                        Errors.Add(status.Message);
                    }
                }
            }

            public void WriteOutputWindow(string outputText, string panelName, StatusSeverity severity)
            {
                ReportStatus(new Status(0, severity, outputText));
            }

            public void ReportStatus(IStatus status, string panelName) { ReportStatus(status); }
            public void ReportStatusInteractive(IStatus status) { ReportStatus(status); }
            public void ReportStatusInteractive(IStatus status, Window owner) { ReportStatus(status); }
            public void WriteOutputWindow(string outputText) { }
            public void WriteOutputWindow(string outputText, string panelName) { }
            public void ReportError(string message) { }
            public void ReportError(int componentId, string message) { }
            public void ReportError(string message, Exception ex) { }
            public void ReportError(int componentId, string message, Exception ex) { }
            public void ReportWarning(string message) { }
            public void ReportWarning(int componentId, string message) { }
            public void ReportWarning(string message, Exception ex) { }
            public void ReportWarning(int componentId, string message, Exception ex) { }
            public void ReportInformation(string message) { }
            public void ReportInformation(int componentId, string message) { }
        }
    }
}
