/*
 * Code-behind for the trace stack grid: releasing a navigation key on a grid cell runs the view
 * model's code-opening command, and F1 opens a help topic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceStack;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.View
{
	/// <summary>
	/// Interaction logic for TraceStackView.xaml
	/// </summary>
	public partial class TraceStackView : System.Windows.Controls.UserControl
	{
		public TraceStackView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on key release, so the grid has already moved to the new cell. Only navigation keys
		/// on a cell whose grid is bound to a TraceStackViewModel call OpenCodeCommand(false), and
		/// focus and selection then go back to that cell.
		/// </summary>
		private void AddressDataGrid_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			DataGridCell cell;
			var grid = sender as DataGrid;

			cell = e.OriginalSource as DataGridCell;
			if (cell != null && CanNavigate(e.Key) && grid != null && grid.DataContext != null && grid.DataContext is TraceStackViewModel)
			{
				(grid.DataContext as TraceStackViewModel).OpenCodeCommand(false);
				cell.Focus();
				cell.IsSelected = true;
			}
		}

		private static bool CanNavigate(System.Windows.Input.Key key)
		{
			switch (key)
			{
				case System.Windows.Input.Key.Tab:
				case System.Windows.Input.Key.Up:
				case System.Windows.Input.Key.Down:
				case System.Windows.Input.Key.Left:
				case System.Windows.Input.Key.Right:
				case System.Windows.Input.Key.Return:
					return true;
				default:
					return false;
			}
		}

		private void UserControl_KeyDown(object sender, KeyEventArgs e)
		{
			// F1 shows the help topic keyed to this view; nothing happens if the help service is
			// unavailable.
			if (e.Key == System.Windows.Input.Key.F1)
			{
				var helpService = global::ObvaFen.Utilities.Shell.ShellServices.Help();
				if (helpService != null)
				{
					helpService.DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interpretation");
				}
			}
		}
	}
}
