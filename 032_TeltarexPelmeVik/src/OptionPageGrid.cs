using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell;
using System;

namespace Teltarex.PelmeVik
{
    /// <summary>
    /// UI for Tools-Options-Extensions-Kits Start Page
    /// Holds various settings identifiable only for kit bundle items which can be served to the extension.
    /// </summary>
    [Guid("996e9acb-3508-4ebb-bce1-747dc99f18f6")]
    public sealed class OptionPageGrid : DialogPage
    {
        /// <summary>
        /// Shown under Tools, Options. The description says a blank value falls back to the URL in
        /// the downloaded file. The default is a single space, which counts as blank.
        /// </summary>
        [Category("Kit Start Page")]
        [DisplayName("Update URL")]
        [Description("URI to update from. If left blank the update URL in the latest downloaded XML file will be used./n You MUST reconnect the Kit to effectuate this change")]
        public string UpdateURL
        {
            get { return updateURL; }
            set { updateURL = value; }
        }

        /// <summary>
        /// Defaults to true. The description says the change only applies after the kit reconnects.
        /// </summary>
        [Category("Kit Start Page")]
        [DisplayName("Use Online Data")]
        [Description("Collect updated kit info from the specified URL and use this rather than the installed info from the installer. If false the installed local file will be used. /n You MUST reconnect the Kit to effectuate this change")]
        public bool UseOnline
        {
            get { return useOnline; }
            set { useOnline = value; }
        }

        private string updateURL = " ";

        private bool useOnline = true;
    }
}
