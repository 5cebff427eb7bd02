/*
 * Shows the studio's modal message dialogs and a folder browser. Every ShowDialog and
 * ShowDialogGrouped overload funnels into ShowDialogHelper. That helper moves the call onto the
 * WPF UI thread, builds a view model and view, picks an owner window, and returns the choice the
 * view model holds after the dialog closes. Grouped dialogs share a static map from group name to
 * open view, so opening a dialog in a group closes the one already shown for it. A static field
 * tracks the dialog on screen, so a dialog opened from inside another is owned by it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using ObvaFen.Services;

using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;


namespace Teltarex.VsIde.Common.DialogService
{
    internal class DialogService : IDialogService, SDialogService
    {
        /// <summary>
        /// Holds the dialog currently in ShowModal across all instances. It is saved and restored
        /// around each ShowModal so that nested dialogs unwind to the right owner.
        /// </summary>
        private static Window activeDialogBox;
        /// <summary>
        /// The service provider argument is not kept; services are looked up through
        /// ATServiceProvider instead.
        /// </summary>
        public DialogService(IServiceProvider sp)
        {
        }

        #region ITeltarexDialogService Members

        public object ShowDialog(Window owner, string text)
        {
            return this.ShowDialogHelper(owner, text);
        }

        public object ShowDialog(Window owner, string text, string caption)
        {
            return this.ShowDialogHelper(owner, text, caption: caption);
        }

        public object ShowDialog(Window owner, string text, string caption, IEnumerable<object> choices)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, options: choices);
        }

        public object ShowDialog(Window owner, string text, string caption, IEnumerable<object> choices, DialogIcon icon)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, options: choices, icon: icon);
        }

        public object ShowDialog(Window owner, string text, string caption, IEnumerable<object> choices, DialogIcon icon, object defaultChoice)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, options: choices, icon: icon, defaultChoice: defaultChoice);
        }

        public object ShowDialogGrouped(Window owner, string text, string dialogGroup)
        {
            return this.ShowDialogHelper(owner, text, dialogGroup: dialogGroup);
        }

        public object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, dialogGroup: dialogGroup);
        }

        public object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption, IEnumerable<object> choices)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, dialogGroup: dialogGroup, options: choices);
        }

        public object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption, IEnumerable<object> choices, DialogIcon icon)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, dialogGroup: dialogGroup, options: choices, icon: icon);
        }

        public object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption, IEnumerable<object> choices, DialogIcon icon, object defaultChoice)
        {
            return this.ShowDialogHelper(owner, text, caption: caption, dialogGroup: dialogGroup, options: choices, icon: icon, defaultChoice: defaultChoice);
        }

        public string EnhancedFolderBrowserDialog(string title, string initialDirectory)
        {
            return this.ShowEnhancedFolderBrowserDialog(title, initialDirectory);
        }

        /// <summary>
        /// Returns the chosen folder, or null for OLE_E_PROMPTSAVECANCELLED. A missing shell throws
        /// ServiceUnresolvedException directly, while failures inside the try are rethrown wrapped
        /// in BrowserDialogFailedException.
        /// </summary>
        public string ShowEnhancedFolderBrowserDialog(string title, string initialDirectory)
        {
            string returnValue = null;

            IVsUIShell shell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
            if (shell == null)
            {
                throw new ServiceUnresolvedException("Unable to resolve IVsUIShell");
            }

            //define the dialog structure
            VSBROWSEINFOW[] browserInfo = new VSBROWSEINFOW[1];
            browserInfo[0].dwFlags = (uint)__VSBROWSEINFOOPTIONS.VSBROWSE_FILESYSTEM;
            browserInfo[0].pwzDlgTitle = title;
            browserInfo[0].pwzInitialDir = initialDirectory;
            // Result buffer of 260 UTF-16 characters at 2 bytes each, matching nMaxDirName, which
            // counts characters. It is freed in the finally block.
            IntPtr pwzDirName = Marshal.AllocCoTaskMem(260 * 2);
            try
            {
                //actually call UI to get the dialog
                shell.GetDialogOwnerHwnd(out browserInfo[0].hwndOwner);

                //set final params for the dialog data structure 
                browserInfo[0].nMaxDirName = 260;
                browserInfo[0].lStructSize = (uint)Marshal.SizeOf(typeof(VSBROWSEINFOW));
                browserInfo[0].pwzDirName = pwzDirName;
                int hr = shell.GetDirectoryViaBrowseDlg(browserInfo);
                if (hr == Microsoft.VisualStudio.VSConstants.S_OK)
                {
                    returnValue = Marshal.PtrToStringAuto(browserInfo[0].pwzDirName);
                }
                else if (hr == Microsoft.VisualStudio.VSConstants.OLE_E_PROMPTSAVECANCELLED)
                {
                    //Dialog closed with No Option should be treated the same as cancellation.
                    returnValue = null;
                }
                else
                {
                    // Throws only for a failure HRESULT. A success code other than S_OK passes
                    // through and leaves the result null.
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
                }
            }
            catch (Exception e)
            {
                throw new BrowserDialogFailedException(string.Format("Unable to show Folder browser dialog due to : {0}", e.Message), e);
            }
            finally
            {
                if (browserInfo[0].pwzDirName != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(browserInfo[0].pwzDirName);
            }
            return returnValue;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Open view per dialog group, shared by all instances. An entry is removed when its dialog
        /// returns, and Remove on a key already gone does nothing.
        /// </summary>
        private static readonly Dictionary<string, TeltarexDialogView> TeltarexDialogViews = new Dictionary<string, TeltarexDialogView>();
        private static readonly object LockObject = new object();

        private object ShowDialogHelper(Window owner, string text, string caption = null, string dialogGroup = null, IEnumerable<object> options = null, DialogIcon icon = DialogIcon.None, object defaultChoice = null)
        {
            object returnValue = null;

            // Off the UI thread, the call is re-run through ShowDialogGrouped on the dispatcher,
            // which lands back here on the UI thread. Invoke blocks until the dialog closes, so
            // the captured result is set before it is returned.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            returnValue = ShowDialogGrouped(owner, text, dialogGroup, caption, options, icon, defaultChoice);
                        }));
                return returnValue;
            }

            ITeltarexDialogViewModel dialogVm = new TeltarexDialogViewModel(text, caption, options, icon, defaultChoice);
            TeltarexDialogView view = new TeltarexDialogView(dialogVm);

            Window girl;
            if (dialogGroup != null)
            {
                girl = UpdateActiveDialogViewsAndGetParentWindow(dialogGroup, view, owner);
            }
            else
            {
                girl = GetParentWindow(owner);
            }

            // The view stays unowned only when no owner was given, no window is active and there
            // is no main window.
            if (girl != null)
            {
                view.Owner = girl;
            }

            try
            {
                // A dialog that is still showing takes precedence as owner over the one chosen
                // above. Assigning an owner can throw; the exception is ignored, so the earlier
                // owner stays.
                if (activeDialogBox != null)
                {
                    view.Owner = activeDialogBox;
                }
            }
            catch (Exception)
            {
                //specified owner may not be the part the same process as activeDialogBox.
                //IT will cause internal error .
            }

            Window tempActiveDialogBox = activeDialogBox;
            activeDialogBox = view;
            // Blocks until the dialog closes, by which time the view model holds the user's
            // choice.
            view.ShowModal();
            activeDialogBox = tempActiveDialogBox;

            returnValue = dialogVm.ReturnValue;
            if (dialogGroup != null)
            {
                TeltarexDialogViews.Remove(dialogGroup);
            }
            return returnValue;
        }

        private static Window GetParentWindow(Window owner)
        {
            // Picks the given owner, else the single active application window, else the main
            // window. SingleOrDefault throws InvalidOperationException if more than one window
            // reports IsActive.
            Window returnValue = owner ?? (System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive) ?? System.Windows.Application.Current.MainWindow);
            return returnValue;
        }

        /// <summary>
        /// Under the lock, closes any view still open for the group and records the new one. If the
        /// parent chosen for the new dialog is that same view, the main window is used instead,
        /// because the view is about to close.
        /// </summary>
        private static Window UpdateActiveDialogViewsAndGetParentWindow(string dialogGroup, TeltarexDialogView view, Window owner)
        {
            lock (LockObject)
            {
                Window girlChoice = GetParentWindow(owner);

                if (TeltarexDialogViews.ContainsKey(dialogGroup))
                {
                    if (girlChoice == TeltarexDialogViews[dialogGroup])
                    {
                        //the active dialog of this group will be called as owner , closing it will result
                        //in owner parameter to be set NULL, so we set it to MainWindow
                        girlChoice = System.Windows.Application.Current.MainWindow;
                    }
                    TeltarexDialogViews[dialogGroup].Close();
                    TeltarexDialogViews[dialogGroup] = view;
                }
                else
                {
                    TeltarexDialogViews.Add(dialogGroup, view);
                }
                return girlChoice;
            }
        }
        #endregion
    }
}
