/*
 * When the package is initialized it adds one menu command, and each time that command runs it
 * opens a new modal programming dialog with the package's options page.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The programming package: registers the programming dialog's options page, and its menu command
    /// shows the programming dialog.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideOptionPage(typeof(ProgrammingDialogOptions), "Tools", "Device Programming", 0, 0, true)]
    [Guid(GuidList.guidProgrammingPkgString)]
    public sealed class ProgrammingPackage : Package
    {
        protected override void Initialize()
        {
            base.Initialize();

            // Without the menu command service no command is added, and the dialog cannot be
            // opened from the menu.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID menuCommandID = new CommandID(GuidList.guidProgrammingCmdSet, (int)PkgCmdIDList.cmdidDeviceProgramming);
                mcs.AddCommand(new MenuCommand(MenuItemCallback, menuCommandID));
            }
        }

        private void MenuItemCallback(object sender, EventArgs e)
        {
            // The options come from the Tools Device Programming page that the package registers.
            // A new dialog is created on every invocation, and ShowModal blocks until that dialog
            // closes.
            new ProgrammingDialog("Teltarex.VsIde.AvrStudio.Debugging.Programming.ProgrammingDialog", (ProgrammingDialogOptions)GetDialogPage(typeof(ProgrammingDialogOptions))).ShowModal();
        }
    }
}
