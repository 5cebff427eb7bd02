/*
 * Wizard page that starts a conversion and shows its progress as it happens. It registers itself
 * as a log sink with the engine and starts the run on a pool thread. The engine then calls back
 * with progress, import start and finish, project start and end, and log entries. Each callback
 * moves to the UI thread with BeginInvoke and is dropped if the control has no handle yet. Log
 * entries become child nodes under the project node held in treeView.CurrentNode. Entries that
 * arrive with no project open are collected under a shared failure node.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ProjectImporter.Core.Logging;
using System.Runtime.InteropServices;
using System.Security;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using ProjectImporter.Core.Framework;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;
using Microsoft.VisualStudio.Shell.Interop;

namespace ProjectImporter.Core.UI
{
    partial class AvrProjectConversionAndProgressPage : ILoggerSink, IAvrWizardPage<AvrWizardState>
    {
        #region Members
        /// <summary>
        /// Set once in the constructor. It supplies the events, the run and the log file path that
        /// is opened when leaving the page.
        /// </summary>
        private readonly AVRConversionEngine _conversionEngine;

        /// <summary>
        /// Feature and flag arguments for CoInternetSetFeatureEnabled, used as a pair around the
        /// navigation to the log file.
        /// </summary>
        private const int FEATURE_LOCALMACHINE_LOCKDOWN = 8;
        private const int SET_FEATURE_ON_THREAD = 2;
        private SaveFileDialog saveFileDialog1;
        private DoubleBufferedTreeView treeView;
        private PrintDialog printDialog1;
        private CheckBox checkBoxShowConversionLog;
        #endregion

        #region Events

        public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged;
        public event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged;
        public event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged;
        public event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage;
        public event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent runs first because the handlers wired here use the controls.
        /// Subscribing here lets updates arrive as soon as a run starts.
        /// </summary>
        public AvrProjectConversionAndProgressPage(AVRConversionEngine avrProjectConversionEngine)
        {
            InitializeComponent();
            this._conversionEngine = avrProjectConversionEngine;
            avrProjectConversionEngine.ConversionStatusChanged += this.avrProjectConversionEngine_ConversionStatusChanged;
            avrProjectConversionEngine.ImportStatusChanged += this.avrProjectConversionEngine_ImportStatusChanged;
        }
        #endregion

        #region IAVRWizardPage Implemenation

        public void LoadPage()
        {
            // Clears the tree, status text and bar left by any earlier run. A maximum of 100
            // matches the 0 to 100 percentages the engine reports.
            this.ClearUI();
            progressBar.Maximum = 100;
            // Only exceptions from registering or queueing reach this catch. Errors during the
            // conversion are caught by the engine on the pool thread and reported through the
            // sinks and a 100 percent progress event.
            try
            {
                _conversionEngine.RegisterSinks(new[] { this });
                _conversionEngine.RunAsync();
            }
            catch (Exception ex)
            {
                this.UpdateUIOnConversionFailed(ex);
            }
        }

        /// <summary>
        /// Called when conversion engine changes the import state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void avrProjectConversionEngine_ImportStatusChanged(object sender, ImportStatusChangedEventArgs e)
        {
            // BeginInvoke needs a window handle, so events raised before the control is created
            // are discarded.
            if (!this.IsHandleCreated)
            {
                return;
            }

            this.BeginInvoke(new Action(() =>
            {
                switch (e.Status)
                {
                    // Finish and Previous are both disabled while the import runs.
                    case ImportStatus.Started:
                        if (WizardFinishAllowedStatusChanged != null)
                        {
                            WizardFinishAllowedStatusChanged(this, new WizardFinishAllowedStatusChangedEventArgs(false));
                        }

                        if (WizardPreviousAllowedStatusChanged != null)
                        {
                            WizardPreviousAllowedStatusChanged(this, new WizardPreviousAllowedStatusChangedEventArgs(false));
                        }

                        break;
                    // The engine raises Finished from its finally block, so this runs after both
                    // success and failure. It re-enables both buttons, restores the cursor and
                    // opens Solution Explorer.
                    case ImportStatus.Finished:
                        if (WizardFinishAllowedStatusChanged != null)
                        {
                            WizardFinishAllowedStatusChanged(this, new WizardFinishAllowedStatusChangedEventArgs(true));
                        }

                        if (WizardPreviousAllowedStatusChanged != null)
                        {
                            WizardPreviousAllowedStatusChanged(this, new WizardPreviousAllowedStatusChangedEventArgs(true));
                        }
                        Cursor.Current = Cursors.Default;
                        ObvaFen.Utilities.Shell.ShellServices.DTE().ExecuteCommand(@"View.SolutionExplorer", "");
                        break;
                }
            }));
        }

        public void RefreshPage()
        {
        }

        /// <summary>
        /// Operation performed right before leaving the page
        /// </summary>
        /// <param name="reason">Reason for stop</param>
        /// <returns>Returns if the wizard can continue to the next or not</returns>
        public bool TryLeavePage(out string reason)
        {
            reason = string.Empty;
            // The log is opened on leaving the page. The method always returns true, so the wizard
            // is never held back here.
            if (this.checkBoxShowConversionLog.Checked)
            {
                this.ShowConversionLogInInternalBrowser();
            }
            return true;
        }

        /// <summary>
        /// Writes the project conversion start
        /// </summary>
        /// <param name="projectName">Project name</param>
        public void WriteProjectConversionStart(string projectName)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }

            this.BeginInvoke(new Action(() =>
            {
                // The new top-level node becomes CurrentNode, so later log entries nest under this
                // project until WriteProjectConversionEnd clears it.
                treeView.CurrentNode = treeView.Nodes.Add(projectName);
            }));
        }

        /// <summary>
        /// Logs an entry
        /// </summary>
        /// <param name="logEntry">Log to log</param>
        public void Write(LogEntry logEntry)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }

            // Queued with BeginInvoke, so entries are added on the UI thread in the order the
            // engine wrote them, and the worker thread does not wait.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                WriteToUI(logEntry);
            }));
        }

        public void WriteProjectConversionEnd(ConversionStatus status)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }

            this.BeginInvoke(new Action(() =>
            {
                if (treeView.CurrentNode == null)
                {
                    return;
                }
                // The node's text color reuses the severity palette: Success maps to Success,
                // Failure to Fatal, and SuccessWithErrors to Error. Any other status leaves the
                // color unchanged.
                switch (status)
                {
                    case ConversionStatus.Success:
                        treeView.CurrentNode.ForeColor = GetBackColor(LogSeverity.Success);
                        break;
                    case ConversionStatus.Failure:
                        treeView.CurrentNode.ForeColor = GetBackColor(LogSeverity.Fatal);
                        break;
                    case ConversionStatus.SuccessWithErrors:
                        treeView.CurrentNode.ForeColor = GetBackColor(LogSeverity.Error);
                        break;
                }
                // Entries that arrive between now and the next project start are filed under the
                // general failure node by WriteToUI.
                treeView.CurrentNode = null; // end of current project - reset
            }));
        }

        public AvrWizardState State { get; set; }
        public WizardPageCustomizer WizardPageCustomizer { get; set; }
        public void Initialize(AvrWizardState state)
        {
        }

        public WizardPageCustomizer GetWizardPageCustomizer()
        {
            // Sets the page title and the labels of the Previous, Convert, Finish and Cancel
            // buttons; each ampersand marks an access key.
            return new WizardPageCustomizer(
                                      "Conversion Status",
                                      "",
                                      true,
                                      true,
                                      true,
                                      false,
                                      "< &Previous",
                                      "C&onvert >",
                                      "&Finish",
                                      "&Cancel"
                                  );
        }

        #endregion

        #region Private Methods

        private void UpdateUIOnConversionFailed(Exception exception)
        {
            // Fills the bar and shows the exception message, so a failed start still reads as
            // finished.
            if (progressBar != null)
                progressBar.Value = progressBar.Maximum;
            this.SetStatus(exception.Message);
        }

        private void ClearUI()
        {
            this.SetStatus(string.Empty);
            treeView.Nodes.Clear();
            progressBar.Value = 0;
        }

        private void avrProjectConversionEngine_ConversionStatusChanged(object sender, ConversionStatusChangedEventArgs e)
        {
            // The bar is updated only when this is called off the UI thread, as happens with a run
            // started through RunAsync. A call made on the UI thread leaves the bar unchanged.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // A ProgressBar throws when Value exceeds Maximum, so a reported 101 is shown
                    // as 100.
                    if (e.Percent > progressBar.Maximum)
                    {
                        progressBar.Value = progressBar.Maximum;
                    }
                    else
                    {
                        progressBar.Value = e.Percent;
                    }
                }));
            }
        }

        private void WriteToUI(LogEntry logEntry)
        {
            // The entry's severity picks its background color; an unknown severity throws here, on
            // the UI thread.
            Color backColor = GetBackColor(logEntry.Severity);
            TreeNode logEntryNode = new TreeNode(logEntry.Message) { BackColor = backColor };
            // With no open project node, the entry goes under the shared failure node. That node
            // then stays CurrentNode, so following entries join it until a new project starts.
            if (treeView.CurrentNode == null)
            {
                this.AddToGeneralFailureInformation();
            }
            treeView.CurrentNode.Nodes.Add(logEntryNode);
            // The parent is expanded only when its first child arrives, so a node the user
            // collapses later stays collapsed.
            if (treeView.CurrentNode.GetNodeCount(false) == 1) treeView.CurrentNode.Expand();
            // Scrolls to the newest entry when it is out of view; the status label then shows the
            // latest message.
            if (!treeView.CurrentNode.LastNode.IsVisible) treeView.CurrentNode.LastNode.EnsureVisible();
            this.SetStatus(logEntry.Message);
        }

        private void AddToGeneralFailureInformation()
        {
            TreeNode generalFailureNode;
            // Searches top-level nodes only, by key. The node is created with the same string as
            // key and text, so repeated failures share one node.
            var nodes = treeView.Nodes.Find("General Failure Information", false);
            if (nodes.Length == 0)
            {
                generalFailureNode = treeView.Nodes.Add("General Failure Information", "General Failure Information");
                generalFailureNode.ForeColor = GetBackColor(LogSeverity.Fatal);
            }
            else
            {
                generalFailureNode = nodes[0];
            }
            treeView.CurrentNode = generalFailureNode;
        }

        /// <summary>
        /// Serves both entry backgrounds and project node text colors. Trace and Info both map to
        /// white, and any other value throws InvalidOperationException.
        /// </summary>
        private static Color GetBackColor(LogSeverity severity)
        {
            switch (severity)
            {
                case LogSeverity.Success:
                    return Color.YellowGreen;
                case LogSeverity.Trace:
                    return Color.White;
                case LogSeverity.Info:
                    return Color.White;
                case LogSeverity.Warning:
                    return Color.LightYellow;
                case LogSeverity.Error:
                    return Color.IndianRed;
                case LogSeverity.Fatal:
                    return Color.Red;
                default:
                    throw new InvalidOperationException("Unknown Log Severity Level");
            }
        }



        /// <summary>
        /// Touches a control, so it must run on the UI thread. ClearUI, UpdateUIOnConversionFailed
        /// and WriteToUI call it there.
        /// </summary>
        private void SetStatus(string message)
        {
            labelProgressStatus.Text = message;
        }

        #region hyperlink

        /// <summary>
        /// Imports the urlmon function that switches an Internet feature on or off; the caller does
        /// not check its Int32 result.
        /// </summary>
        [DllImport("urlmon.dll", EntryPoint = "CoInternetSetFeatureEnabled", ExactSpelling = true)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]
        internal static extern Int32 CoInternetSetFeatureEnabled(Int32 featureEntry, Int32 dwFlags, bool fEnable);

        #endregion
        /// <summary>
        /// This function is for setting the active control to Conversion Status page.
        /// </summary>
        public void SetFocusToDefaultControl()
        {
            // Gives keyboard focus to the checkbox that chooses whether the log is shown.
            this.checkBoxShowConversionLog.Focus();
        }

        private void ShowConversionLogInInternalBrowser()
        {
            // Lifting the local-machine lockdown around the call lets the browser open the log
            // file from disk; it is set back right after Navigate returns.
            CoInternetSetFeatureEnabled(FEATURE_LOCALMACHINE_LOCKDOWN,
                                                           SET_FEATURE_ON_THREAD,
                                                           false); // this will alow file://

            IVsWindowFrame windowFrame;
            // Points the IDE's web browsing service at the path the engine stored when it saved
            // the log; the returned window frame is not used.
            ObvaFen.Services.ATServiceProvider.GetService<SVsWebBrowsingService, IVsWebBrowsingService>().Navigate(
                this._conversionEngine.ConversionLogFilePath,
                0,
                out windowFrame);

            CoInternetSetFeatureEnabled(FEATURE_LOCALMACHINE_LOCKDOWN,
                                                           SET_FEATURE_ON_THREAD,
                                                           true); // restore the lockdown
        }

        #endregion
    }
}
