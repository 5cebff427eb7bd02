using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.UI;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    /// <summary>
    /// The 32-bit Eclipse project importer package: its menu command shows the import wizard in
    /// the project wizard host.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [Guid(GuidList.guidAvr32StudioProjectImporterPkgString)]
    public sealed class Avr32StudioProjectImporterPackage : Package
    {
        protected override void Initialize()
        {
            base.Initialize();

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID menuCommandID = new CommandID(GuidList.guidAvr32StudioProjectImporterCmdSet, (int)PkgCmdIDList.cmdidImportAVR32StudioProject);
                mcs.AddCommand(new MenuCommand(MenuItemCallback, menuCommandID));
            }
        }

        private void MenuItemCallback(object sender, EventArgs e)
        {
            var host = new AvrProjectWizardHostForm<AvrWizardState>() { Wizard = new Avr32ProjectImportWizard() };
            ATServiceProvider.GetService<IUIService, IUIService>().ShowDialog(host);
        }
    }
}
