/*
 * Holds the three library collections shown by the dialog and a search text that filters all three
 * at once. Setting SearchText raises a property change. The OnPropertyChanged override reacts to
 * that name by installing or clearing a filter on the default collection view of each list.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;

using Teltarex.VsIde.AvrStudio.Utils.Collections;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.ViewModel
{
	/// <summary>
	/// ViewModel for the Addreference tabs.
	/// </summary>
	internal class ReferenceViewModel : ObservableObject
	{
		private ItemCollection<ToolChainLibViewModel> _toolchainlibs = new ItemCollection<ToolChainLibViewModel>();
		private ItemCollection<ProjectLibViewModel> _projectlibs = new ItemCollection<ProjectLibViewModel>();
		private ItemCollection<OtherLibViewModel> _otherlibs = new ItemCollection<OtherLibViewModel>();
		/// <summary>
		/// Starts empty, which leaves all lists unfiltered.
		/// </summary>
		private string _searchText = String.Empty;

		#region Constructors
		public ReferenceViewModel()
		{
		}
		#endregion

		#region properties

		/// <summary>
		/// Replacing a collection does not carry over a filter set on the old one's view; a filter
		/// is installed again only on the next SearchText change.
		/// </summary>
		public ItemCollection<ToolChainLibViewModel> ToolChainLibs
		{
			get { return this._toolchainlibs; }
			set { this._toolchainlibs = value; }
		}

		public ItemCollection<ProjectLibViewModel> ProjectLibs
		{
			get { return this._projectlibs; }
			set { this._projectlibs = value; }
		}

		public ItemCollection<OtherLibViewModel> OtherLibs
		{
			get { return this._otherlibs; }
			set { this._otherlibs = value; }
		}

		public string SearchText
		{
			get { return this._searchText; }
			set 
			{
				this._searchText = value;
				this.RaisePropertyChanged("SearchText");
			}
		}

		#endregion

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("SearchText"))
			{
				// GetDefaultView returns the view that WPF bindings use for that collection, so
				// setting Filter here changes what the bound lists show.
				ICollectionView projectLibrariesView = CollectionViewSource.GetDefaultView(this.ProjectLibs);
				ICollectionView toolchainLibrariesView = CollectionViewSource.GetDefaultView(this.ToolChainLibs);
				ICollectionView otherLibrariesView = CollectionViewSource.GetDefaultView(this.OtherLibs);
				
				if (!String.IsNullOrEmpty(this.SearchText))
				{
					// String.Contains is ordinal and case-sensitive, so search text "lib" keeps
					// "libm" but hides "LibM".
					projectLibrariesView.Filter = item => (item as ProjectLibViewModel).LibName.Contains(this.SearchText);
					toolchainLibrariesView.Filter = item => (item as ToolChainLibViewModel).LibName.Contains(this.SearchText);
					otherLibrariesView.Filter = item => (item as OtherLibViewModel).LibName.Contains(this.SearchText);
				}
				else
				{
					// A null filter shows every item again.
					projectLibrariesView.Filter = null;
					toolchainLibrariesView.Filter = null;
					otherLibrariesView.Filter = null;
				}
			}
		}
	}
}
