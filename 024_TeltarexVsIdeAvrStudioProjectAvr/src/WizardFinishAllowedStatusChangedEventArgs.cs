/*
 * Carries one bool, fixed at construction, telling the wizard control whether its Finish button
 * may be enabled.
 */
#region Using directives

using System;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Manages argument check for WizardFinishAllowedStatusChanged event
    /// </summary>
    public class WizardFinishAllowedStatusChangedEventArgs : EventArgs
    {
        public WizardFinishAllowedStatusChangedEventArgs(bool wizardFinishAllowed)
        {
            WizardFinishAllowed = wizardFinishAllowed;
        }

        /// <summary>
        /// Only the constructor sets this; the control's handler copies it straight into the Finish
        /// button's Enabled state.
        /// </summary>
        public bool WizardFinishAllowed { get; private set; }
    }
}
