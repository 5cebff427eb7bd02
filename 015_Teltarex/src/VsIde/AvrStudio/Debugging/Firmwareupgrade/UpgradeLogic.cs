/*
 * Runs a firmware upgrade for the selected tool on a dedicated STA thread and reports back to the
 * dialog, and reads the tool's current and on-disk firmware revisions for that dialog. SelectTool
 * and the FirmwareUpgradeHandle, Log and Progress members must be set before FirmwareUpgrade,
 * since the worker reads them when it runs. The worker disables the dialog, pauses the tracker's
 * USB tool polling, runs the upgrade, posts the result, then resumes polling and re-enables the
 * dialog.
 */
using Teltarex.Firmwareupgrade;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using System.Windows.Input;
using System.Threading;
using ObvaFen.Services.Tool;
using TargetCommands = Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;

namespace Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade
{
    class UpgradeLogic
    {

        #region Private member variables

        private KnownTool mTool;
        private bool mBootmode;
        /// <summary>
        /// Returned when the thread is started; it reports only the start, not the upgrade's
        /// outcome.
        /// </summary>
        private readonly static IStatus MOkStatus = new Status(23000,
            StatusResponse.Ok, Resources.StatusOperationSuccessful);

        #endregion
        public FirmwareUpgradeWindow FirmwareUpgradeHandle { get; set; }

        #region Public member variables

        public TargetCommands.LogMethodDelegate Log;
        public TargetCommands.ProgressMethodDelegate Progress;

        public string ToolType { get; set; }
        #endregion

        #region ExecuteUpgradeCommand method
        /// <summary>
        /// Runs on the worker thread, so every call into the window goes through its marshalling
        /// setters. The status is first set to Unknown, which makes the bar indeterminate, then to
        /// success or failure according to the status the tool returns.
        /// </summary>
        private void ExecuteUpgradeCommand()
        {
            SetGuiInWorkMode();

            // tell TargetTracker to pause its search for tools while the Firmware Upgrade is occurring.
            TargetTracker.Instance.PauseUsbToolListChangePoll();

            // Passes the Progress and Log delegates with bounds 0 and 100, the same range
            // SetProgress writes to the bar.
            var updater = new ProgressUpdater(Progress, Log, 0, 100, null);
            IStatus status;
            mTool.StartUpgrade(out status, mBootmode, updater);
            FirmwareUpgradeHandle.SetUpgradeStatus(Firmwareupgrade.UpgradeStatus.Unknown);
            Thread.Sleep(1);
            // Assigning through the property runs SetUpgradeStatus, which on success re-reads the
            // revisions into the table.
            FirmwareUpgradeHandle.UpgradeStatus = status.IsOk() ? Firmwareupgrade.UpgradeStatus.UpgradeSuccess : Firmwareupgrade.UpgradeStatus.UpgradeFailed;

            // tell TargetTracker that the Firmware Upgrade is finished and now OK to resume from searching for Tools.
            TargetTracker.Instance.UnPauseUsbToolListChangePoll();
            SetGuiInInteractiveMode();
        }
        #endregion


        #region StartFirmwareUpgradeThread method
        /// <summary>
        /// The status is Ok once the thread starts; the upgrade's real result reaches the window
        /// only through UpgradeStatus. STA is set before Start because the apartment state cannot
        /// change after the thread starts.
        /// </summary>
        private void StartFirmwareUpgradeThread(out IStatus status)
        {
            status = MOkStatus;
            var t = new Thread(ExecuteUpgradeCommand);
            t.SetApartmentState(ApartmentState.STA);
            t.Name = Resources.FirmwareUpgradeThreadName;
            t.Start();
        }
        #endregion

        #region Firmware upgrade method
        /// <summary>
        /// Returns immediately, so the returned status is not the upgrade result.
        /// </summary>
        public IStatus FirmwareUpgrade(bool bootmode)
        {
            mBootmode = bootmode;
            IStatus status;
            StartFirmwareUpgradeThread(out status);
            return status;
        }
        #endregion

        #region SelectTool method
        /// <summary>
        /// ToolType supplies the tool name used in the window's status texts.
        /// </summary>
        public void SelectTool(KnownTool tool)
        {
            mTool = tool;
            ToolType = tool.ToolName;
        }
        #endregion

        #region GUI IN Work/Interactive Mode methods

        /// <summary>
        /// The GUI is in work mode so disable certain UI aspects and set the cursor to wait cursor
        /// </summary>
        private void SetGuiInWorkMode()
        {
            FirmwareUpgradeHandle.EnableGui = false;
            FirmwareUpgradeHandle.Cursor = Cursors.Wait;
        }

        /// <summary>
        /// The GUI is in interactive mode so enable certain UI aspects and
        /// set the cursor to default cursor
        /// </summary>
        private void SetGuiInInteractiveMode()
        {
            FirmwareUpgradeHandle.EnableGui = true;
            FirmwareUpgradeHandle.Cursor = null;
        }
        #endregion

        #region Get Firmware Revisions
        /// <summary>
        /// Collects every property of every composite into one name-to-value map, passes it to
        /// GetToolPropertiesNoSetDevice and reads values back from it by name. For each composite
        /// whose description contains Firmware Version, the non-OnDisk and OnDisk properties are
        /// formatted separately with the composite's FormatString; for example, format {0}.{1} with
        /// values 2 and 5 gives 2.5. A failed read returns an empty map.
        /// </summary>
        public Dictionary<string, string> GetFirmwareRevisions(out IStatus status)
        {
            var toolInfo = mTool.ToolInfo;
            var details = new Dictionary<string, string>();
            if (toolInfo.ToolInfoProperties != null)
            {
                var templist = toolInfo.ToolInfoProperties.SelectMany(compositeProperty => compositeProperty.Properties);
                IDictionary<string, object> propertyValues = new Dictionary<string, object>();
                // Add throws on a repeated name, so property names must be unique across all
                // composites.
                templist.ToList().ForEach((property) => propertyValues.Add(new KeyValuePair<string, object>(property.Name, property.Value)));

                mTool.GetToolPropertiesNoSetDevice(propertyValues, out status);
                if (!status.IsOk())
                    return details; // Return the default collection which is empty

                foreach (ToolInfoCompositeProperty compositeProperty in toolInfo.ToolInfoProperties)
                {
                    if (compositeProperty.Description.Contains("Firmware Version"))
                    {
                        // Both groups share one FormatString, so each group needs enough
                        // properties for its placeholders, otherwise string.Format throws.
                        var args = compositeProperty.Properties.Where((property) => !property.Name.Contains("OnDisk"))
                            .Select((property) => propertyValues[property.Name]).ToList();
                        if (args.Any())
                        {
                            details.Add(compositeProperty.Description,
                                        string.Format(compositeProperty.FormatString, args.ToArray()));
                        }
                        args.Clear();
                        args.AddRange(compositeProperty.Properties.Where((property) => property.Name.Contains("OnDisk"))
                            .Select((property) => propertyValues[property.Name]).ToList());
                        if (args.Any())
                        {
                            // The OnDisk suffix is what the window's UpdateProperties looks for to
                            // pair this entry with the tool's entry.
                            details.Add(compositeProperty.Description + "OnDisk",
                                        string.Format(compositeProperty.FormatString, args.ToArray()));
                        }
                    }
                }
            }
            else
            {
                // Without properties no tool call is made, and the empty map is reported as
                // success.
                status = new Status(23000,
                    StatusResponse.Ok, Resources.StatusOperationSuccessful);
            }

            return details;
        }
        #endregion
    }
}
