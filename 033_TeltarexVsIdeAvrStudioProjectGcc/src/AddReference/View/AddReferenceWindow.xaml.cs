using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.ComponentModelHost;

using ObvaFen.Framework;
using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.Model;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.ViewModel;
using Teltarex.VsIde.AvrStudio.Utils.Collections;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.View
{
	/// <summary>
	/// Represents the Add Reference window.
	/// </summary>
	public partial class AddReferenceWindow : DialogWindow
	{
		/// <summary>
		/// Event handler for when the help is requested.
		/// </summary>
		private void onHelpRequest(object sender, CanExecuteRoutedEventArgs  canExecuteRoutedEventArgs)
		{
			// Opens the help topic registered under this F1 keyword.
			ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Project.Gcc.AddReferenceControl");
		}

		#region Fields
		
		/// <summary>
		/// Holds the interface to read/write references.
		/// </summary>
		private IReferenceManager _referenceManager = null;

		#endregion

		/// <summary>
		/// Constructor of the class.
		/// </summary>
		/// <param name="referenceManager">The service interface object.</param>
		public AddReferenceWindow(IReferenceManager referenceManager)
		{
			this.InitializeComponent();
			// Hidden at start. The tab click handlers show it only for the Browse tab.
			this.btnBrowse.Visibility = Visibility.Hidden;
			
			// Registered before loading so that the tab handlers can reach btnBrowse.
			this.AddReferenceControl.RegisterParent(this);
			this._referenceManager = referenceManager;
			UpdateReferenceNodeDataset();
		}

		#region Click handlers

		/// <summary>
		/// OK button click event handler.
		/// </summary>
		/// <param name="sender">Object from which the event is generated.</param>
		/// <param name="e">Stores the state information and event handler associated with the routed event.</param>
		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			// References are written before DialogResult is set, because setting it closes the
			// dialog. An exception here leaves the dialog open.
			PersistRefernceNodeData();
			this.DialogResult = true;
		}

		/// <summary>
		/// Browse button click event handler.
		/// </summary>
		/// <param name="sender">Object from which the event is generated.</param>
		/// <param name="e">Stores the state information and event handler associated with the routed event.</param>
		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "All Files (*.*)|*.*";
			openFileDialog.FilterIndex = 2;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = true;
			if (openFileDialog.ShowModal() == System.Windows.Forms.DialogResult.OK)
			{
				ObservableCollection<OtherLibViewModel> otherLibs = ((ReferenceViewModel)this.AddReferenceControl.DataContext).OtherLibs;
				
				foreach (string file in openFileDialog.FileNames)
				{
					// Each picked path is split into name and folder, e.g. "C:\libs\libfoo.a"
					// gives name "libfoo.a" and path "C:\libs".
					string fileName = Path.GetFileName(file);
					if (fileName != null)
					{
						// Entries are added checked. Picking the same file again adds a second
						// entry.
						otherLibs.Add(new OtherLibViewModel(new OtherLibDataSet(fileName, Path.GetDirectoryName(file), true)));
						// The empty-tab hint is hidden as soon as any file is added.
						this.AddReferenceControl.BrowseInfo.Visibility = Visibility.Hidden;
					}
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Updates the reference nodes dataset.
		/// </summary>
		private void UpdateReferenceNodeDataset()
		{
			ReferenceViewModel referenceViewModel = ((ReferenceViewModel)this.AddReferenceControl.DataContext);

			ItemCollection<ProjectLibViewModel> projectLibs = referenceViewModel.ProjectLibs;
			// Both collections stay open for update until the end of the method and are closed in
			// reverse order.
			projectLibs.BeginUpdate();
			IEnumerable<ProjectReference> availableProjectLibs = _referenceManager.GetAllAvailableProjectReferences();
			IEnumerable<ProjectReference> existingProjectLibs = _referenceManager.GetExistingProjectReferences();
			
			// Available references are listed unchecked, then the ones already in the project are
			// checked.
			ReferenceDataSource.LoadProjectLibs(ref projectLibs, availableProjectLibs, existingProjectLibs);

			// An empty list shows the info label instead of a blank tab.
			if (projectLibs.Count == 0)
			{
				this.AddReferenceControl.ProjsInfo.Visibility = Visibility.Visible;
			}
			
			ItemCollection<ToolChainLibViewModel> toolChainLibs = referenceViewModel.ToolChainLibs;
			toolChainLibs.BeginUpdate();
			IEnumerable<ToolchainLibrary> availableToolLibs = _referenceManager.GetAllAvailableToolchainLibraries();
			IEnumerable<ToolchainLibrary> existingToolLibs = _referenceManager.GetExistingToolchainLibraries();

			ReferenceDataSource.LoadToolChainLibs(ref toolChainLibs, availableToolLibs, existingToolLibs);
			
			if (toolChainLibs.Count == 0)
			{
				this.AddReferenceControl.ToolsInfo.Visibility = Visibility.Visible;
			}

			// Always show browse file info
			this.AddReferenceControl.BrowseInfo.Visibility = Visibility.Visible;

			toolChainLibs.EndUpdate();
			projectLibs.EndUpdate();
		}

		/// <summary>
		/// Persists user choice.
		/// </summary>
		private void PersistRefernceNodeData()
		{
			List<ProjectReference> addedProjectLibs = new List<ProjectReference>();
			List<ProjectReference> removedProjectLibs = new List<ProjectReference>();
			ReferenceViewModel referenceViewModel = ((ReferenceViewModel)this.AddReferenceControl.DataContext);

			// Existing references are read again here, so the diff is against the project as it
			// stands when OK is pressed.
			IEnumerable<ProjectReference> existingProjectLibs = _referenceManager.GetExistingProjectReferences();
			
			// Write project libray data
			ItemCollection<ProjectLibViewModel> projectLibs = referenceViewModel.ProjectLibs;
			ReferenceDataSource.WriteProjectLibs(ref projectLibs, ref addedProjectLibs, ref removedProjectLibs, existingProjectLibs);
			// Within each group, additions are applied before removals.
			this._referenceManager.PersistProjectReferenceNodes(addedProjectLibs);
			this._referenceManager.RemoveProjectReferenceNodes(removedProjectLibs);
			
			List<ToolchainLibrary> addedToolLibs = new List<ToolchainLibrary>();
			List<ToolchainLibrary> removedToolLibs = new List<ToolchainLibrary>();
			ItemCollection<ToolChainLibViewModel> toolChainLibs = referenceViewModel.ToolChainLibs;
			// This is read after the project reference changes have been applied.
			IEnumerable<ToolchainLibrary> existingToolLibs = _referenceManager.GetExistingToolchainLibraries();
			
			// Write toolchain library data
			ReferenceDataSource.WriteToolChainLibs(ref toolChainLibs, ref addedToolLibs, ref removedToolLibs, existingToolLibs);
			this._referenceManager.ModifyAssemblyReferences(addedToolLibs, LibraryAction.Add, true);
			this._referenceManager.ModifyAssemblyReferences(removedToolLibs, LibraryAction.Remove, true);
			
			ItemCollection<OtherLibViewModel> otherLibs = referenceViewModel.OtherLibs;
			List<ToolchainLibrary> otherLibsList = new List<ToolchainLibrary>();

			// Write other libray data
			ReferenceDataSource.WriteOtherLibs(ref otherLibs, ref otherLibsList);
			// Browsed files are only ever added. No removals are computed for them.
			this._referenceManager.ModifyAssemblyReferences(otherLibsList, LibraryAction.Add, true);
		}

		#endregion
	}
}
