/*
 * Licence dialog that refuses to close until its decline button is enabled. Its IDialogWindow
 * members pass DataContext, DialogResult, ShowDialog and Close through the window's dispatcher, so
 * code on other threads can drive the dialog.
 */
using Clide;
using Microsoft.VisualStudio.PlatformUI;
using System;
using System.ComponentModel;
using System.Windows;

namespace Eldalor.DevStore.Client
{
    public partial class LicenseDialog : DialogWindow, IDialogWindow
    {
        public LicenseDialog()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancels every close attempt, including the title-bar button and Close calls, while
            // the decline button is disabled.
            e.Cancel = !this.declineButton.IsEnabled;
            base.OnClosing(e);
        }

        #region IDialogWindow Members

        object IDialogWindow.DataContext
        {
            get { return this.DataContext; }
            set { this.Dispatcher.Invoke(new Func<object>(() => this.DataContext = value)); }
        }

        bool? IDialogWindow.DialogResult
        {
            get { return this.DialogResult; }
            set { this.Dispatcher.Invoke(new Func<bool?>(() => this.DialogResult = value)); }
        }

        bool? IDialogWindow.ShowDialog()
        {
            // Inside the lambda, this.ShowDialog() resolves to Window.ShowDialog rather than this
            // explicit implementation, so there is no recursion. Invoke waits for the modal
            // result.
            return this.Dispatcher.Invoke(new Func<bool?>(() => this.ShowDialog()));
        }

        void IDialogWindow.Close()
        {
            this.Dispatcher.Invoke(new Action(() => this.Close()));
        }

        #endregion
    }
}
