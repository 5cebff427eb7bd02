/*
 * Code-behind for the dialog window, bound to its view model. A button click stores that button's
 * Content as ReturnValue before closing; Escape closes without setting it.
 */
using System.Windows;
using System.Windows.Input;

namespace Teltarex.VsIde.Common.DialogService
{
	internal partial class TeltarexDialogView
	{
		private ITeltarexDialogViewModel m_viewModel;

		internal TeltarexDialogView(ITeltarexDialogViewModel viewModel)
		{
			m_viewModel = viewModel;

			InitializeComponent();

			ResizeMode = ResizeMode.NoResize;
			DataContext = m_viewModel;
		}

		#region Event Handlers

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			m_viewModel.ReturnValue = (sender as System.Windows.Controls.Button).Content;
			Close();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		#endregion
	}
}
