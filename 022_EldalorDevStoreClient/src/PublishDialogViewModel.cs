/*
 * On construction, finds the project of the first selected item in Visual Studio, reads its VSIX
 * manifest, and copies the name, description, version and both prices into bindable properties.
 * OnPublish then locates the built VSIX, authenticates, and uploads the file while a progress
 * dialog reports bytes sent. A chain of task continuations decides the outcome. EnableCommands is
 * switched off when the upload starts and back on before the window closes, with true on success
 * or false on failure.
 */
using Eldalor.DevStore.Client.Infrastructure;
using Eldalor.DevStore.Client.Properties;
using Eldalor.DevStore.VsixSchema;
using Clide;
using Clide.CommonComposition;
using Clide.Solution;
using EnvDTE;
using System;
using System.IO;
using System.Windows.Input;

namespace Eldalor.DevStore.Client
{
	[Component]
	internal class PublishDialogViewModel : ViewModel
	{
		static readonly ITraceSource tracer = Tracer.GetSourceFor<PublishDialogViewModel>();

		IMessageBoxService userMessage;
		IDialogWindowFactory dialogFactory;
		Project vsixProject;
		Vsix manifestVsix;

		bool enableCommands;
		string name;
		string description;
		string version;
		decimal price;
		decimal upgradePrice;
		IAuthenticationService authentication;
		IUIThread uiThread;
		IDevStoreClient devStore;
		IDevEnv devEnv;
		ICommand publishCommand;
		ICommand cancelCommand;

		/// <summary>
		/// Top-level items are checked in order, and a manifest is any item whose first file name
		/// ends with "source.extension.vsixmanifest", ignoring case. The first item that is itself
		/// a Project ends the search: its recursive result is returned even when null, so later
		/// items are not checked.
		/// </summary>
		ProjectItem GetVsixManifestItem(Project project)
		{
			foreach (ProjectItem item in project.ProjectItems)
			{
				if (item is Project)
					return GetVsixManifestItem(item as Project);
				else if (item.FileNames[1].ToLower().EndsWith("source.extension.vsixmanifest"))
					return item;
			}

			return null;
		}

		public PublishDialogViewModel(
			ISolutionExplorer solution,
			IMessageBoxService userMessage,
			IDialogWindowFactory dialogFactory,
			IDevStoreClient devStore,
			IAuthenticationService authentication,
			IUIThread uiThread,
			IDevEnv devEnv)
		{
			Guard.NotNull(() => solution, solution);
			Guard.NotNull(() => userMessage, userMessage);
			Guard.NotNull(() => dialogFactory, dialogFactory);
			Guard.NotNull(() => authentication, authentication);
			Guard.NotNull(() => devEnv, devEnv);
			Guard.NotNull(() => uiThread, uiThread);

            this.userMessage = userMessage;
			this.dialogFactory = dialogFactory;
			this.authentication = authentication;
			this.uiThread = uiThread;
			this.devStore = devStore;
			this.devEnv = devEnv;

			// DTE collections are 1-based, so SelectedItems.Item(1) below is the first selected
			// item, and its containing project is the one published.
			var vs = devEnv.ServiceLocator.GetService(typeof(DTE)) as DTE;

			// Print info - price, description
			vsixProject = vs.SelectedItems.Item(1).Project;
			var manifestItem = (ProjectItem)GetVsixManifestItem(vsixProject);
			// A project without a manifest makes construction fail, so no view model exists for
			// it.
			if (manifestItem == null)
				throw new InvalidOperationException(Strings.PublishDialogViewModel.SelectedProjectNoVsix);

            // FileNames is 1-based too; index 1 is the item's first file path.
            manifestVsix = Vsix.Read(manifestItem.FileNames[1]);

            name = manifestVsix.Identifier.Name;
            description = manifestVsix.Identifier.Description;
            version = manifestVsix.Identifier.Version;
            price = manifestVsix.FullPrice;
            upgradePrice = manifestVsix.UpgradePrice;

			EnableCommands = true;
            PublishCommand = new DelegateCommand<IDialogWindow>(OnPublish);
            CancelCommand = new DelegateCommand<IDialogWindow>(OnCancel);
        }

        public virtual string Name
        {
            get { return name; }
            set
            {
                // string.Equals is ordinal and accepts null, so only a real text change, including
                // one to or from null, notifies.
                if (!string.Equals(name, value))
                {
                    name = value;
                    RaiseChanged(() => Name);
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public virtual string Description
        {
            get { return description; }
            set
            {
                if (!string.Equals(description, value))
                {
                    description = value;
                    RaiseChanged(() => Description);
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public virtual string Version
        {
            get { return version; }
            set
            {
                if (!string.Equals(version, value))
                {
                    version = value;
                    RaiseChanged(() => Version);
                    OnPropertyChanged(nameof(Version));
                }
            }
        }

        public virtual decimal Price
        {
            get { return price; }
            set
            {
                // decimal.Equals compares value, not scale, so changing 5.0 to 5.00 counts as no
                // change and raises nothing.
                if (decimal.Equals(price, value))
                    return;

                price = value;
                RaiseChanged(() => Price);
                OnPropertyChanged(nameof(Price));
            }
        }

        public virtual decimal UpgradePrice
        {
            get { return upgradePrice; }
            set
            {
                if (decimal.Equals(upgradePrice, value))
                    return;

                upgradePrice = value;
                RaiseChanged(() => UpgradePrice);
                OnPropertyChanged(nameof(UpgradePrice));
            }
        }

        public virtual bool EnableCommands
        {
            get { return enableCommands; }
            set
            {
                if (!object.Equals(enableCommands, value))
                {
                    enableCommands = value;
                    RaiseChanged(() => EnableCommands);
                    OnPropertyChanged(nameof(EnableCommands));
                }
            }
        }

        public virtual ICommand PublishCommand
        {
            get { return publishCommand; }
            private set
            {
                if (!object.Equals(publishCommand, value))
                {
                    publishCommand = value;
                    OnPropertyChanged(nameof(PublishCommand));
                }
            }
        }

        public virtual ICommand CancelCommand
        {
            get { return cancelCommand; }
            private set
            {
                if (!object.Equals(cancelCommand, value))
                {
                    cancelCommand = value;
                    OnPropertyChanged(nameof(CancelCommand));
                }
            }
        }

        private void OnPublish(IDialogWindow window)
        {
            var fullName = vsixProject.FullName;
            var originalOutputPath = vsixProject.GetMsBuildPropertyValue("TargetVsixContainer", false);
            // A relative TargetVsixContainer value resolves against the project folder:
            // Ext\Ext.csproj with bin\Debug\Ext.vsix gives Ext\bin\Debug\Ext.vsix. Path.Combine
            // returns an absolute value unchanged.
            var pathToVsix = Path.Combine(Path.GetDirectoryName(fullName), originalOutputPath);

            // The VSIX must already be built, and this check returns before any sign-in is
            // attempted.
            if (!File.Exists(pathToVsix))
            {
                userMessage.Show("Output VSIX not found");
                return;
            }
			// This is shared by both continuations. It stays null unless sign-in succeeds, which
			// is how the second continuation tells a skipped upload from a finished one.
			var progress = default(ProgressDialog);

            // If Authenticate itself faults, reading t.Result rethrows, the first continuation
            // faults, and the second continuation takes its failure branch. A final continuation
            // only traces exceptions thrown by the second one.
            authentication.Authenticate()
				.ContinueWith(t =>
				{
					// A failed sign-in only shows a message. The next continuation then skips the
					// success branch, since no progress dialog was created.
					if (!t.Result)
					{
						userMessage.Show(Strings.PublishDialogViewModel.AuthenticationRequired);
					}
					else
					{
						uiThread.Invoke(() =>
						{
							progress = dialogFactory.CreateDialog<ProgressDialog>();
							progress.Show();
							progress.IsEnabled = false;
							progress.UserMessage = Strings.PublishDialogViewModel.Uploading;
							// Commands stay off during the upload; both outcome branches below
							// turn them back on.
							EnableCommands = false;
						});

						var length = new FileInfo(pathToVsix).Length;
						var status = new ProgressStatus<int>();
						status.Progress += (sender, args) =>
						{
							// Sizes are shown in whole KiB by integer division, so 3,500 bytes
							// sent of 10,240 shows 3 of 10.
							progress.ProgressMessage = string.Format(
								Resources.PublishDialogViewModel_UploadingBytes, args.Value / 1024, length / 1024);
						};

						// Each upload callback value is cast to int and raised as a Progress
						// event, which rewrites the message above.
						devStore.Me.UploadVsix(pathToVsix, p => status.NotifyProgress(devStore.Me, (int)p));
					}
				})
				.ContinueWith(t =>
				{
					// Any exception from the first continuation, including one from the upload,
					// lands here. InnerException is the first wrapped exception and is used for
					// both the trace and the user message.
					if (t.Status == System.Threading.Tasks.TaskStatus.Faulted)
					{
						tracer.TraceError(t.Exception.InnerException, t.Exception.InnerException.Message);
						uiThread.Invoke(() =>
						{
							if (progress != null)
							{
								progress.Finish();
							}
							userMessage.Show(t.Exception.InnerException.Message);
							devEnv.StatusBar.ShowMessage(Strings.PublishDialogViewModel.Failed);
							EnableCommands = true;
							window.DialogResult = false;
							window.Close();
						});
					}
					else if (progress != null)
					{
						// This branch is reached only after a successful sign-in with no
						// exception. The message and status bar are set before the window closes
						// with true.
						progress.UserMessage = Strings.PublishDialogViewModel.Success;
						devEnv.StatusBar.ShowMessage(Strings.PublishDialogViewModel.Success);
						uiThread.Invoke(() =>
						{
							progress.Finish();
							EnableCommands = true;
							window.DialogResult = true;
							window.Close();
						});
					}
				})
				.ContinueWith(t => tracer.TraceError(t.Exception, "Unexpected exception while publishing extension."),
					System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
		}

		/// <summary>
		/// This closes without setting DialogResult, unlike both publish outcomes, which set true
		/// or false first.
		/// </summary>
		private void OnCancel(IDialogWindow window)
		{
			window.Close();
		}
	}
}
