/*
 * A WPF window that hosts a WebBrowser for the consent sign-in. Setting AppInformation stores it
 * and navigates to the consent URL. After each page load, the document title is passed to
 * WrapProtocolHelper. Once that reports a result, DialogResult is set, which closes the modal
 * dialog: true when no error was recorded. Navigating to a path that contains CloseClientWindow
 * closes the window without setting a result. AppInformation must be set before a page finishes
 * loading, because the load handler reads it.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using Eldalor.DevStore.Client;
using Clide;

namespace Eldalor.DevStore.Client.Authentication
{
    /// <summary>
    /// Implements the handling for user display of the web UI.
    /// </summary>
    internal class SignInDialog : Window, IDialogWindow
    {
        private readonly WebBrowser webBrowser;
        private AppInformation appInfo;

        public SignInDialog()
        {
            this.ResizeMode = ResizeMode.NoResize;
            this.Width = 1004;
            this.Height = 700;
            this.webBrowser = new WebBrowser();
            // Navigated handles closing and script-error suppression; LoadCompleted reads the
            // finished page's title.
            this.webBrowser.Navigated += this.OnBrowserNavigated;
            this.webBrowser.LoadCompleted += this.OnBrowserLoadCompleted;
            this.Content = webBrowser;
        }

        /// <summary>
        /// Obtains or sets the application information.
        /// </summary>
        public virtual AppInformation AppInformation
        {
            get { return appInfo; }
            set
            {
                appInfo = value;
                // Setting the property starts the sign-in flow at once, so the window's content
                // follows the last value assigned.
                this.Navigate(WrapProtocolHelper.BuildConsentUrl(appInfo));
            }
        }

        /// <summary>
        /// Called when [browser navigated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Navigation.NavigationEventArgs"/> instance containing the event data.
        /// </param>
        private void OnBrowserNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.Uri.AbsolutePath.Contains("CloseClientWindow"))
            {
                this.Close();
            }
            else
            {
                this.Title = string.Format("Sign in to Teltarex Gallery Dashboard");
                // The script-error flag is set again after every navigation, not once in the
                // constructor.
                this.HideScriptErrors(this.webBrowser, true);
            }
        }

        private void OnBrowserLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs args)
        {
            var wb = (WebBrowser)sender;
            if (wb.Document != null)
            {
                // Dynamic access reads Title from the COM document object without referencing its
                // interop type.
                dynamic document = wb.Document;
                string title = document.Title;
                if (WrapProtocolHelper.GetAuthInfoFromTitle(title, appInfo))
                {
                    // Assigning DialogResult ends ShowDialog; an error set during title parsing
                    // makes the result false.
                    this.DialogResult = (appInfo.AuthInfo.Error == null);
                }
            }
        }

        /// <summary>
        /// Navigates to the specified address.
        /// </summary>
        /// <param name="address">The address.</param>
        private void Navigate(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                // An empty string is rejected here too, not only null.
                throw new ArgumentNullException("address");
            }

            if ((false == address.StartsWith("http://", StringComparison.Ordinal)) &&
                (false == address.StartsWith("https://", StringComparison.Ordinal)))
            {
                address = "https://" + address;
            }

            this.webBrowser.Navigate(new Uri(address));
        }

        public virtual void HideScriptErrors(WebBrowser wb, bool Hide)
        {
            // Reflection reaches WebBrowser's non-public COM browser field, then sets its Silent
            // property; when the field or its value is missing, the method quietly does nothing.
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (fiComWebBrowser == null) return;
            var objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        /// <summary>
        /// These explicit interface members forward to the Window's own ShowDialog, Close,
        /// DataContext and DialogResult.
        /// </summary>
        bool? IDialogWindow.ShowDialog() => base.ShowDialog();
        void IDialogWindow.Close() => base.Close();
        object IDialogWindow.DataContext { get => this.DataContext; set => this.DataContext = value; }
        bool? IDialogWindow.DialogResult { get => this.DialogResult; set => this.DialogResult = value; }
    }
}
