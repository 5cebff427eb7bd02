/*
 * Drives a modal dialog that shows a tool's firmware revisions and runs an upgrade through one
 * UpgradeLogic instance shared by every window of this type. The constructor binds that shared
 * logic to the chosen tool and to this window, then picks the first UpgradeStatus from
 * tool.CheckFirmware. Clicking Upgrade hands progress and log delegates to the logic, which runs
 * on its own thread and calls back into this window. Each setter the worker can reach checks the
 * Dispatcher and marshals itself to the UI thread. SetUpgradeStatus is the one place that maps
 * each status to texts, button state and progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltarex.Firmwareupgrade;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using TargetCommands = Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using Microsoft.VisualStudio.PlatformUI;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade
{
    /// <summary>
    /// Interaction logic for FirmwareUpgradeWindow.xaml
    /// </summary>
    public partial class FirmwareUpgradeWindow : DialogWindow
    {

        #region private member variables
        /// <summary>
        /// Static, so all windows share one instance; each constructor rebinds its tool and
        /// FirmwareUpgradeHandle, so the most recently built window receives the callbacks.
        /// </summary>
        private static readonly UpgradeLogic MLogic = new UpgradeLogic();
        private IStatus status;
        /// <summary>
        /// Holds the inverse of the constructor's bootmode argument; it is both the flag handed to
        /// FirmwareUpgrade and the trigger for filling the revision table at construction.
        /// </summary>
        readonly bool setBootMode;
        readonly bool allowMultipleUpgrades;
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Registered without metadata, so the value is false until the constructor sets it to
        /// true.
        /// </summary>
        public static DependencyProperty EnableGuiProperty = DependencyProperty.Register("EnableGui",
            typeof(bool), typeof(FirmwareUpgradeWindow));
        public static DependencyProperty UpgradeStatusProperty = DependencyProperty.Register("UpgradeStatus",
            typeof(UpgradeStatus), typeof(FirmwareUpgradeWindow));
        public static DependencyProperty EnableUpgradeButtonProperty = DependencyProperty.Register("EnableUpgradeButton",
            typeof(bool), typeof(FirmwareUpgradeWindow));
        #endregion

        #region public member variables

        /// <summary>
        /// The setter writes the value directly with no Dispatcher check, so it may only be set
        /// from the UI thread; here that happens inside SetUpgradeStatus and UpdateProperties.
        /// </summary>
        public bool EnableUpgradeButton
        {
            get { return (bool)GetValue(EnableUpgradeButtonProperty); }
            set { SetValue(EnableUpgradeButtonProperty, value); }
        }

        /// <summary>
        /// Setting goes through SetGuiEnabled, which makes a background caller wait until the UI
        /// thread has applied the value.
        /// </summary>
        public bool EnableGui
        {
            get { return (bool)GetValue(EnableGuiProperty); }
            set { SetGuiEnabled (value); }
        }

        /// <summary>
        /// Setting goes through SetUpgradeStatus, so assigning it also updates the texts, the
        /// Upgrade button and the progress bar.
        /// </summary>
        public UpgradeStatus UpgradeStatus
        {
            get { return (UpgradeStatus)GetValue(UpgradeStatusProperty); }
            set { SetUpgradeStatus (value); }
        }
        #endregion

        /// <summary>
        /// Maps component descriptions to formatted revisions; on-disk entries carry an OnDisk
        /// suffix, which UpdateProperties strips to pair them with the tool's entry.
        /// </summary>
        private Dictionary<string, string> info = new Dictionary<string, string>();


        #region Constructor
        public FirmwareUpgradeWindow(KnownTool tool, bool bootmode, bool allowMultipleUpdates = false)
        {
            // Inverted: a false bootmode argument yields true here.
            setBootMode = !bootmode;
            allowMultipleUpgrades = allowMultipleUpdates;
            InitializeComponent();
            ToolInfoTable.RowGroups.Clear();
            EnableGui = true;
            MLogic.SelectTool(tool); //Sync with UpgradeLogic
            MLogic.FirmwareUpgradeHandle = this;
            SetDescription(Teltarex.Firmwareupgrade.Resources.FirmwareUpgradeWindowTitle);
            // Unknown disables the Upgrade button and makes the bar indeterminate until the
            // firmware check below replaces it with a definite status.
            SetUpgradeStatus(Firmwareupgrade.UpgradeStatus.Unknown);
            IStatus status;
            // A true result means no upgrade is required; both outcomes still leave the Upgrade
            // button enabled.
            if (tool.CheckFirmware(out status)) //If no upgrade is required after dialog is loaded.
            {
                SetUpgradeStatus(Firmwareupgrade.UpgradeStatus.UpgradeNotNeeded);
            }
            else
            {
                SetUpgradeStatus(Firmwareupgrade.UpgradeStatus.UpgradeNotStarted);
            }
            // Runs only when bootmode was false; it may disable the Upgrade button again if a disk
            // revision is missing.
            if (setBootMode)
                UpdateProperties();
        }
        #endregion

        #region GUI util methods

        /// <summary>
        /// Reached from the worker through the Progress delegate; off the UI thread it queues
        /// itself with BeginInvoke and returns without waiting.
        /// </summary>
        public void SetProgress(int progress)
        {
            if (UpgradeProgressBar.Dispatcher.CheckAccess())
            {
                UpgradeProgressBar.IsIndeterminate = false;
                UpgradeProgressBar.Value = progress;
            }
            else
            {
                Dispatcher.BeginInvoke(new TargetCommands.ProgressMethodDelegate(SetProgress), progress);
            }
        }


        /// <summary>
        /// Same marshalling as SetProgress; worker messages arrive here through the Log delegate.
        /// </summary>
        public void SetDescription(string description)
        {
            if (textUpgradeStatus.Dispatcher.CheckAccess())
            {
                textUpgradeStatus.Text = description;
            }
            else
            {
                Dispatcher.BeginInvoke(new TargetCommands.LogMethodDelegate(SetDescription), description);
            }
        }

        /// <summary>
        /// Returns as soon as the worker thread has started; later status changes come from that
        /// thread. The delegates are assigned before FirmwareUpgrade so the worker uses this
        /// window's methods.
        /// </summary>
        private void UpgradeClick(object sender, RoutedEventArgs e)
        {
            SetDescription(Teltarex.Firmwareupgrade.Resources.StartingFirmwareUpgrade);
            UpgradeStatus = Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade.UpgradeStatus.UpgradeStarted;
            UpgradeProgressBar.IsIndeterminate = true;
            MLogic.Progress = SetProgress;
            MLogic.Log = SetDescription;
            MLogic.FirmwareUpgrade(setBootMode);
        }

        private void ButtonCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Uses synchronous Invoke, unlike SetProgress, so a worker caller waits until the value is
        /// set.
        /// </summary>
        private void SetGuiEnabled(bool enabled)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(SetGuiEnabled), enabled);
            }
            else
                SetValue(EnableGuiProperty, enabled);
        }

        /// <summary>
        /// Synchronous like SetGuiEnabled. On success the button stays enabled only when
        /// allowMultipleUpgrades is true, and the revision re-read can still disable it; NotNeeded
        /// and Failed leave it enabled.
        /// </summary>
        public void SetUpgradeStatus(UpgradeStatus upgradeStatus)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<UpgradeStatus>(SetUpgradeStatus), upgradeStatus);
            }
            else
            {
                SetValue(UpgradeStatusProperty, upgradeStatus);
                switch (upgradeStatus)
                {
                    case Firmwareupgrade.UpgradeStatus.UpgradeNotStarted:
                        textTool.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareUpgradeNeeded, MLogic.ToolType);
                        EnableUpgradeButton = true;
                        SetProgress(0);
                        break;
                    case Firmwareupgrade.UpgradeStatus.UpgradeStarted:
                        textTool.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareUpgradeStarted, MLogic.ToolType);
                        EnableUpgradeButton = false;
                        break;
                    case Firmwareupgrade.UpgradeStatus.UpgradeSuccess:
                        textTool.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareIsUpToDate, MLogic.ToolType);
                        EnableUpgradeButton = allowMultipleUpgrades;
                        textUpgradeStatus.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareSuccessfullyUpgraded, MLogic.ToolType);
                        UpdateProperties();
                        SetProgress(100);
                        break;
                    case Firmwareupgrade.UpgradeStatus.UpgradeFailed:
                        textTool.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareUpgradeFailed, MLogic.ToolType);
                        EnableUpgradeButton = true;
                        textUpgradeStatus.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareUpgradeFailedDetails, MLogic.ToolType);
                        SetProgress(100);
                        break;
                    case Firmwareupgrade.UpgradeStatus.UpgradeNotNeeded:
                        textTool.Text = string.Format(Teltarex.Firmwareupgrade.Resources.FirmwareIsUpToDate, MLogic.ToolType);
                        EnableUpgradeButton = true;
                        SetProgress(0);
                        break;
                    case Firmwareupgrade.UpgradeStatus.Unknown:
                        EnableUpgradeButton = false;
                        UpgradeProgressBar.IsIndeterminate = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Hides rather than overrides the base property, so only assignments through a
        /// FirmwareUpgradeWindow reference are marshalled; UpgradeLogic assigns it that way from
        /// the worker, and null restores the default cursor.
        /// </summary>
        public new Cursor Cursor
        {
            get { return base.Cursor; }
            set { SetCursor(value); }
        }

        private delegate void CursorDelegate(Cursor cursor);

        public void SetCursor(Cursor cursor)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new CursorDelegate(SetCursor), cursor);
            }
            else
                base.Cursor = cursor;
        }

        /// <summary>
        /// Rebuilds the table from scratch: clears it, reads revisions from the shared logic, pairs
        /// each component's tool and disk strings, then adds one row per component with name, tool
        /// and disk columns. For example, keys X and XOnDisk become one row X holding both values.
        /// Any occurrence of OnDisk in a key is removed, not only a suffix.
        /// </summary>
        private void UpdateProperties()
        {
            ToolInfoTable.RowGroups.Clear();
            info = MLogic.GetFirmwareRevisions(out status);

            var revisionComparisonList = new Dictionary<string, Revisions>();
            foreach (var kvp in info)
            {
                bool isOnDisk = false;
                var component = kvp.Key;
                if (kvp.Key.Contains("OnDisk"))
                {
                    component = component.Replace("OnDisk", "");
                    isOnDisk = true;
                }
                Revisions rev;
                // Creates the pair the first time a component is seen, whichever of its two keys
                // comes first.
                if (!revisionComparisonList.TryGetValue(component, out rev))
                    revisionComparisonList.Add(component, new Revisions());
                if (isOnDisk)
                    revisionComparisonList[component].OnDisk = kvp.Value;
                else
                    revisionComparisonList[component].OnTool = kvp.Value;
            }

            foreach (var kvp in revisionComparisonList)
            {
                var row = AddRow(this.ToolInfoTable);
                AddText(row, kvp.Key, FontWeights.Normal);
                AddText(row, kvp.Value.OnTool, FontWeights.Normal);
                AddText(row, kvp.Value.OnDisk, FontWeights.Normal);
            }

            // Firmware not found on Disk.
            if (CheckForNullRevision(revisionComparisonList))
            {
                // This runs after any earlier enabling, so it overrides the button state chosen by
                // the calling status.
                EnableUpgradeButton = false;
            }
        }
        #endregion

        private bool CheckForNullRevision(Dictionary<string, Revisions> revisionTable)
        {
            return revisionTable.Values.Any((revision) => revision.VersionOnDisk.Equals(new Version(0, 0)));
        }
        /// <summary>
        /// Creates the single row group lazily, because the constructor and UpdateProperties clear
        /// all groups; every row goes into group 0.
        /// </summary>
        private static TableRow AddRow(Table table, bool isHeader = false)
        {
            if (table.RowGroups.Count == 0)
                table.RowGroups.Add(new TableRowGroup());
            var row = new TableRow();
            table.RowGroups[0].Rows.Add(row);
            if (isHeader)
                row.FontWeight = FontWeights.SemiBold;
            return row;
        }

        #region table util methods

        /// <summary>
        /// The colour is applied only when given; otherwise the run inherits the foreground. Each
        /// call appends one left-aligned cell, so call order sets column order.
        /// </summary>
        private static void AddText(TableRow row, string text, FontWeight weight, Brush colour = null)
        {
            var cells = row.Cells;
            Run run;
            if (colour == null)
            {
                run = new Run(text);
                run.FontWeight = weight;
            }
            else
            {
                run = new Run(text);
                run.Foreground = colour;
                run.FontWeight = weight;
            }
            cells.Add(new TableCell(new Paragraph(run)) { ColumnSpan = 1, TextAlignment = TextAlignment.Left });
        }

        #endregion
    }
    #region Upgrade status enumeration. This status is used to drive the UI.
    /// <summary>
    /// UpgradeNotStarted is 0, so it is the enum's default value.
    /// </summary>
    public enum UpgradeStatus
    {
        UpgradeNotStarted = 0,
        UpgradeStarted,
        UpgradeSuccess,
        UpgradeFailed,
        UpgradeNotNeeded,
        Unknown
    }
    #endregion
}
