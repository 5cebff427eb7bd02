/*
 * Carries one bool, fixed at construction, telling the wizard control whether its Next button may
 * be enabled.
 */
#region Using directives

using System;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Manages argument check for WizardNextAllowedStatusChanged event
    /// </summary>
    public class WizardNextAllowedStatusChangedEventArgs : EventArgs
    {
        public WizardNextAllowedStatusChangedEventArgs(bool wizardNextAllowed)
        {
            WizardNextAllowed = wizardNextAllowed;
        }

        /// <summary>
        /// Only the constructor sets this; the control's handler copies it straight into the Next
        /// button's Enabled state.
        /// </summary>
        public bool WizardNextAllowed { get; private set; }
    }
}
