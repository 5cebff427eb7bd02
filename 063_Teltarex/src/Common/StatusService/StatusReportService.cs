using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;
using System.Windows;
using Window = System.Windows.Window;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using ObvaFen.Services.Impl;
using EnvDTE;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using Teltarex.VsIde.AvrStudio.Utils;
using System.Text;

namespace Teltarex.Common.StatusService
{
    /// <summary>
    /// A singleton class that implements IStatusReportService, to allow VS components to report status
    /// </summary>
    public sealed class StatusReportService :IStatusReportService, SStatusReportService
    {
        const string LogFileName = "ApplicationStatus.log";
        const string ArgumentMessage = "Argument cannot be null";
        static readonly object SyncLock = new object();
        /// <summary>
        /// These static fields are shared by the constructor and PrepareLogFile. Change them only
        /// under SyncLock.
        /// </summary>
        static bool isLogging = false;
        static string lastKnownLogFolderPath = null;
        private static StatusReportService instance = null;
        private static string logFilePath;
        private static StreamWriter logFileWriter;
        private static StatusServiceOptionPage options;
        private static MyListener customListener;

        /// <summary>
        /// Trace listener that prefixes each line with the local time of day. After any write fails
        /// it stops writing for good, so a broken log can never throw into a caller's Trace call.
        /// </summary>
        internal sealed class MyListener : DefaultTraceListener
        {
            private System.IO.StreamWriter stream;

            public MyListener(System.IO.StreamWriter stream)
            {
                this.stream = stream;
            }

            /// <summary>
            /// Holds the listener that was removed from Trace.Listeners so it stays reachable.
            /// </summary>
            public TraceListener OuterListener { get; set; }

            public void StopListening()
            {
                stream = null;
            }

            public override void WriteLine(string message)
            {
                if (stream == null)
                {
                    return;
                }

                try
                {
                    DateTime now = DateTime.Now;
                    // Example: 09:05:03.007: message. Hours use the 24-hour clock, and no date is
                    // written.
                    message = now.Hour.ToString("D2") + ":" + now.Minute.ToString("D2") + ":" + now.Second.ToString("D2") + "." + now.Millisecond.ToString("D3") + ": " + message;
                    stream.WriteLine(message);
                    return;
                }
                catch (Exception)
                {
                    // Dropping the stream makes every later write a no-op instead of retrying a
                    // broken file.
                    stream = null;
                }
            }
        }

        private DispatcherTimer outputWindowReadyTimer = null;
        private Dictionary<string, Guid> outputWindowGuids = null;
        private Dictionary<string, List<string>> queuedMessages = new Dictionary<string, List<string>>();
    
        /// <summary>
        /// Constructor for the StatusReportService. This constructor is private and only accessible from within the class,
        /// ensuring that it is never called externally and thereby preserving the singular behaviour of this class.
        /// </summary>
        private StatusReportService()
        {
            // Uses the page the IDE created if one exists. Otherwise it makes a private one, which
            // also becomes the page's static Instance.
            options = (StatusServiceOptionPage.Instance != null) ? StatusServiceOptionPage.Instance : new StatusServiceOptionPage();
            // PrepareLogFile already swaps in a listener that has the new writer. The lines below
            // swap again, so the listener PrepareLogFile installed becomes the OuterListener.
            PrepareLogFile();
            customListener = new MyListener(logFileWriter);
            customListener.OuterListener = Trace.Listeners[0];
            Trace.Listeners.RemoveAt(0);
            Trace.Listeners.Add(customListener);

            Trace.WriteLine("Constructing a new instance of Status Report Service");
            // Writing a single space creates the General pane, or queues it, at start-up.
            WriteOutputWindow(" ");
        }

        /// <summary>
        /// Returns the singleton instance of the StatusReportService, without providing references
        /// to consumers outside of AWSDK.
        /// </summary>
        /// <returns>The singleton instance of the StatusReportService.</returns>
        public static StatusReportService GetInstance()
        {
            // The check is not locked, so two threads calling for the first time could each build
            // an instance.
            if (instance == null)
            {
                instance = new StatusReportService();
            }

            Trace.WriteLine("Providing a new reference to the instance of Status Report Service");
            return instance;
        }

        /// <summary>
        /// Gets the singleton instance of the StatusReportService.
        /// </summary>
        /// <returns>An instance of the StatusReportService.</returns>
        public static StatusReportService GetSingleton()
        {
            if (instance == null)
            {
                instance = new StatusReportService();
            }

            return instance;
        }

        #region IStatusReportService members
        /// <summary>
        /// Records the status parameter to Trace and makes it accessible to other elements of the software
        /// suite by adding it to the appropriate immutable object.
        /// </summary>
        /// <param name="status">The status of a component which acts in ways that other parts of the software suite may care to hear of.</param>
        public void ReportStatus(IStatus status)
        {
            if (status == null)
            {
                // The General pane is used when no panel is named.
                throw new ArgumentException(ArgumentMessage, "status");
            }

            ReportStatus(status, "General");
        }

        /// <summary>
        /// Records the status parameter to Trace and makes it accessible to other elements of the software
        /// suite by adding it to the appropriate immutable object.
        /// </summary>
        /// <param name="status">The status of a component which acts in ways that other parts of the software suite may care to hear of.</param>
        /// <param name="panelName">The name of the output Panel that this status will be printed into</param>
        public void ReportStatus(IStatus status, string panelName)
        {
            if (status == null)
            {
                throw new ArgumentException(ArgumentMessage, "status");
            }

            if (panelName == null)
            {
                throw new ArgumentException(ArgumentMessage, "panelName");
            }

            lock (SyncLock)
            {
                // Every status is written to the log file whatever the display threshold. The
                // threshold only limits what reaches the output window.
                if (logFileWriter != null)
                {
                    Trace.WriteLine(status.ToString());
                }

                // Compares enum values, so the threshold relies on the severities being declared
                // in rising order.
                if(status.Severity < options.ViewSeverity)
                {
                    return;
                }

                WriteOutputWindowFormatted(status + System.Environment.NewLine, panelName);
            }
        }

        /// <summary>
        /// Gets the log file path
        /// </summary>
        public string LogFileFolderPath
        {
            get
            {
                return lastKnownLogFolderPath;
            }
        }

        /// <summary>
        /// Used to update the log location for the external tools.
        /// </summary>
        /// <param name="value">The StatusOptions object containing the location.</param>
        internal void OnOptionsPropertyValueChanged(StatusOptions value)
        {
            // The log is rebuilt only when the folder changes, compared without regard to case.
            // Applying the page again with the same folder keeps the current file.
            var newLocation = value.LogFolderLocation;
            if (string.Compare(lastKnownLogFolderPath, newLocation, StringComparison.OrdinalIgnoreCase) != 0)
            {
                PrepareLogFile();
            }
        }

        /// <summary>
        /// Creates a new file in the Log Folder location
        /// </summary>
        private static void PrepareLogFile()
        {
            try
            {
                lock (SyncLock)
                {
                    // The old writer is closed and its listener stopped before rotating, because
                    // an open file cannot be moved.
                    if (isLogging && logFileWriter != null)
                    {
                        logFileWriter.Close();
                        logFileWriter = null;
                        customListener.StopListening();
                        isLogging = false;
                    }

                    #region Create log folder if it doesn't exist
                    if (!Directory.Exists(options.LogLocation))
                    {
                        // the directory path does not exist so try to create it
                        Directory.CreateDirectory(options.LogLocation);
                    }
                    #endregion

                    #region Log File management
                    // Rotation keeps up to five old logs. .5 is deleted, then .4 to .1 each move
                    // up one, then the current log becomes .1. This runs from the highest number
                    // down so that no move lands on an existing file.
                    logFilePath = System.IO.Path.Combine(options.LogLocation, LogFileName);

                    try
                    {
                        if (File.Exists(logFilePath + ".5"))
                        {
                            File.Delete(logFilePath + ".5");
                        }
                    }
                    catch (Exception)
                    {
                    }

                    for (int i = 4; i > 0; i--)
                    {
                        try
                        {
                            if (File.Exists(logFilePath + "." + i))
                            {
                                File.Move(logFilePath + "." + i, logFilePath + "." + (i + 1));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    try
                    {
                        if (File.Exists(logFilePath))
                        {
                            File.Move(logFilePath, logFilePath + ".1");
                        }
                    }
                    catch (Exception)
                    {
                    }
                    #endregion

                    lastKnownLogFolderPath = options.LogLocation;

                    #region Create new log file or incrementally check for a usable filename
                    // If the base name still exists, for example because it could not be moved,
                    // the loop tries ApplicationStatus_2.log up to _1000.log. Past that it gives
                    // up and reuses the last candidate.
                    int counter = 2;
                    string resultingFileName = logFilePath;
                    while (true)
                    {
                        if (File.Exists(resultingFileName))
                        {
                            resultingFileName = logFilePath;
                            string key = "_" + counter + ".log";
                            // Replace changes every ".log" in the whole path, including any found
                            // in folder names.
                            resultingFileName = resultingFileName.Replace(".log", key);
                            counter++;
                            if (counter <= 1000)
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }

                        logFilePath = resultingFileName;
                        break;
                    }

                    logFileWriter = File.CreateText(logFilePath);
                    // AutoFlush keeps the log complete up to the last line even if the process
                    // dies.
                    logFileWriter.AutoFlush = true;
                    customListener = new MyListener(logFileWriter);
                    customListener.OuterListener = Trace.Listeners[0];
                    Trace.Listeners.RemoveAt(0);
                    Trace.Listeners.Add(customListener);
                    #endregion

                    isLogging = true;
                }
            }
            catch (Exception e)
            {
                // The message box is shown only off the UI thread. On the UI thread, or with no
                // WPF application, the failure is silent and logging stays off.
                if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess() )
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Resources.CouldNotCreateStatusReportLogFile, e.Message));
                }
            }
        }

        /// <summary>
        /// Records the information in the outputText parameter to accessible storage.
        /// </summary>
        /// <param name="outputText">The text that is to be reported.</param>
        /// <param name="panelName">The destination for the text that is to be reported here.</param>
        /// <param name="severity">The severity of this message.</param>
        public void WriteOutputWindow(string outputText, string panelName, StatusSeverity severity)
        {
            WriteOutputWindowHelper(outputText, panelName, severity);
        }

        /// <summary>
        /// Records the information in the outputText parameter to accessible storage.
        /// </summary>
        /// <param name="outputText">The text that is to be reported.</param>
        /// <param name="panelName">The destination for the text that is to be reported here.</param>
        public void WriteOutputWindow(string outputText, string panelName)
        {
            WriteOutputWindowHelper(outputText, panelName);
        }

        /// <summary>
        /// Records the information in the outputText parameter to accessible storage.
        /// </summary>
        /// <param name="outputText">The text that is to be reported.</param>
        public void WriteOutputWindow(string outputText)
        {
            WriteOutputWindowHelper(outputText, "General");
        }

        /// <summary>
        /// Helper function to write the information in the outputText parameter to accessible storage.
        /// </summary>
        /// <param name="outputText">The text that is to be reported.</param>
        /// <param name="panelName">The destination for the text that is to be reported here.</param>
        private void WriteOutputWindowHelper(string outputText, string panelName = "General", StatusSeverity severity = StatusSeverity.Information)
        {
            // A null text throws, but empty text is accepted.
            if (outputText == null)
            {
                throw new ArgumentException(ArgumentMessage, "outputText");
            }

            if (logFileWriter != null)
            {
                Trace.WriteLine(outputText);
            }

            if (severity < options.ViewSeverity)
            {
                return;
            }

            // Unlike ReportStatus, this appends "\n" rather than Environment.NewLine.
            WriteOutputWindowFormatted(outputText + "\n", panelName);
        }

        /// <summary>
        /// Fires every five seconds while messages are queued and the output window service is not
        /// yet available.
        /// </summary>
        void OnOutputWindowReadyTick(object sender, EventArgs eventArgs)
        {
            GetOutputWindow();
        }

        /// <summary>
        /// Fetches the output window service. Once it is available, this stops the retry timer and
        /// flushes the queued messages in panel order.
        /// </summary>
        private IVsOutputWindow GetOutputWindow()
        {
            lock (queuedMessages)
            {
                IVsOutputWindow vsOutputWindow = ATServiceProvider.GetService<SVsOutputWindow, IVsOutputWindow>();

                if (vsOutputWindow == null)
                {
                    Trace.WriteLine("Failed to get a reference to IVsOutputWindow");
                }
                else
                {
                    if (outputWindowReadyTimer != null)
                    {
                        outputWindowReadyTimer.Stop();
                        outputWindowReadyTimer.Tick -= OnOutputWindowReadyTick;
                        outputWindowReadyTimer = null;
                    }

                    if (queuedMessages.Count > 0)
                    {
                        var messages = queuedMessages;
                        // The queue is swapped before the flush so the writes below go into a
                        // fresh queue rather than the one being looped over. The lock is
                        // re-entrant on this thread.
                        queuedMessages = new Dictionary<string, List<string>>();

                        foreach (var panelName in messages.Keys)
                        {
                            foreach (var outputText in messages[panelName])
                            {
                                WriteOutputWindowFormatted(outputText, panelName);
                            }
                        }
                    }
                }

                return vsOutputWindow;
            }
        }

        /// <summary>
        /// Looks up an existing pane by name, ignoring case. Any DTE failure counts as not found.
        /// </summary>
        private static bool DoesPanelExist(string name, out string guid)
        {
            guid = string.Empty;

            DTE2 dte = (DTE2)Package.GetGlobalService(typeof(DTE));

            try
            {
                OutputWindowPanes panes = dte.ToolWindows.OutputWindow.OutputWindowPanes;

                int count = panes.Count;
                // DTE collections are 1-based.
                for (int i = 1; i <= count; i++)
                {
                    OutputWindowPane p = panes.Item(i);

                    if (string.Compare(name, p.Name, true) == 0)
                    {
                        guid = p.Guid;
                        return true;
                    }
                }
            }
            catch(Exception)
            { }

            return false;
        }

        private void WriteOutputWindowFormatted(string outputText, string panelName = "General")
        {
            try
            {
                IVsOutputWindow vsOutputWindow;
                lock (queuedMessages)
                {
                    vsOutputWindow = GetOutputWindow();
                    if (vsOutputWindow == null)
                    {
                        if (!queuedMessages.ContainsKey(panelName))
                        {
                            queuedMessages.Add(panelName, new List<string>());
                        }

                        queuedMessages[panelName].Add(outputText);

                        if (outputWindowReadyTimer == null)
                        {
                            outputWindowReadyTimer = new DispatcherTimer();
                            outputWindowReadyTimer.Interval = new TimeSpan(0, 0, 5);
                            outputWindowReadyTimer.Tick += OnOutputWindowReadyTick;
                            outputWindowReadyTimer.Start();
                        }

                        return;
                    }
                }

                string guidAsString;
                Guid guidToUse;
                // Panes that are not found get a GUID derived from a hash of the panel name. The
                // same name then maps to the same pane across sessions, and the result is cached
                // per name.
                if (!DoesPanelExist(panelName, out guidAsString))
                {
                    if (outputWindowGuids == null)
                    {
                        outputWindowGuids = new Dictionary<string, Guid>();
                    }

                    if (!outputWindowGuids.ContainsKey(panelName))
                    {
                        // Guid(byte[]) needs exactly 16 bytes, so the hasher must produce a
                        // 16-byte digest. Any other length throws, and the catch below swallows
                        // it.
                        outputWindowGuids.Add(panelName, new Guid(FileContentHashCalculator.GetHasher().GetAlgorithm().ComputeHash(System.Text.Encoding.Default.GetBytes("generic_outputpane_" + panelName))));
                    }

                    guidToUse = outputWindowGuids[panelName];
                }
                else
                {
                    guidToUse = new Guid(guidAsString);
                }

                IVsOutputWindowPane outputWindowPane;
                if (Microsoft.VisualStudio.ErrorHandler.Failed(vsOutputWindow.GetPane(ref guidToUse, out outputWindowPane)))
                {
                    // The pane is created visible and not cleared when a solution closes, then
                    // fetched again.
                    vsOutputWindow.CreatePane(ref guidToUse, panelName, System.Convert.ToInt32(true), System.Convert.ToInt32(false));
                    if (Microsoft.VisualStudio.ErrorHandler.Failed(vsOutputWindow.GetPane(ref guidToUse, out outputWindowPane)))
                    {
                        Trace.WriteLine("Failed to get a reference to the Output window " + panelName + " pane");
                        return;
                    }
                }

                // A text that starts with the character U+0002 clears the pane, and nothing is
                // written.
                if (outputText.StartsWith(char.ConvertFromUtf32(2)))
                {
                    outputWindowPane.Clear();
                    return;
                }

                if (Microsoft.VisualStudio.ErrorHandler.Failed(outputWindowPane.OutputStringThreadSafe(outputText)))
                {
                    Trace.WriteLine("Failed to write on the Output window");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Displays an interactive dialog presenting the status with a specified owner for the interactive dialog.
        /// </summary>
        /// <param name="status">The status to be presented and also reported to the user.</param>
        /// <param name="owner">The owner of the interactive dialog.</param>
        public void ReportStatusInteractive(IStatus status, Window owner)
        {
            if (status == null)
            {
                throw new ArgumentException(ArgumentMessage, "status");
            }

            if (owner == null)
            {
                throw new ArgumentException(ArgumentMessage, "owner");
            }

            ReportStatusInteractiveWithParent(status, owner);
        }

        /// <summary>
        /// Displays an interactive dialog presenting the status with an indeterminate owner for the interactive dialog.
        /// </summary>
        /// <param name="status">The status to be presented and also reported to the user.</param>
        public void ReportStatusInteractive(IStatus status)
        {
            if (status == null)
            {
                throw new ArgumentException(ArgumentMessage, "status");
            }

            ReportStatusInteractiveWithParent(status, null);
        }

        private void ReportStatusInteractiveWithParent(IStatus status, Window owner, bool doNotRecurse = false)
        {
            if (Application.Current != null)
            {
                // Calls from other threads are marshalled once to the UI thread. The flag stops
                // the marshalled call from marshalling again.
                if(!Application.Current.Dispatcher.CheckAccess() && !doNotRecurse)
                {
                    Application.Current.Dispatcher.Invoke(new Action<IStatus, Window, bool>(ReportStatusInteractiveWithParent), status, owner, true);
                    return;
                }
            }

            // Each status is shown at most once. The flag is set before reporting so that a second
            // request returns early.
            if (status.IsLogged)
            {
                return;
            }

            status.IsLogged = true;
            ReportStatus(status);

            string envVariable = Environment.GetEnvironmentVariable("AVR_STUDIOS_SHOW_MODAL_DIALOGS");
            // The dialog appears only when this environment variable is exactly "1". Otherwise the
            // status is only logged and written to the output window.
            if (string.IsNullOrEmpty(envVariable) || !envVariable.Equals("1"))
            {
                return;
            }

            StatusDialog dialog = new StatusDialog(status);

            if (Application.Current != null)
            {
                // The owner passed in is overridden whenever a WPF application exists. The active
                // window is preferred, then the main window. SingleOrDefault throws if more than
                // one window is active.
                owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            }

            if (owner != null)
            {
                dialog.Owner = owner;
            }

            dialog.ShowModal();        
        }

        /// <summary>
        /// Reports that an critical error took place.
        /// </summary>
        /// <param name="message">The message to be reported.</param>
        public void ReportError(string message)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            // An id of -1 marks a status with no component. The message is interned.
            IStatus status = new Status(-1, StatusSeverity.Error, string.Intern(message));
            ReportStatus(status);
        }

        /// <summary>
        /// Reports that an critical error took place.
        /// </summary>
        /// <param name="componentId">The unique identifier of the author of the status.</param>
        /// <param name="message">The message to be reported.</param>
        public void ReportError(int componentId, string message)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            IStatus status = new Status(componentId, StatusSeverity.Error, message);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports that an critical error took place.
        /// </summary>
        /// <param name="componentId">The unique identifier of the author of the status.</param>
        /// <param name="message">The message to be reported.</param>
        /// <param name="ex">The exception to be reported.</param>
        public void ReportError(int componentId, string message, Exception ex)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            if (ex == null)
            {
                throw new ArgumentException(ArgumentMessage, "ex");
            }

            IStatus status = new Status(componentId, StatusSeverity.Error, message, ex);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports that an critical error took place.
        /// </summary>
        /// <param name="message">The message to be reported.</param>
        /// <param name="ex">The exception to be reported.</param>
        public void ReportError(string message, Exception ex)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            if (ex == null)
            {
                throw new ArgumentException(ArgumentMessage, "ex");
            }

            IStatus status = new Status(-1, StatusSeverity.Error, string.Intern(message), ex);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports a warning condition among the preferred status output.
        /// </summary>
        /// <param name="message">The message to be reported.</param>
        public void ReportWarning(string message)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            IStatus status = new Status(-1, StatusSeverity.Warning, string.Intern(message));
            ReportStatus(status);
        }

        /// <summary>
        /// Reports a warning condition among the preferred status output.
        /// </summary>
        /// <param name="componentId">The unique identifier of the author of the status.</param>
        /// <param name="message">The message to be reported.</param>
        public void ReportWarning(int componentId, string message)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            IStatus status = new Status(componentId, StatusSeverity.Warning, message);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports a warning condition among the preferred status output.
        /// </summary>
        /// <param name="componentId">The unique identifier of the author of the status.</param>
        /// <param name="message">The message to be reported.</param>
        /// <param name="ex">The exception to be reported.</param>
        public void ReportWarning(int componentId, string message, Exception ex)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            if (ex == null)
            {
                throw new ArgumentException(ArgumentMessage, "ex");
            }

            IStatus status = new Status(componentId, StatusSeverity.Warning, message, ex);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports a warning condition among the preferred status output.
        /// </summary>
        /// <param name="message">The message to be reported.</param>
        /// <param name="ex">The exception to be reported.</param>
        public void ReportWarning(string message, Exception ex)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            if (ex == null)
            {
                throw new ArgumentException(ArgumentMessage, "ex");
            }

            IStatus status = new Status(-1, StatusSeverity.Warning, string.Intern(message), ex);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports general information that may be interesting to read.
        /// </summary>
        /// <param name="componentId">The unique identifier of the author of the status.</param>
        /// <param name="message">The text to be reported.</param>
        public void ReportInformation(int componentId, string message)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            IStatus status = new Status(componentId, StatusSeverity.Information, message);
            ReportStatus(status);
        }

        /// <summary>
        /// Reports general information that may be interesting to read.
        /// </summary>
        /// <param name="message">The text to be reported.</param>
        public void ReportInformation(string message)
        {
            if (message == null)
            {
                throw new ArgumentException(ArgumentMessage, "message");
            }

            IStatus status = new Status(-1, StatusSeverity.Information, message);
            ReportStatus(status);
        }
        #endregion
    }
}
