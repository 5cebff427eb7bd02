/*
 * Shows a status line and a progress bar running from 0 to 100 for a wizard's background work.
 * SetProgress updates both, and the two single-purpose setters update one each.
 */
#region Using directives

using System.Windows.Forms;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Implements a custom progress control to be used on a Wizard to indicate back ground operation progress.
    /// </summary>
    public partial class WizardProgressControl : UserControl
    {
        #region Constructors

        public WizardProgressControl()
        {
            InitializeComponent();
            this.InitializeProgress();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Resets the bar to a range of 0 to 100 with a value of 0; the constructor calls this
        /// after InitializeComponent has created the bar.
        /// </summary>
        public void InitializeProgress()
        {
            progressBarExecutionStatus.Minimum = 0;
            progressBarExecutionStatus.Maximum = 100;
            progressBarExecutionStatus.Value = 0;
        }

        public void SetProgress(int percentage, string statusMessage)
        {
            // Null or empty text keeps the last message, so callers can update only the
            // percentage.
            if (!string.IsNullOrEmpty(statusMessage))
            {
                labelExecutionStatus.Text = statusMessage;
            }

            // Out-of-range values such as -1 or 150 are skipped instead of being passed to
            // ProgressBar.Value, which would throw; the bar keeps its last value.
            if (percentage >= 0 && percentage <= 100)
            {
                progressBarExecutionStatus.Value = percentage;
            }
        }

        public void SetProgressIndicator(int percentage)
        {
            if (percentage >= 0 && percentage <= 100)
            {
                progressBarExecutionStatus.Value = percentage;
            }
        }

        public void SetProgressText(string statusMessage)
        {
            if (!string.IsNullOrEmpty(statusMessage))
            {
                labelExecutionStatus.Text = statusMessage;
            }
        }

        #endregion

    }
}
