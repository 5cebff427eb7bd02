/*
 * Supplies the about-dialog entry for installed framework versions by asking the version service
 * each time its text or its control is requested. Both the Description and ComponentInfoControl
 * getters refill the shared _asfVersions list before they use it, so each read reflects the
 * service's current answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrSoftwareFrameworkInfo
{
    internal class AsfInstalledComponentInfo : IInstalledComponentInfo
    {
        /// <summary>
        /// Holds the version texts from the latest query; each refresh empties and refills it
        /// rather than appending to it.
        /// </summary>
        private readonly List<string> _asfVersions = new List<string>();

        public string Name
        {
            get { return "Teltarex Software Framework";  }
        }

        public string Description
        {
            get { return GetDescription(); }
        }

        public FrameworkElement ComponentInfoControl
        {
            get
            {
                GetAsfVersionInfo();
                var asfVersionInfoControl = new AsfVersionInfoControl();
                // The control receives this field list itself, so it shows the versions gathered
                // by the refresh just above.
                asfVersionInfoControl.Initialize(_asfVersions);

                return asfVersionInfoControl;
            }
        }

        private string GetDescription()
        {
            GetAsfVersionInfo();

            var sb = new StringBuilder();

            sb.AppendLine("Teltarex Software Framework");
            sb.AppendLine("Versions :");

            foreach (var asfVersion in this._asfVersions)
            {
                sb.AppendLine(asfVersion);
            }

            return sb.ToString();
        }

        private void GetAsfVersionInfo()
        {
            try
            {
                var asfVersionService = ATServiceProvider.GetService<IAsfVersionInfoService, IAsfVersionInfoService>();
                this._asfVersions.Clear();
                if (asfVersionService != null)
                {
                    // If the service is not available, the list stays empty and the description
                    // then carries only its two heading lines.
                    this._asfVersions.AddRange(asfVersionService.GetInstalledAsfVersions().Select(v => v.VersionText));
                }
            }
            catch (Exception ex)
            {
                // A failure is logged as a warning instead of being thrown, so the dialog can
                // still open with whatever list is present.
                ATServiceProvider.StatusService.ReportWarning("Failed to get ASF version information. " + ex.Message +" errror " + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty));
            }
        }
    }
}
