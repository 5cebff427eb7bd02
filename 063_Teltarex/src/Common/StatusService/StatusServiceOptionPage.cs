/*
 * Holds the status log options: the log folder and the severity threshold for output-window
 * display. Each constructed page records itself as the static instance, which StatusReportService
 * reads for these values. Loading settings, and applying them after the folder passes validation,
 * hands the raw log folder to the status report service. That service rebuilds its log file when
 * the folder differs from the last one it used. A folder that cannot be validated or created
 * cancels the apply and shows a warning.
 */
using System.ComponentModel;
using ObvaFen.Services;
using System;
using System.IO;
using ObvaFen.Services.Tasks;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;
using ObvaFen.Services.Impl;
using Teltarex.VsIde.AvrStudio.Utils;
using System.Windows;
using System.Drawing.Design;

namespace Teltarex.Common.StatusService
{
    [Guid("4F5A5B45-DE2E-4a77-BFC0-1368E5905AFC"), ClassInterface(ClassInterfaceType.AutoDual)]
    public sealed class StatusServiceOptionPage : DialogPage
    {
        /// <summary>
        /// Each construction overwrites this, so Instance returns the most recently created page,
        /// or null before any exists.
        /// </summary>
        private static StatusServiceOptionPage instance = null;

        internal static StatusServiceOptionPage Instance
        {
            get
            {
                return instance;
            }
        }

        public StatusServiceOptionPage()
        {
            instance = this;
        }

        private string m_logLocation = null;
        [Category("Status log")]
        [DisplayName("Log file path")]
        [Description("Full path of the front-end log file.")]
        [Editor(typeof(StatusLogFolderPathEditor), typeof(UITypeEditor))]
        public string LogLocation
        {
            get
            {
                // A null or empty value falls back to the user app-data path, then to the system
                // temp path, and the result is kept in the field. OnApply and
                // FireOptionsChangedEvent read the field directly, so they see this fallback only
                // once the getter has run.
                if (string.IsNullOrEmpty(m_logLocation))
                {
                    m_logLocation = ATServiceProvider.StudioInfoService.UserAppDataPath;
                    if (string.IsNullOrEmpty(m_logLocation))
                    {
                        m_logLocation = Path.GetTempPath();
                    }
                }
                return m_logLocation;
            }
            set
            {
                m_logLocation = value;
            }
        }

        /// <summary>
        /// Defaults to Warning. ReportStatus and WriteOutputWindowHelper drop output-window text
        /// whose severity compares below this value, though the trace log still gets it.
        /// </summary>
        StatusSeverity m_viewSeverity = StatusSeverity.Warning;

        [Category("Status log")]
        [DisplayName("Display threshold")]
        [Description("The threshold for the severity of the messages that are displayed. Specify the lowest severity to be included in the view.")]
        public StatusSeverity ViewSeverity
        {
            get
            {
                return m_viewSeverity;
            }
            set
            {
                m_viewSeverity = value;
            }
        }

        public override void LoadSettingsFromStorage()
        {
            try
            {
                // Stored settings are pushed to the status service right after loading, so the log
                // file follows the saved folder. Any failure is swallowed.
                base.LoadSettingsFromStorage();
                FireOptionsChangedEvent();
            }
            catch (Exception)
            {
                // features as specified by the options page should not be broken because the options page is broken
            }
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            var tmp = ATServiceProvider.StatusService;
            try
            {
                AssertDirectoryCreationSuccess(m_logLocation);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, Resources.InvalidStatusLogOptions, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                // CancelNoNavigate keeps the user on the page with the rejected value instead of
                // storing it.
                e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                return;
            }

            // Values are stored and the service notified only after validation succeeds.
            base.OnApply(e);
            FireOptionsChangedEvent();
        }

        /// <summary>
        /// Used to update the log location for the external tools.
        /// </summary>
        void FireOptionsChangedEvent()
        {
            // The cast yields null when the registered status service is another implementation,
            // and then nothing is notified.
            StatusReportService sr = ATServiceProvider.StatusService as StatusReportService;
            if (sr != null)
            {
                sr.OnOptionsPropertyValueChanged(new StatusOptions { LogFolderLocation = m_logLocation });
            }
        }

        private static void AssertDirectoryCreationSuccess(string directoryPath)
        {
            try
            {
                // A relative or null path fails here, so "logs" is rejected before any folder is
                // made. The catch below rewraps this and every creation error into one message
                // naming the path.
                if (!Path.IsPathRooted(directoryPath))
                {
                    throw new Exception(string.Format(Resources.SpecifyAbsoluteFolderPath, directoryPath ?? string.Empty));
                }

                if (!Directory.Exists(directoryPath))
                {
                    // the directory path does not exist so try to create it
                    Directory.CreateDirectory(directoryPath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.CouldNotCreateFolderAtSpecifiedLocation, directoryPath ?? string.Empty, ex.Message));
            }
	    }
    }
}
