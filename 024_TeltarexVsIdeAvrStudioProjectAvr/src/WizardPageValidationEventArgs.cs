#region Using directives

using System;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Manages the arguments check for the WizardPageValidationEvent event.
    /// </summary>
    public class WizardPageValidationEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Untyped, so handlers must know what type the raising page stores here.
        /// </summary>
        public object ValidateData { get; set; }

        #endregion
    }
}
