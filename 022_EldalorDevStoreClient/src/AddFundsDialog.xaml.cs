/*
 * Wraps the add-funds WPF dialog as Clide's IDialogWindow. Each interface member forwards to the
 * window through Dispatcher.Invoke, so callers on any thread reach the window on its own UI
 * thread.
 */
using System.Windows;
using Clide.CommonComposition;

namespace Eldalor.DevStore.Client
{
    public partial class AddFundsDialog : Microsoft.VisualStudio.PlatformUI.DialogWindow, Clide.IDialogWindow
    {
        public AddFundsDialog()
        {
            InitializeComponent();
        }

        object Clide.IDialogWindow.DataContext
        {
            get { return DataContext; }
            // Invoke blocks until the dispatcher thread has applied the value.
            set { Dispatcher.Invoke(() => DataContext = value); }
        }

        bool? Clide.IDialogWindow.DialogResult
        {
            get { return DialogResult; }
            set { Dispatcher.Invoke(() => DialogResult = value); }
        }

        bool? Clide.IDialogWindow.ShowDialog()
        {
            return Dispatcher.Invoke(() => base.ShowDialog());
        }

        void Clide.IDialogWindow.Close()
        {
            Dispatcher.Invoke(() => Close());
        }
    }
}
