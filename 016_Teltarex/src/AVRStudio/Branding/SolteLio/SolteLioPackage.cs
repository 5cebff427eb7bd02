/*
 * Loads even when no solution is open, registers the notification UI factory, and adds a menu
 * command that shows the notifications tool window.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.AVRStudio.Branding.SolteLio.Implementations;
using Teltarex.AVRStudio.Branding.SolteLio.View;

namespace Teltarex.AVRStudio.Branding.SolteLio
{
    /// <summary>
    /// Registers the notification badge's UI factory and the command that shows the notifications window.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid(GuidList.guidSolteLioPkgString)]
    [ProvideAutoLoad(UIContextGuids80.NoSolution)]
    [ProvideToolWindow(typeof(NotificationsWindow))]
    public sealed class SolteLioPackage : Package
    {
        protected override void Initialize()
        {
            base.Initialize();
            // Registration runs before the menu service is looked up, so the factory is registered
            // even when no command can be added.
            NotificationUIFactory.Register(this);

            // Without a menu command service, no command is added and the window cannot be opened
            // from the menu.
            var mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (mcs != null)
            {
                var id = new CommandID(GuidList.guidSolteLioCmdSet, (int)PkgCmdIDList.cmdidASNotifications);
                mcs.AddCommand(new MenuCommand(ShowNotificationsWindow, id));
            }
        }

        private void ShowNotificationsWindow(object sender, EventArgs e)
        {
            // Asks for instance 0 with create set to true, so the first call creates the window
            // and later calls reuse it.
            ToolWindowPane window = FindToolWindow(typeof(NotificationsWindow), 0, true);
            if (window != null && window.Frame != null)
            {
                // A failing HRESULT from Show becomes an exception thrown out of the command
                // handler.
                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
            }
        }
    }
}
