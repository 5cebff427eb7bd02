// The status report service: the status log and the output window panes.
using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    /// <summary>
    /// This member-less interface carries only the Guid key. The members are on
    /// IStatusReportService.
    /// </summary>
    [Guid("01f6899c-dbab-4b83-b19b-21a53419b17f")]
    public interface SStatusReportService
    {
    }

    public interface IStatusReportService
    {
        /// <summary>
        /// The overloads that take panelName name the output pane to write to. WriteOutputWindow
        /// can also take a severity for its text.
        /// </summary>
        void ReportStatus(IStatus status);
        void ReportStatus(IStatus status, string panelName);
        /// <summary>
        /// The interactive forms can take an owner Window, in the same way as the dialog service.
        /// </summary>
        void ReportStatusInteractive(IStatus status);
        void ReportStatusInteractive(IStatus status, Window owner);
        void WriteOutputWindow(string outputText);
        void WriteOutputWindow(string outputText, string panelName);
        void WriteOutputWindow(string outputText, string panelName, StatusSeverity severity);
        /// <summary>
        /// These overloads take a plain message instead of an IStatus, optionally with an int
        /// componentId. ReportInformation has no Exception overloads, unlike ReportError and
        /// ReportWarning.
        /// </summary>
        void ReportError(string message);
        void ReportError(int componentId, string message);
        void ReportError(string message, Exception ex);
        void ReportError(int componentId, string message, Exception ex);
        void ReportWarning(string message);
        void ReportWarning(int componentId, string message);
        void ReportWarning(string message, Exception ex);
        void ReportWarning(int componentId, string message, Exception ex);
        void ReportInformation(string message);
        void ReportInformation(int componentId, string message);
    }
}
