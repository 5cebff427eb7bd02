/*
 * Bridges the publish dialog to Clide's IDialogWindow, running each member on the window's
 * dispatcher. It also refuses to close while its cancel button is disabled.
 */
using System.Windows;
using Clide.CommonComposition;
using System.ComponentModel;

namespace Eldalor.DevStore.Client
{
	public partial class PublishDialog : Microsoft.VisualStudio.PlatformUI.DialogWindow, Clide.IDialogWindow
	{
		public PublishDialog()
		{	
			InitializeComponent();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// This vetoes every close, whether from the title bar or from a Close call, for as
			// long as cancelButton.IsEnabled is false.
			e.Cancel = !cancelButton.IsEnabled;
			base.OnClosing(e);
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
			return Dispatcher.Invoke(() => base.ShowDialog());
		}
		
		void Clide.IDialogWindow.Close()
		{
			Dispatcher.Invoke(() => Close());
		}
	}
}
