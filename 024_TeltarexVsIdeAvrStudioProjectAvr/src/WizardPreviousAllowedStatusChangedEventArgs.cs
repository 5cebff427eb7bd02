/*
 * Carries one bool, fixed at construction, telling the wizard control whether its Previous button
 * may be enabled.
 */
#region Using directives

using System;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Manages argument check for WizardPreviousAllowedStatusChanged event
    /// </summary>
    public class WizardPreviousAllowedStatusChangedEventArgs : EventArgs
    {
        public WizardPreviousAllowedStatusChangedEventArgs(bool wizardPreviousAllowed)
        {
            WizardPreviousAllowed = wizardPreviousAllowed;
        }

        /// <summary>
        /// Only the constructor sets this; the control's handler copies it straight into the
        /// Previous button's Enabled state.
        /// </summary>
        public bool WizardPreviousAllowed { get; private set; }
    }
}
