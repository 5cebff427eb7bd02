/*
 * Registers the processor view tool window and one menu command that shows it: Initialize adds the
 * command to the menu command service, and its handler finds or creates the window and shows its
 * frame.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// Package of the processor view tool window.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(ProcessorWindow))]
    [Guid(GuidList.guidProcessorViewPkgString)]
    public sealed class ProcessorViewPackage : Package
    {
        /// <summary>
        /// Shows the window; 0x100 of the same command set is the view's context menu.
        /// </summary>
        public const int cmdidProcessorView = 0x0101;

        protected override void Initialize()
        {
            base.Initialize();
            // Without the service, the show command is simply not registered.
            var commandService = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commandService != null)
                commandService.AddCommand(new MenuCommand(ShowToolWindow, new CommandID(GuidList.guidContextMenuCmdSet, cmdidProcessorView)));
        }

        private void ShowToolWindow(object sender, EventArgs e)
        {
            // Instance 0 with create set to true returns the single window, creating it on first
            // use.
            var window = FindToolWindow(typeof(ProcessorWindow), 0, true);
            if (window != null && window.Frame != null)
                ((Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame)window.Frame).Show();
        }
    }
}
