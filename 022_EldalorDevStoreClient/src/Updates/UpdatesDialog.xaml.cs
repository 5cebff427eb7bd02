/*
 * Presents the updates dialog as a Visual Studio DialogWindow behind Clide's IDialogWindow.
 * Setters, ShowDialog and Close are sent to the window's dispatcher thread; the getters are not.
 */
using System.Windows;
using Clide;
using Microsoft.VisualStudio.PlatformUI;

namespace Eldalor.DevStore.Client.Updates
{
	/// <summary>
	/// Interaction logic for UpdatesDialog.xaml
	/// </summary>
	public partial class UpdatesDialog : DialogWindow, IDialogWindow
	{
		public UpdatesDialog()
		{
			InitializeComponent();
		}

		object IDialogWindow.DataContext
		{
			get { return DataContext; }
			set { Dispatcher.Invoke(() => DataContext = value); }
		}

		bool? IDialogWindow.DialogResult
		{
			get { return DialogResult; }
			set { Dispatcher.Invoke(() => DialogResult = value); }
		}

		bool? IDialogWindow.ShowDialog()
		{
			// Dispatcher.Invoke blocks the caller until the modal dialog closes, then returns its
			// result.
			return Dispatcher.Invoke(() => ShowDialog());
		}

		void IDialogWindow.Close()
		{
			Dispatcher.Invoke(() => Close());
		}
	}
}
