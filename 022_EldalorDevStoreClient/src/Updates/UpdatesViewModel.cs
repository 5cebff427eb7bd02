/*
 * Backs the updates dialog with a list of extension names and two commands, each raising change
 * notification only when a different value is assigned. DontShowAgain reads the inverse of the
 * stored ShowUpdates option. OpenEM first closes the dialog with a false result. Then, if the
 * extension manager is not already open, it runs the Tools.ExtensionsandUpdates command on a
 * background task.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Eldalor.DevStore.Client.Infrastructure;
using Clide;
using Clide.CommonComposition;
using EnvDTE;
using Eldalor.DevStore.Client.ToolsOption;
using Microsoft.VisualStudio.ExtensionManager;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Client.Updates
{
	/// <summary>
	/// DevStore updates dialog view model.
	/// </summary>
	[Component]
	public class UpdatesViewModel : ViewModel
	{
		static readonly ITraceSource tracer = Tracer.GetSourceFor<PublishDialogViewModel>();
		private IAuthenticationContext authenticationContext;
		private IAuthenticationService authenticationService;
		private IDevStoreClient devStore;
		private IServiceProvider serviceProvider;
		private GallerySettings gallerySettings;
		private List<string> updateExtensions;
		private ICommand openEMCommand;
		private ICommand closeDialogCommand;

		public virtual List<string> UpdateExtensions
		{
			get { return updateExtensions; }
			private set
			{
				// For a List, Object.Equals compares references, so a new list holding the same
				// names still raises the notification.
				if (!Object.Equals(updateExtensions, value))
				{
					updateExtensions = value;
					OnPropertyChanged("UpdateExtensions");
				}
			}
		}

		public virtual ICommand OpenEMCommand
		{
			get { return openEMCommand; }
			private set
			{
				if (!Object.Equals(openEMCommand, value))
				{
					openEMCommand = value;
					OnPropertyChanged("OpenEMCommand");
				}
			}
		}

		public virtual ICommand CloseDialogCommand
		{
			get { return closeDialogCommand; }
			private set
			{
				if (!Object.Equals(closeDialogCommand, value))
				{
					closeDialogCommand = value;
					OnPropertyChanged("CloseDialogCommand");
				}
			}
		}

		public virtual bool DontShowAgain
		{
			get { return !gallerySettings.ShowUpdates; }
		}

		public virtual void CloseDialog(IDialogWindow view)
		{
			// DialogResult is set to false before Close so that a pending ShowDialog returns
			// false.
			view.DialogResult = false;
			view.Close();
		}

		public virtual void OpenEM(IDialogWindow view)
		{
			CloseDialog(view);
			if (!devStore.EMIsOpen)
			{
				// The DTE lookup and command run off the calling thread, so OpenEM returns without
				// waiting for the extension manager to open.
				Task.Factory.StartNew(() =>
				{
					var dte = serviceProvider.GetService(typeof(DTE)) as DTE;
					dte.ExecuteCommand("Tools.ExtensionsandUpdates", "");
				});
			}
		}
	}
}
