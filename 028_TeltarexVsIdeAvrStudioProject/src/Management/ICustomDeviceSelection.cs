namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System.Windows.Forms;

    using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;

    /// <summary>
    /// This interface intends to provide mechanism to get external control in
    /// project wizard.
    /// </summary>
    public interface ICustomDeviceSelection
    {
        /// <summary>
        /// Determines if control needs to be shown depending upon project name selected.
        /// </summary>
        /// <param name="projName">Project name selected</param>
        /// <returns>true if control is to be shown</returns>
        bool CanShow(string projName);

        /// <summary>
        /// Gets the control to be shown. Control is aligned to custom control zone in
        /// project wizard.
        /// </summary>
        /// <param name="wizardState">Wizard state</param>
        /// <param name="projName">project name</param>
        /// <returns>Control to be shown</returns>
        Control CreateControl(AvrWizardState wizardState, string projName);
    }
}
