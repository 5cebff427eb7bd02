/*
 * Confirm-purchase dialog window that routes the Clide dialog interface onto its dispatcher.
 * Callers on any thread can set its data context and result, show it modally and close it.
 */
using System.Windows;

namespace Eldalor.DevStore.Client
{
    public partial class TeltarexConfirmPurchaseDialog : Microsoft.VisualStudio.PlatformUI.DialogWindow, Clide.IDialogWindow
    {
        public TeltarexConfirmPurchaseDialog()
        {
            InitializeComponent();
        }

        object Clide.IDialogWindow.DataContext
        {
            get { return DataContext; }
            set { Dispatcher.Invoke(() => DataContext = value); }
        }

        bool? Clide.IDialogWindow.DialogResult
        {
            get { return DialogResult; }
            set { Dispatcher.Invoke(() => DialogResult = value); }
        }

        bool? Clide.IDialogWindow.ShowDialog()
        {
            // Blocks the caller until the dialog closes and returns its result.
            return Dispatcher.Invoke(() => ShowDialog());
        }

        void Clide.IDialogWindow.Close()
        {
            Dispatcher.Invoke(() => Close());
        }
    }
}
