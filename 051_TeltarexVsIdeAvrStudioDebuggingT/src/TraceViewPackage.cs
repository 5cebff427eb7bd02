/*
 * Registers a menu command that opens the trace view tool window. Initialize adds the command,
 * keyed by the command set and id, to the shell's menu command service. Running the command finds
 * or creates the single window, which shows a TraceViewControl under the caption "Trace View".
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.View;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView
{
    /// <summary>
    /// Tool window that hosts the trace view.
    /// </summary>
    [Guid("8e3b6f21-5c4a-4d7e-9b12-6a0f3c7d8e45")]
    public class TraceViewWindow : ToolWindowPane
    {
        public TraceViewWindow() : base(null)
        {
            Caption = "Trace View";
            Content = new TraceViewControl();
        }
    }

    /// <summary>
    /// Package of the trace view: its tool window and the command that shows it.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(TraceViewWindow))]
    [Guid("2f9d4a6c-1b7e-4c83-a5d0-7e6b9c2f1a38")]
    public sealed class TraceViewPackage : Package
    {
        public static readonly Guid CommandSet = new Guid("d4c1e7a2-6f3b-4a95-8c0e-1b2a7f6d9e53");
        public const int cmdidTraceView = 0x0100;

        protected override void Initialize()
        {
            base.Initialize();
            var commandService = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without a menu command service the command is not registered, and the window cannot
            // be opened this way.
            if (commandService != null)
                commandService.AddCommand(new MenuCommand(ShowToolWindow, new CommandID(CommandSet, cmdidTraceView)));
        }

        private void ShowToolWindow(object sender, EventArgs e)
        {
            // Instance 0 with create set to true makes the window on first use and reuses it
            // afterwards.
            var window = FindToolWindow(typeof(TraceViewWindow), 0, true);
            if (window != null && window.Frame != null)
                ((Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame)window.Frame).Show();
        }
    }
}
