/*
 * Registers the Live Watch tool window, a transient history window and an options page under
 * Extensions, and holds the handlers that drive the LiveWatchControl hosted in the tool window.
 * Each command handler asks the DTE debugger for its current mode and acts only in break mode,
 * except the timer toggle, which also works in run mode. Handlers look the window up without
 * creating it, so a command does nothing if the window was never opened. BeforeQueryStatus
 * handlers enable or check the same commands using the same mode rules. Debugger and solution
 * event handlers keep the control in step: the first break after design mode pushes the current
 * options and switches the control into debug state, guarded by _indebugmode, and closing a
 * solution clears every watch.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using Microsoft.Win32;
using System.Windows.Forms;

using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DalmeRio.LiveWatch
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]

    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(LiveWatchToolWindow))]
    [ProvideToolWindow(typeof(HistoryWindow), Transient = true)]
    [ProvideOptionPage(typeof(LiveWatch.OptionsDialog), "Extensions", "Live Watch", 113, 114, true)]
    [Guid(GuidList.guidLiveWatchPkgString)]
    public sealed partial class LiveWatchPackage : Package
    {
        private EnvDTE.SolutionEvents _solutionEvents;
        private EnvDTE.DebuggerEvents _debuggerEvents;

        /// <summary>
        /// True once break mode has been handed to the control after leaving design mode. Later
        /// breaks are skipped until debuggerEvents_OnEnterDesignMode clears it.
        /// </summary>
        private bool _indebugmode;

        /// <summary>
        /// Default constructor of the package.
        /// </summary>
        public LiveWatchPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }
        /// <summary>
        /// Fetches the options page through GetDialogPage. Any exception yields null, so callers
        /// can end up assigning null to the control's Options.
        /// </summary>
        public OptionsDialog LiveWatchOptions
        {
            get {
                try
                {
                    return (OptionsDialog)GetDialogPage(typeof(OptionsDialog));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// This function is the callback used to execute command when the command is clicked.
        /// </summary>
        private void ShowToolWindow(object sender, EventArgs e)
        {
            // Get the instance of the tool window
            ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, true);

            // FindToolWindow with create set to true should build the window, so a null pane or
            // frame means creation failed. Throwing stops the cast of Content below from running
            // on a missing pane.
            if ((window == null) || (window.Frame == null))
            {
               throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            // Content is the LiveWatchControl made in LiveWatchToolWindow's constructor. Options
            // are assigned before Show, so the control has the current settings when it appears.
            LiveWatchControl control = (LiveWatchControl)window.Content;
            control.Options = LiveWatchOptions;
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
        }

        /// <summary>
        /// Unlike the other command handlers, this also runs in run mode, so the timer can be
        /// started or stopped while the target is running. The window is looked up with create set
        /// to false, so nothing happens if it was never opened.
        /// </summary>
        private void ToggleTimer(object sender, EventArgs e)
        {
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode ||
               dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                if (window != null)
                {
                    LiveWatchControl control = (LiveWatchControl)window.Content;
                    control.ToggleTimer();
                }
            }
        }
        /// <summary>
        /// WatchDeleteAll, WatchWrite and DisableToggle follow the same pattern: they act only in
        /// break mode, and only when the tool window already exists.
        /// </summary>
        private void WatchDelete(object sender, EventArgs e)
        {
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                if (window != null)
                {
                    LiveWatchControl control = (LiveWatchControl)window.Content;
                    control.WatchDelete();
                }
            }
        }
        private void WatchDeleteAll(object sender, EventArgs e)
        {
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                if (window != null)
                {
                    LiveWatchControl control = (LiveWatchControl)window.Content;
                    // Passes true, whereas solutionEvents_AfterClosing passes false for the same
                    // call.
                    control.WatchDeleteAll(true);
                }
            }
        }
        private void WatchWrite(object sender, EventArgs e)
        {
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                if (window != null)
                {
                    LiveWatchControl control = (LiveWatchControl)window.Content;
                    control.WatchWrite();
                }
            }
        }
        public OptionsDialog OptionsDialog { get; set; }

        private void SetOptions(object sender, EventArgs e)
        {
            // Delegates to Helpers.SetOptions without checking the debugger mode. The Options menu
            // item is still enabled only in break mode, through optionscommand_BeforeQueryStatus.
            Helpers.SetOptions(); 
        }
        private void DisableToggle(object sender, EventArgs e)
        {
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                if (window != null)
                {
                    LiveWatchControl control = (LiveWatchControl)window.Content;
                    control.DisableToggle();
                }
            }
        }
        /// <summary>
        /// Uses both windows: the Live Watch pane is looked up without being created, while the
        /// history pane is created on demand. If the Live Watch window is absent, the history
        /// window is still shown, but nothing is added to it.
        /// </summary>
        private void AddHistory(object sender, EventArgs e)
        {
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode) { // Enable only in debug mode.
                ToolWindowPane control = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                ToolWindowPane window = FindToolWindow(typeof(HistoryWindow), 0, true); 
                if ((window == null) || (window.Frame == null))
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                HistoryControl historycontrol = (HistoryControl)window.Content;
                if(control != null)
                {
                    LiveWatchControl livecontrol = (LiveWatchControl)control.Content;
                    // Hands the history control and its pane to the live control, which does the
                    // adding.
                    livecontrol.AddHistory(historycontrol, window);
                }
                ErrorHandler.ThrowOnFailure(windowFrame.Show());
            }
        } 
        private void RunHelp(object sender, EventArgs e)
        {
            // If the help service is missing or isn't Help2, the soft cast gives null and F1 help
            // silently does nothing.
            Microsoft.VisualStudio.VSHelp80.Help2 help = GetService(typeof(Microsoft.VisualStudio.VSHelp.SVsHelp)) as Microsoft.VisualStudio.VSHelp80.Help2;
            if (help != null)
            {
                help.DisplayTopicFromF1Keyword(Resources.F1Keyword);
            }
        }
        private void solutionEvents_AfterClosing()
        {
            ToolWindowPane pane = this.FindToolWindow(typeof(LiveWatchToolWindow), 0, false);
            if (pane != null)
            {
                // The soft cast skips a pane whose content isn't a LiveWatchControl, instead of
                // throwing.
                LiveWatchControl lwc = pane.Content as LiveWatchControl;
                if (lwc != null)
                {
                    // if solution changes remove watches
                    lwc.WatchDeleteAll(false);
                }
            }
        }
        private void OnProjectAdded(Project project)
        {
        }
        /// <summary>
        /// Clearing _indebugmode here lets the next entry into break mode run EnterDebugFromDesign
        /// again.
        /// </summary>
        private void debuggerEvents_OnEnterDesignMode(dbgEventReason reason)
        {
            /* This also gets called when leaving debug mode, seems to be the way Visual Studios works */
            this._indebugmode = false;
            ToolWindowPane pane = this.FindToolWindow(typeof(LiveWatchToolWindow), 0, false);
            if (pane != null)
            {
                LiveWatchControl lwc = (LiveWatchControl)pane.Content;
                lwc.EnterDesignMode();
            }
        }
        /// <summary>
        /// Only the first break after design mode is handled. Later breaks return at once, because
        /// _indebugmode stays true until design mode is entered again.
        /// </summary>
        private void debuggerEvents_OnEnterBreakMode(dbgEventReason reason, ref dbgExecutionAction ExecutionAction)
        {
            // Bail out if we are already in debug mode.
            if (this._indebugmode)
            {
                return;
            }
            DTE dte = (DTE)GetGlobalService(typeof(DTE));

            // The live debugger mode is checked through DTE as well as through the event.
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode) // Enable only in debug mode.
            {
                ToolWindowPane pane = this.FindToolWindow(typeof(LiveWatchToolWindow), 0, false);
                if (pane != null)
                {
                    LiveWatchControl lwc = (LiveWatchControl)pane.Content;
                    /* Fix options every time we enter break mode */
                    lwc.Options = LiveWatchOptions; 
                    lwc.EnterDebugFromDesign();
                    // Set only when the pane exists. If the window is opened later, the next break
                    // still goes through this path and sets up the control.
                    this._indebugmode = true;
                }
            }
        }

        #region Menu_items_actions
        /// <summary>
        /// Shared status rule: the command is enabled exactly when the debugger is in break mode,
        /// and disabled in run and design mode.
        /// </summary>
        private static void EnableButton(object sender)
        {
            OleMenuCommand cmd = (OleMenuCommand)sender;
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                cmd.Enabled = true;
            }
            else
            {
                cmd.Enabled = false;
            }
        }
        private void addcommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        /// <summary>
        /// Enabled in run or break mode. When the window exists, Checked mirrors IsTimerRunning, so
        /// the menu item shows a tick while the timer runs. If the window doesn't exist, Enabled
        /// and Checked keep whatever values they had before.
        /// </summary>
        private void timercommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand cmd = (OleMenuCommand)sender;
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode || dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {   // Enable only in debug mode.
                ToolWindowPane window = FindToolWindow(typeof(LiveWatch.LiveWatchToolWindow), 0, false);
                if (window != null)
                {
                    LiveWatchControl control = (LiveWatchControl)window.Content;
                    if (control.IsTimerRunning())
                    {
                        cmd.Enabled = true;
                        cmd.Checked = true;
                    }
                    else
                    {
                        cmd.Enabled = true;
                        cmd.Checked = false;
                    }
                }
            }
            else
            {
                cmd.Enabled = false;
            }
        }
        private void deletecommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        private void deleteallcommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        private void writecommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        private void disablecommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        /// <summary>
        /// Follows the same break-mode-only rule as the watch commands, even though SetOptions
        /// itself does not check the mode.
        /// </summary>
        private void optionscommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        private void addgraphcommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            EnableButton(sender);
        }
        #endregion
    }
}
