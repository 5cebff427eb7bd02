/*
 * Carries a page's background-operation phase, a percentage and a message to the wizard control,
 * which uses the phase to show or hide its progress strip.
 */
#region Using directives

using System;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Manages the arguments check for the WizardPageBackgroundOperationStatusChanged event.
    /// </summary>
    public class WizardPageBackgroundOperationStatusChangedEventArgs : EventArgs
    {
        public WizardPageBackgroundOperationStatusChangedEventArgs(WizardPageBackgroundOperationStatus status,
                                                                    int percentage,
                                                                    string message)
        {
            BackgroundOperationStatus = status;
            Percentage = percentage;
            Message = message;
        }

        /// <summary>
        /// The setters are internal, so code outside this assembly can't change the values after
        /// construction.
        /// </summary>
        public WizardPageBackgroundOperationStatus BackgroundOperationStatus { get; internal set; }

        /// <summary>
        /// WizardProgressControl.SetProgress ignores values outside 0 to 100, leaving the bar where
        /// it was.
        /// </summary>
        public int Percentage { get; internal set; }

        /// <summary>
        /// A null or empty message keeps the previous status text on the progress control.
        /// </summary>
        public string Message { get; internal set; }
    }
}
