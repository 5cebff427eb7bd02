// File dialogs shown modal to the studio's main window.
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;

namespace ObvaFen.Framework
{
    /// <summary>
    /// Every overload turns off the studio's modeless windows while the dialog is open and turns
    /// them back on in a finally block, so a throwing dialog still leaves the studio usable.
    /// </summary>
    public static class DialogExtensions
    {
        public static DialogResult ShowModal(this CommonDialog dialog)
        {
            return dialog.ShowModal(null);
        }

        /// <summary>
        /// Without an owner the dialog is owned by the studio's dialog owner window; the studio
        /// takes no input while it is open.
        /// </summary>
        public static DialogResult ShowModal(this CommonDialog dialog, IWin32Window owner)
        {
            // Without the shell service, the dialog is shown with the owner given and the studio's
            // windows are not touched.
            IVsUIShell uiShell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
            if (uiShell == null)
            {
                return dialog.ShowDialog(owner);
            }

            NativeWindow studioOwner = null;
            if (owner == null)
            {
                IntPtr hwnd;
                // Only a zero result with a nonzero handle is used; the handle is wrapped in a
                // NativeWindow so that it can act as the IWin32Window owner.
                if (uiShell.GetDialogOwnerHwnd(out hwnd) == 0 && hwnd != IntPtr.Zero)
                {
                    studioOwner = new NativeWindow();
                    studioOwner.AssignHandle(hwnd);
                    owner = studioOwner;
                }
            }

            uiShell.EnableModeless(0);
            try
            {
                return dialog.ShowDialog(owner);
            }
            finally
            {
                // Reenabling runs on every exit, including an exception thrown by ShowDialog.
                uiShell.EnableModeless(1);
                if (studioOwner != null)
                {
                    // ReleaseHandle detaches the wrapper from the studio window without destroying
                    // that window.
                    studioOwner.ReleaseHandle();
                }
            }
        }

        /// <summary>
        /// A form shown modal; the studio takes no input while it is open.
        /// </summary>
        public static DialogResult ShowModal(this Form form)
        {
            IVsUIShell uiShell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
            if (uiShell != null)
            {
                uiShell.EnableModeless(0);
            }

            try
            {
                return form.ShowDialog();
            }
            finally
            {
                if (uiShell != null)
                {
                    uiShell.EnableModeless(1);
                }
            }
        }

        /// <summary>
        /// The result of this dialog is a nullable bool, and it is returned as the dialog gives it.
        /// </summary>
        public static bool? ShowModal(this Microsoft.Win32.CommonDialog dialog)
        {
            IVsUIShell uiShell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
            if (uiShell != null)
            {
                uiShell.EnableModeless(0);
            }

            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                if (uiShell != null)
                {
                    uiShell.EnableModeless(1);
                }
            }
        }
    }
}
