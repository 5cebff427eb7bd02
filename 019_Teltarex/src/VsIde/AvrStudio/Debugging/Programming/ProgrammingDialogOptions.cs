/*
 * A Visual Studio options page, built on DialogPage, with two switches for the programming dialog:
 * load tool, device and interface from the project, and warn before programming risky fuses. Both
 * default to true. The Category, DisplayName and Description attributes set how each switch is
 * labelled in the options grid.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    [Guid("6329F210-FCCA-406F-86F3-05A718603BA2")]
    public class ProgrammingDialogOptions : DialogPage
    {
        private bool useproject = true;
        [Category("Load from project")]
        [DisplayName("Load from project")]
        [Description("Load Tool, Device, and Interface from project")]
        public bool UseProject
        {
            get
            {
                return this.useproject;
            }
            set
            {
                this.useproject = value;
            }
        }

        /// <summary>
        /// Defaults to true, so fuse warnings show until the user turns them off.
        /// </summary>
        bool showFuseWarning = true;
        [Category("Warnings")]
        [DisplayName("Show fuse warnings")]
        [Description("When programming fuses, show a warning if fuses that causes common issues are being programmed")]
        public bool ShowFuseWarnings
        {
            get
            {
                return this.showFuseWarning;
            }
            set
            {
                this.showFuseWarning = value;
            }
        }
    }
}
