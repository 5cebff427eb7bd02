/*
 * Wraps a SetupControlViewModel and offers an OK command, enabled only while the setup reports
 * valid settings, which raises OnOk; the resulting config is read back through BreakpointConfig.
 */
using System;
using System.Windows.Input;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils.Command;

/* *
 * This is the view model for the entire data breakpoint setup window.
 */

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	public class DataBreakpointWindowViewModel : DataBreakpointViewModelBase
	{
		private RelayCommand _okCommand;
		private SetupControlViewModel _setupControlViewModel;

		public DataBreakpointWindowViewModel(SetupControlViewModel setupControlViewModel)
		{
			CurrentViewModel = setupControlViewModel;
		}

		#region CurrentViewModel property
		public SetupControlViewModel CurrentViewModel
		{
			get { return _setupControlViewModel; }
			set
			{
				if (value == _setupControlViewModel)
					return;
				_setupControlViewModel = value;
				OnPropertyChanged("CurrentViewModel");
			}
		}
		#endregion

		#region OkCommand
		public ICommand OkCommand
		{
			get
			{
				return _okCommand ?? (_okCommand = new RelayCommand(Ok, () => IsValid));
			}
		}
		#endregion

		/// <summary>
		/// Reads through to the current setup view model, so it reflects the latest edits; throws
		/// if CurrentViewModel is null.
		/// </summary>
		public DataBreakpointConfig BreakpointConfig
		{
			get { return _setupControlViewModel.BreakpointConfig; }
		}

		public event EventHandler OnOk;

		/// <summary>
		/// Is valid breakpoint
		/// </summary>
		private bool IsValid
		{
			// Any exception from IsSettingsValid counts as invalid, so half-entered input disables
			// OK instead of failing the command's can-execute query.
			get
			{
				bool result = false;
				try
				{
					result = _setupControlViewModel.IsSettingsValid;
				}
				catch (Exception)
				{
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// Raises OnOk with null args and does nothing when there are no subscribers.
		/// </summary>
		private void Ok()
		{
			if (OnOk != null)
				OnOk(this, null);
		}
	}
}
