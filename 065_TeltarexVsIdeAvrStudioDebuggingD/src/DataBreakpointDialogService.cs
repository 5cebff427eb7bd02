using System.Windows;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Shows the data breakpoint dialog with the setup of the current target's kind.
	/// </summary>
	internal class DataBreakpointDialogService : IDataBreakpointDialogService, SDataBreakpointDialogService
	{
		public DataBreakpointConfig ShowDataBreakpointDialog()
		{
			return ShowDataBreakpointDialog(null);
		}

		/// <summary>
		/// Null when the target takes no data breakpoints or the dialog is cancelled.
		/// </summary>
		public DataBreakpointConfig ShowDataBreakpointDialog(DataBreakpointConfig config)
		{
			SetupControlViewModel setup = SetupControlViewModelSelector.GetViewModel();
			if (setup == null)
				return null;
			if (config != null)
				setup.Initialize(config);
			var viewModel = new DataBreakpointWindowViewModel(setup);
			var window = new DataBreakpointWindow { DataContext = viewModel };
			window.RegisterEvents();
			return window.ShowModal() == true ? viewModel.BreakpointConfig : null;
		}

		/// <summary>
		/// This package holds no hit count dialog: the condition stays as it is.
		/// </summary>
		public DataBreakpointHitCountInfo ShowDataBreakpointHitCountDialog(DataBreakpointHitCountInfo hitCountInfo, ref uint currentHitCount)
		{
			return null;
		}

		/// <summary>
		/// This package holds no "when hit" dialog: the action stays as it is.
		/// </summary>
		public DataBreakpointTriggerInfo ShowDataBreakpointWhenHitDialog(DataBreakpointTriggerInfo triggerInfo)
		{
			return null;
		}

		public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox.Show(text, caption, button, icon);
		}
	}
}
