/*
 * Dialog that shows a kit's mode settings and switches to the selected mode, optionally
 * persistently, on a worker thread. The constructor binds the window to the tool's
 * KitModeProperties before InitializeComponent runs. The Set button locks the dialog and hands the
 * mode and the persist flag to a worker. The worker calls SwitchMode and then queues Close on the
 * target service's main-thread dispatcher.
 */
using System.Windows;
using System.Windows.Input;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using System.Threading;
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
    /// <summary>
    /// Interaction logic for KitModeWindow.xaml
    /// </summary>
    public partial class KitModeWindow
    {
        public KitModeProperties KitMode { get; private set; }

        public KitModeWindow(ToolSDK t)
        {
            KitMode = t.GetKitModeProperties();
            DataContext = KitMode;

            InitializeComponent();
        }


        private void HelpCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.KitMode.Window");
            e.Handled = true;
        }

        private void CloseCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }


        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SetButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The controls are never re-enabled, so they stay locked and the progress bar spins
            // until the queued Close runs, and a second switch cannot start in the meantime.
            SetButton.IsEnabled = false;
            buttonClose.IsEnabled = false;
            ModeComboBox.IsEnabled = false;
            SetProgressBar.IsIndeterminate = true;
            SetProgressBar.Visibility = Visibility.Visible;

            var mode = (KitModeProperties.KitMode)ModeComboBox.SelectedItem;
            // IsChecked is a nullable bool, so an indeterminate checkbox counts as not persistent.
            bool persist = PersistentCheckBox.IsChecked == true;

            var setCmdThread = new Thread(() => SetCommandThread(mode, persist));
            // The worker is set to STA, and the failure MessageBox is shown on this thread.
            setCmdThread.SetApartmentState(ApartmentState.STA);
            setCmdThread.Name = "Kit set mode thread";
            setCmdThread.Start();
        }

        private void SetCommandThread(KitModeProperties.KitMode mode, bool persist)
        {
            IStatus status;

            if (KitMode.SwitchMode(mode, persist, out status))
            {
                TargetService.MainThreadDispatcher.BeginInvoke(new Action(Close));
            }
            else // Failed
            {
                // Close is queued before the message box is shown, so the dialog can close while
                // the failure message is still on screen.
                TargetService.MainThreadDispatcher.BeginInvoke(new Action(Close));

                MessageBox.Show($"Failed to set new kit mode. The kit has been rebooted.\n\n{status?.ToFormattedString()}", "Kit Settings");
            }
        }
    }
}
