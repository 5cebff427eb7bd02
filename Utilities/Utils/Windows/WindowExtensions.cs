// Dialogs opened by packages are owned by the IDE's main window, so they stay in front of it.
using System;
using System.Windows;
using System.Windows.Interop;
using DTE = EnvDTE.DTE;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Utils.Windows
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Without a DTE (no shell) the window keeps no owner.
        /// </summary>
        public static void SetDteMainWindowAsOwner(this System.Windows.Window window)
        {
            var dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte == null || dte.MainWindow == null)
            {
                return;
            }
            new WindowInteropHelper(window).Owner = (IntPtr)dte.MainWindow.HWnd;
        }
    }
}
