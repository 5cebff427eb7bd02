/*
 * Dialog that shows a tool's communication-mode settings and switches the mode on a worker thread.
 * The constructor binds the window to the tool's CommModeProperties before the markup is loaded.
 * The Set button locks the controls and starts a worker that calls SwitchMode, then closes the
 * window through the target service's main-thread dispatcher, whether or not the switch succeeded.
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
	/// Interaction logic for CommModeWindow.xaml
	/// </summary>
	public partial class CommModeWindow
	{
		public CommModeProperties ModeComm { get; private set; }

		public CommModeWindow(ToolSDK t)
		{
			ModeComm = t.GetCommModeProperties();
			DataContext = ModeComm;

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
			SetButton.IsEnabled = false;
			buttonClose.IsEnabled = false;
			ModeComboBox.IsEnabled = false;
			SetProgressBar.IsIndeterminate = true;
			SetProgressBar.Visibility = Visibility.Visible;

			// The mode is read here on the UI thread because the worker must not touch WPF
			// controls.
			var mode = (CommModeProperties.CommMode)ModeComboBox.SelectedItem;

			var setCmdThread = new Thread(() => SetCommandThread(mode, true));
			setCmdThread.SetApartmentState(ApartmentState.STA);
			setCmdThread.Name = "Kit set mode thread";
			setCmdThread.Start();
		}

		private void SetCommandThread(CommModeProperties.CommMode mode, bool persist)
		{
			IStatus status;

			if (ModeComm.SwitchMode(mode, out status))
			{
				// Close is queued on the main-thread dispatcher because the window belongs to the
				// UI thread, not to this worker.
				TargetService.MainThreadDispatcher.BeginInvoke(new Action(Close));
			}
			else // Failed
			{
				TargetService.MainThreadDispatcher.BeginInvoke(new Action(Close));

				// The message box is shown from the worker thread; a null status leaves the text
				// after the blank line empty.
				MessageBox.Show($"Failed to set new kit mode. The kit has been rebooted.\n\n{status?.ToFormattedString()}", "Kit Settings");
			}
		}
	}
}
