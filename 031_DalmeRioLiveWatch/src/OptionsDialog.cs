/*
 * Options page listed under Extensions > Live Watch. The DialogPage base stores its public
 * properties and shows them in a property grid, grouped by Category. The package fetches this page
 * through GetDialogPage and hands it to the LiveWatchControl when the window is shown and on the
 * first break after design mode. The remaining fields hold the defaults behind the property
 * getters.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DalmeRio.LiveWatch
{
    [Guid(GuidList.guidDialogOptionsString)]
    public class OptionsDialog : DialogPage
    {
        /// <summary>
        /// Defaults to 10 ms. There is no range check, so zero or negative values are stored as
        /// given.
        /// </summary>
        [Category("General")]
        [DisplayName("Timer")]
        [Description("Set update frequency in ms")]
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
            }
        }
        /// <summary>
        /// Defaults to 100. There is no bounds check, so any long is accepted.
        /// </summary>
        [Category("General")]
        [DisplayName("Buffer size")]
        [Description("Size of buffer to store logged data")]
        public long BufferSize
        {
            get
            {
                return buffersize;
            }
            set
            {
                buffersize = value;
            }
        }
        [Category("General")]
        [DisplayName("Wrap Buffer")]
        [Description("Wrap buffer when full")]
        public bool Wrap
        {
            get
            {
                return wrap;
            }
            set
            {
                wrap = value;
            }
        }
        /// <summary>
        /// The backing field starts at 0, which the description defines as auto detect.
        /// </summary>
        [Category("General")]
        [DisplayName("Core Frequency (Hz)")]
        [Description("Set to '0' for auto detect (only supported by SAM-ICE). Should otherwise match the frequency of the running device.")]
        public ulong CoreFrequency { get => coreFrequency; set => coreFrequency = value; }

        [Category("General")]
        [DisplayName("Prefer non-intrusive")]
        [Description("Use non-intrusive data trace when supported by device and tool.\nDisable to prefer intrusive (stop, record and run).")]
        public bool PreferNonintrusive { get => preferNonintrusive; set => preferNonintrusive = value; }

        /// <summary>
        /// Field initializers supply the defaults shown in the grid until a user changes them:
        /// semicolon delimiter, double quote marks around values, wrap and non-intrusive on,
        /// logging off.
        /// </summary>
        private int interval = 10;
        private long buffersize = 100;
        private string delimiter = ";";
        private string quotemarkstart = "\"";
        private string quotemarkend = "\"";
        /// <summary>
        /// The default is the two-character text backslash followed by n, not an actual line break.
        /// </summary>
        private string newline = "\\n";
        private bool preferNonintrusive = true;
        private ulong coreFrequency;
        private bool wrap = true;
        private bool logtofile;

        [Category("Log File")]
        [DisplayName("Log to File")]
        [Description("Log data continuously to file")]
        public bool LogtoFile { get => logtofile; set => logtofile = value; }
        /// <summary>
        /// Auto-property with no default, so it stays null until a file is chosen. FileNameEditor
        /// adds a browse button to the grid.
        /// </summary>
        [Category("Log File")]
        [Description("Name of log file")]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string Filename { get; set; }
        [Category("Log File")]
        [DisplayName("Delimeter")]
        [Description("Column delimiter")]
        public string Delimiter { get => delimiter; set => delimiter = value; }
        [Category("Log File")]
        [DisplayName("New Line")]
        [Description("New Line character")]
        public string NewLine { get => newline; set => newline = value; }
        [Category("Log File")]
        [DisplayName("Quotation Mark Before")]
        [Description("Quotation mark start")]
        public string QuotationMarkBefore { get => quotemarkstart; set => quotemarkstart = value; }
        [Category("Log File")]
        [DisplayName("Quotation Mark After")]
        [Description("Quotation mark end")]
        public string QuotationMarkAfter { get => quotemarkend; set => quotemarkend = value; }
        /// <summary>
        /// The base apply runs first so the settings are stored, then an information status with
        /// code 21000 is posted.
        /// </summary>
        protected override void OnApply(PageApplyEventArgs e)
        {
            base.OnApply(e);
            ATServiceProvider.StatusService.ReportStatus(new Status(21000, StatusSeverity.Information, "Changing default LIve Watch settings"));
        }
    }
}
