/*
 * Asks the user whether to upgrade a project file, with checkboxes for not asking again and for
 * moving to the pack infrastructure, and keeps those choices in the project options page. Under
 * automation with suppressed UI, or when the user chose not to be asked again, the dialog is
 * skipped, warnings are reported and Upgrade is assumed. The answer and the pack choice come back
 * as a UserInteractionResult, which the backup step turns into upgrade state.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Teltarex.VsIde.AvrStudio.Project.Management.UI;
using Teltarex.VsIde.AvrStudio.Utils;
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Utilities.Shell;
using Teltarex.AvrStudioInfoService;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public static class ProjectFileUpgraderDialog
    {
        private const string CollectionName = "ProjectFileUpgraderDialog";
        /// <summary>
        /// Keys understood by RetrievePersistedValue, each mapping to one property of the options
        /// page.
        /// </summary>
        private const string DontShowMessageAgain = "DontShowMessageAgain";
        private const string UpgradeToPackInfrastructure = "UpgradeToPackInfrastructure";

        /// <summary>
        /// Passed to the button and compared with the value the dialog returns to decide whether to
        /// upgrade.
        /// </summary>
        public const string UpgradeButton = "Upgrade";
        public const string CancelButton = "Cancel";

        public static UserInteractionResult ShowProjectFileUpgraderDialog(string projectFileUpgraderText)
        {
            string result = null;
            // message box properties
            MessageBoxExInfo messageBoxExInfo = new MessageBoxExInfo();
            messageBoxExInfo.Owner = null;
            messageBoxExInfo.Text = projectFileUpgraderText;
            messageBoxExInfo.Title = "ProjectUpgrader";
            messageBoxExInfo.IconUri = "../Resources/Warn.png";
            // 'Upgrade' and 'Cancel' buttons
            messageBoxExInfo.Buttons = new List<MessageBoxExButton>()
            {
                new MessageBoxExButton(UpgradeButton, UpgradeButton, false, null, true, true),
                new MessageBoxExButton(CancelButton, CancelButton, false, null, false, true)
            };
            // 'Don't show me again' checkbox - unchecked by default
            messageBoxExInfo.UseOptionCheck = true;
            messageBoxExInfo.OptionCheckValue = false;

            // 'Upgrade to Pack Infrastructure' checkbox - checked by default
            messageBoxExInfo.UsePackInfraCheck = true;
            // Starts from the stored pack choice, which is true when the options page is
            // unavailable.
            messageBoxExInfo.PackInfraCheckValue = RetrievePersistedValue(UpgradeToPackInfrastructure);

            bool isInAutomationFunction = false;

            DTE spdte = ShellServices.DTE();
            if (spdte != null)
            {
                // Counts as automation only when both the automation check and SuppressUI hold;
                // with no DTE the dialog path is taken.
                isInAutomationFunction = Microsoft.VisualStudio.Project.Utilities.IsInAutomationFunction(ATServiceProvider.GetServiceProvider()) && spdte.SuppressUI;
            }

            bool dontShowMessageAgain = RetrievePersistedValue(DontShowMessageAgain);
            // Nothing is saved on this path, so the stored checkbox values stay as they were.
            if (isInAutomationFunction || dontShowMessageAgain)
            {
                ATServiceProvider.StatusService.ReportWarning(projectFileUpgraderText);
                ATServiceProvider.StatusService.ReportWarning(string.Format("{0} enabled for {1}, by default selecting {2}", DontShowMessageAgain, messageBoxExInfo.Title, UpgradeButton));
                result = UpgradeButton;
            }
            else
            {
                result = MessageBoxEx.Show(messageBoxExInfo);

                // Save the state of 'Don't Show me again' in the local storage
                if (result != null)
                {
                    // Saved only when the dialog returned a button; a null or unchecked checkbox
                    // value is stored as false.
                    PreserverDontShowMessageCheckBoxFlag((messageBoxExInfo.OptionCheckValue == null || (bool)messageBoxExInfo.OptionCheckValue == false) ? false : true,
                                            (messageBoxExInfo.PackInfraCheckValue == null || (bool)messageBoxExInfo.PackInfraCheckValue == false) ? false : true);
                }
            }

            // When the dialog was skipped this is still the stored pack choice. For example, with
            // don't-show set and a stored pack choice of true, the result is upgrade true and pack
            // true.
            bool updateToPackInfra = (messageBoxExInfo.PackInfraCheckValue == null || (bool)messageBoxExInfo.PackInfraCheckValue == false) ? false : true;//and user has checked the 'Upgrade to Pack infra?' checkbox

            // Any result other than the Upgrade text, including Cancel or null, means no upgrade.
            return new UserInteractionResult(result != null && result.Equals(UpgradeButton), updateToPackInfra);
        }

        private static void PreserverDontShowMessageCheckBoxFlag(bool dontShow, bool packInfra)
        {
            var avrStudioInfoTeltarexPackSettingsProvider = ProjectMiscOptionPage.Instance;
            if (avrStudioInfoTeltarexPackSettingsProvider != null)
            {
                avrStudioInfoTeltarexPackSettingsProvider.DontShowMessageBox = dontShow;
                avrStudioInfoTeltarexPackSettingsProvider.MigrateToPackInfra = packInfra;
                avrStudioInfoTeltarexPackSettingsProvider.SaveSettingsToStorage();
            }
        }

        /// <summary>
        /// Fallback when the options page is missing: false for DontShowMessageAgain so the dialog
        /// still appears, and true for the pack key and any other key.
        /// </summary>
        private static bool RetrievePersistedValue(string key)
        {
            var avrStudioInfoTeltarexPackSettingsProvider = ProjectMiscOptionPage.Instance;
            if (avrStudioInfoTeltarexPackSettingsProvider != null)
            {
                switch (key)
                {
                    case DontShowMessageAgain:
                        return avrStudioInfoTeltarexPackSettingsProvider.DontShowMessageBox;
                    case UpgradeToPackInfrastructure:
                        return avrStudioInfoTeltarexPackSettingsProvider.MigrateToPackInfra;
                    default:
                        break;
                }
            }
            // Return 'false' if there are any errors, to make sure that the message box is displayed. 
            return key.Equals(DontShowMessageAgain) == false;
        }
    }

    /// <summary>
    /// Carries the dialog outcome; the backup step stores UpgradeProject as the backed-up flag and
    /// uses UpdateToPackInfra to request the pack upgrade.
    /// </summary>
    public class UserInteractionResult
    {
        public UserInteractionResult(bool upgrade, bool updateToPackInfra)
        {
            this.UpgradeProject = upgrade;
            this.UpdateToPackInfra = updateToPackInfra;
        }

        public bool UpgradeProject { get; private set; }
        public bool UpdateToPackInfra { get; private set; }
    }
}
