/*
 * Dialog bound to a FileChangeInfoVm; the view model's first approve-status event detaches the
 * handler and sets that event's approval flag as the dialog result.
 */
using System.Windows;
using Teltarex.ComponentManagerUI.ViewModel;
using Microsoft.VisualStudio.PlatformUI;

namespace Teltarex.ComponentManagerUI.View
{
	/// <summary>
	/// Interaction logic for ComponentChangeInfoControl.xaml
	/// </summary>
	public partial class ComponentChangeInfoControl : DialogWindow
	{
		public ComponentChangeInfoControl()
		{
			this.InitializeComponent();
		}

		public void Init(FileChangeInfoVm fileChangeInfoVm)
		{
			this.DataContext = fileChangeInfoVm;
			fileChangeInfoVm.ComponentChangeApproveStatusChanged +=
				fileChangeInfoVm_ComponentChangeApproveStatusChanged;
		}

		private void fileChangeInfoVm_ComponentChangeApproveStatusChanged(object sender, ComponentChangeApproveStatusEventArgs e)
		{
			var vm = DataContext as FileChangeInfoVm;
			if (vm != null)
			{
				// The handler detaches itself first, so later events are ignored once the dialog
				// has its result.
				vm.ComponentChangeApproveStatusChanged -= fileChangeInfoVm_ComponentChangeApproveStatusChanged;
			}
			this.DialogResult = e.IsComponentChangeApproved;
		}
	}
}
