/*
 * Finds the IDE main window through DTE and sends it a fixed window message with zero parameters.
 */
using System;
using System.Runtime.InteropServices;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public static class VANotifier
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        public static void NotifyVA()
        {
            EnvDTE.DTE dte = ShellServices.DTE();
            // SendMessage waits until the window has processed the message.
            SendMessage(dte.MainWindow.HWnd, 33310u, System.IntPtr.Zero, System.IntPtr.Zero);
        }
    }
}
