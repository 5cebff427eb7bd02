/*
 * Collects the text of every report and output write into Messages, and additionally the text of
 * each Error-severity status into Errors. Every overload funnels into Add or ReportStatus,
 * ignoring panel names, owners, component ids and exceptions. Each list is locked on itself while
 * written, so reports from several threads don't corrupt it; reads take no lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ObvaFen.Services;

namespace Tests
{
    /// <summary>
    /// The status service of the test hosts: every message reported, and the text of each error status.
    /// </summary>
    internal class StatusLog : IStatusReportService, SStatusReportService
    {
        public readonly List<string> Messages = new List<string>();
        public readonly List<string> Errors = new List<string>();

        private void Add(string message)
        {
            lock (Messages)
            {
                Messages.Add(message);
            }
        }

        public void ReportStatus(IStatus status)
        {
            Add(status.Message);
            // Only statuses of Error severity reach Errors; the ReportError overloads add to
            // Messages only.
            if (status.Severity == StatusSeverity.Error)
            {
                lock (Errors)
                {
                    Errors.Add(status.Message);
                }
            }
        }

        public void ReportStatus(IStatus status, string panelName) { ReportStatus(status); }
        public void ReportStatusInteractive(IStatus status) { ReportStatus(status); }
        public void ReportStatusInteractive(IStatus status, Window owner) { ReportStatus(status); }
        public void WriteOutputWindow(string outputText) { Add(outputText); }
        public void WriteOutputWindow(string outputText, string panelName) { Add(outputText); }
        /// <summary>
        /// Output written with a severity is wrapped in a Status, so Error-severity output also
        /// lands in Errors.
        /// </summary>
        public void WriteOutputWindow(string outputText, string panelName, StatusSeverity severity) { ReportStatus(new Status(0, severity, outputText)); }
        public void ReportError(string message) { Add(message); }
        public void ReportError(int componentId, string message) { Add(message); }
        public void ReportError(string message, Exception ex) { Add(message); }
        public void ReportError(int componentId, string message, Exception ex) { Add(message); }
        public void ReportWarning(string message) { Add(message); }
        public void ReportWarning(int componentId, string message) { Add(message); }
        public void ReportWarning(string message, Exception ex) { Add(message); }
        public void ReportWarning(int componentId, string message, Exception ex) { Add(message); }
        public void ReportInformation(string message) { Add(message); }
        public void ReportInformation(int componentId, string message) { Add(message); }
    }
}
