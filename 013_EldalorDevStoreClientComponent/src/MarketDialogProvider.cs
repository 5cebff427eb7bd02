/*
 * Adds a custom page to the Visual Studio Extension Manager dialog that shows marketplace products
 * as a tree of nodes. The constructor resolves its services through the dev environment's service
 * locator, marks the client as open until the window closes, and turns off the built-in gallery,
 * updates and installed-category panes. The tree is built on the first read of ExtensionsTree: an
 * offline node when the network is down, otherwise an "all" node and an updates node, with
 * category nodes loaded on a background task and added on the UI thread. Search adds a temporary
 * node, which is removed when the terms change or another node becomes selected. When
 * authentication changes, the tree is walked and Update is called on every item that supports it.
 */
using Eldalor.DevStore.Client.Properties;
using Eldalor.DevStore.Domain;
using Clide;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.IdentityModel.Claims;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionsExplorer;

namespace Eldalor.DevStore.Client.Component
{
	/// <summary>
	/// The entry point that will launch our custom UI anytime the Extension Manager 
	/// is launched.  Your UI will always be launched after the built-in UI.
	/// </summary>
	[Export(typeof(IVsExtensionManagerDialogProvider))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal class MarketDialogProvider : IVsExtensionManagerDialogProvider, IVsExtensionsProvider, IVsSortDataDescriptorSource
	{
		private static readonly Type[] referenceKeeper = new Type[]
		{
			typeof(Microsoft.Expression.Interactivity.Core.CallMethodAction),			
			typeof(System.Windows.Interactivity.EventTrigger),
			typeof(System.Windows.Controls.Rating)
		};

		/// <summary>
		/// Relative URI of the XAML resource dictionary. GetDataTemplate loads it the first time a
		/// template is requested.
		/// </summary>
		private static readonly Uri TemplateUri = new Uri("Eldalor.DevStore.Client;component/ExtensionManager/MarketDialogTemplates.xaml", UriKind.Relative);
		private IDevEnv devEnv;

		/// <summary>
		/// Static list shared by every instance. Each entry pairs a localized label with a Product
		/// key selector and a direction. Name and author can be sorted both ways; score, date and
		/// download count sort descending only.
		/// </summary>
		private static readonly IList<IVsSortDescriptor> sortDescriptors = new IVsSortDescriptor[]
			{
				new ExpressionSortDescriptor<Product,double>(Resources.MarketDialogProvider_SortByHighestRanked, x => x.Score, ListSortDirection.Descending),
				new ExpressionSortDescriptor<Product,DateTimeOffset>(Resources.MarketDialogProvider_SortByRecentlyAdded, x => x.UpdatedDate, ListSortDirection.Descending),
				new ExpressionSortDescriptor<Product,int>(Resources.MarketDialogProvider_SortByMostDownloads, x => x.DownloadCount, ListSortDirection.Descending),
				new ExpressionSortDescriptor<Product,string>(Resources.MarketDialogProvider_SortByNameAscending, x => x.Name, ListSortDirection.Ascending),
				new ExpressionSortDescriptor<Product,string>(Resources.MarketDialogProvider_SortByNameDescending, x => x.Name, ListSortDirection.Descending),
				new ExpressionSortDescriptor<Product,string>(Resources.MarketDialogProvider_SortByAuthorAscending, x => x.Author, ListSortDirection.Ascending),
				new ExpressionSortDescriptor<Product,string>(Resources.MarketDialogProvider_SortByAuthorDescending, x => x.Author, ListSortDirection.Descending)
			};

		private ResourceDictionary templates;

		/// <summary>
		/// The constructor uses ExtensionManager, Client and AuthenticationStatus right after
		/// ResolveDependencies, with no null checks, so that call is expected to fill them.
		/// </summary>
		[WithType(typeof(SVsExtensionManager))] private IVsExtensionManager ExtensionManager { get; set; }
		private IResourceStatus Network { get; set; }
		private IAuthenticationService Authentication { get; set; }
		private IDevStoreClient Client { get; set; }
		public IUIThread UIThread { get; set; }

		private IVsExtensionsTreeNode rootNode;
		private IVsExtensionsTreeNode searchNode;
		private string searchTerms;

		private IUnsupportedExtensionManager unsupportedExtensionManager;
		private IAuthenticationStatus authenticationStatus;
		private IAuthenticationStatus AuthenticationStatus { get; set; }

		public MarketDialogProvider()
		{
			devEnv = DevEnv.Get(new Guid("a288cb22-2628-41ae-919e-e3415dc55383"));

			// Network is created here rather than resolved. It is refreshed so that IsOnline has a
			// value before the tree is first loaded.
			Network = new NetworkStatus();
			Network.Refresh();

			// Must run before the lines below, which dereference the resolved Client,
			// ExtensionManager and AuthenticationStatus.
			devEnv.ServiceLocator.ResolveDependencies(this);

			// Set to true while the dialog is open; Window_Closed sets it back to false.
			Client.EMIsOpen = true;

			unsupportedExtensionManager = ExtensionManager.Unsupported();
			unsupportedExtensionManager.SelectedProviderChanged += OnProviderChanged;
			unsupportedExtensionManager.IsOnlineGalleryVisible = false;
			unsupportedExtensionManager.IsUpdatesVisible = false;
			unsupportedExtensionManager.IsInstalledCategoriesVisible = false;
			((Window)unsupportedExtensionManager.Window).Closed += Window_Closed;

			// Each new identity starts a background refresh of the product items in the current
			// tree.
			AuthenticationStatus.AuthenticationChanged.Subscribe(identity => OnAuthenticationChanged(identity));
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			Client.EMIsOpen = false;
		}
		
		private void OnAuthenticationChanged(IClaimsIdentity identity)
		{
			// Runs on a task so the caller is not blocked. The lambda reads rootNode when it runs,
			// which may be null by then; UpdateNode ignores null.
			Task.Factory.StartNew(() => UpdateNode(rootNode));
		}

		/// <summary>
		/// Depth-first: updates the node's own items, then recurses into each child node. Null
		/// collections are skipped.
		/// </summary>
		private void UpdateNode(IVsExtensionsTreeNode node)
		{
			if (node != null)
			{
				if (node.Extensions != null)
					foreach (var item in node.Extensions)
					{
						var product = item as ISupportUpdate;
						if (product != null)
							product.Update();
					}

				if (node.Nodes != null)
					foreach (IVsExtensionsTreeNode item in node.Nodes)
						UpdateNode(item);
			}
		}

		private void OnProviderChanged(object sender, ValueEventArgs<IVsExtensionsProvider> e)
		{
			// Switching to another provider page discards the tree, so the next ExtensionsTree
			// read rebuilds it with the current network state.
			if (e.Value != this)
				rootNode = null;
		}

		#region IVsExtensionsProvider members

		public object DetailViewDataTemplate
		{
			get { return GetDataTemplate("MarketDetailDataTemplate"); }
		}

		public object MediumIconDataTemplate
		{
			get { return GetDataTemplate("MarketTileDataTemplate"); }
		}

		public object SmallIconDataTemplate
		{
			get { return null; }
		}

		public object LargeIconDataTemplate
		{
			get { return null; }
		}

		public string Name
		{
			get
			{
				// Every read of Name also refreshes the dialog window.
				unsupportedExtensionManager.RefreshExtensionManagerWindowAndControl();
				return "Available Downloads";
			}
		}

		public float SortOrder
		{
			get { return 1000; }
		}

		public IVsExtensionsTreeNode ExtensionsTree
		{
			get
			{
				if (rootNode == null)
				{
					// The root has no parent and an empty name; LoadNodes fills in its children.
					rootNode = new BaseExtensionsTree(null, string.Empty);
					LoadNodes();
				}

				return rootNode;
			}
		}

		#endregion

		/// <summary>
		/// It is assumed that this search method will be called each time the user types a key
		///into the Search Box.  As such, it will update the results for each keypress entered.
		///</summary>
		public IVsExtensionsTreeNode Search(string searchTerms)
		{
			// First, determine if this is a new search or string or a continuation 
			// of the previous search string.  
			if (searchNode != null && this.searchTerms == searchTerms)
			{
				// Just return back the node that we've already created.  
				// Nothing has changed.
				return searchNode;
			}

			// Since the search string has changed, remove the previous node...
			if (searchNode != null)
			{
				// Assumes rootNode exists, because the search node is always added under it.
				rootNode.Nodes.Remove(searchNode);
				searchNode = null;
			}

			// and create a new node if the search string is not empty...
			if (!string.IsNullOrEmpty(searchTerms))
			{
				// Selected on creation so that its results appear straight away.
				searchNode = new SearchTreeNode(rootNode, this, searchTerms) { IsSelected = true };
				devEnv.ServiceLocator.ResolveDependencies(searchNode);

				this.searchTerms = searchTerms;
				// Uses ExtensionsTree rather than rootNode, so the tree is built first if it does
				// not exist yet. For example, typing "ab" then "abc" replaces the "ab" node,
				// repeating "abc" returns the same node, and clearing the box removes the node and
				// returns null.
				ExtensionsTree.Nodes.Add(searchNode);
			}

			// and then return this new node
			return searchNode;
		}

		public ExpressionSortDescriptor CurrentSortDescriptor { get; set; }

		public IList<IVsSortDescriptor> SortDescriptors
		{
			get { return sortDescriptors; }
		}

		/// <summary>
		/// The dictionary is loaded once and cached. An unknown key gives null, which the SmallIcon
		/// and LargeIcon properties also return.
		/// </summary>
		object GetDataTemplate(string key)
		{
			if (templates == null)
				templates = new ResourceDictionary { Source = TemplateUri };

			if (!templates.Contains(key))
				return null;

			return templates[key];
		}

		void LoadNodes()
		{
			IVsExtensionsTreeNode node;
			
			// check if user is offline and return an offline node if so
			if (!Network.IsOnline)
				node = new OfflineTreeNode(rootNode, ReloadNodes);
			else
			{
				// otherwise return the main/all node.
				node = new MarketTreeNode(rootNode, this, MarketFilterKind.All, Resources.MarketDialogProvider_AllCategoriesLabel);
				
				((MarketTreeNode)node).PropertyChanged += OnSelectedNodeChanged;
			}
			
			// Dependencies are resolved before the node is selected and added to the tree.
			devEnv.ServiceLocator.ResolveDependencies(node);
			
			node.IsSelected = true;
			
			rootNode.Nodes.Add(node);

			if (Network.IsOnline)
			{
				// The updates node is added synchronously. Category loading follows on a task, and
				// ShowCount runs only after all categories are added. Any exception is swallowed.
				var updatesNode = AddMarketNode(MarketFilterKind.Updates, "Updates");
				
				Task.Factory.StartNew(() =>
				{
					try
					{
						// The cast relies on node having been created in the online branch above.
						LoadCategoryNodes((MarketTreeNode)node);
						updatesNode.ShowCount();
					}
					catch { }
				});
			}
		}

		void LoadCategoryNodes(MarketTreeNode node)
		{
			try
			{
				// Categories are added in name order. If an exception occurs, the categories
				// already added stay in the tree.
				var categories = Client.GetCategories().OrderBy(c => c.Name);
				foreach (var category in categories)
				{
					AddCategoryNode(node, category);
				}
			}
			catch { }
		}

		void AddCategoryNode(MarketTreeNode parentNode, Category category)
		{
			// The node is created on the background thread. Resolving it, assigning its Category
			// and inserting it into the parent's Nodes are passed to the UI thread.
			var categoryNode = new MarketTreeNode(parentNode, this, MarketFilterKind.Category, category.Name);
			
			UIThread.Invoke(() => {				
				devEnv.ServiceLocator.ResolveDependencies(categoryNode);
				categoryNode.Category = category;
				parentNode.Nodes.Add(categoryNode);
			});
			
			// Subcategories are added recursively, each level sorted by name.
			foreach (var item in category.ClientSubCategories.OrderBy(c => c.Name))
			{
				AddCategoryNode(categoryNode, item);
			}
		}

		MarketTreeNode AddMarketNode(MarketFilterKind filterKind, string categoryName)
		{
			var node = new MarketTreeNode(rootNode, this, filterKind, categoryName);
			
			devEnv.ServiceLocator.ResolveDependencies(node);

			// Hooked like the main node, so selecting this node closes an active search.
			node.PropertyChanged += OnSelectedNodeChanged;
			rootNode.Nodes.Add(node);

			return node;
		}

		/// <summary>
		/// Callback given to the offline node: clears the root and runs the whole load again.
		/// </summary>
		void ReloadNodes()
		{
			rootNode.Nodes.Clear();
			LoadNodes();
		}

		void OnSelectedNodeChanged(object sender, PropertyChangedEventArgs e)
		{
			var node = sender as IVsExtensionsTreeNode;

			// Removes the search node when a different node becomes selected.
			if (IsSearchActive() && IsSelectionChanged(node, e.PropertyName))
			{
				rootNode.Nodes.Remove(searchNode);
				searchNode = null;
			}
		}

		bool IsSearchActive()
		{
			return searchNode != null;
		}

		bool IsSelectionChanged(IVsExtensionsTreeNode node, string changedProperty)
		{
			if (node != null)
			{
				// Returns true only when IsSelected changed to true on a node other than the
				// search node. Selecting the search node itself, or deselecting any node, returns
				// false.
				if (changedProperty == Reflect<IVsExtensionsTreeNode>.GetPropertyName(x => x.IsSelected))
					return node.IsSelected && node != searchNode;
			}

			return false;
		}

		static ExportProvider GetGlobalExportProviderOrThrow(IServiceProvider provider)
		{
			// GetService already throws when the service is missing, so the exception below is a
			// second check.
			var componentModel = GetService<SComponentModel, IComponentModel>(provider);
			if (componentModel == null)
				throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "Service '{0}' is required.", typeof(ExportProvider)));

			return componentModel.DefaultExportProvider;
		}
		public static TService GetService<TRegistration, TService>(IServiceProvider provider)
		{
			// A non-null result of the wrong type makes this cast throw InvalidCastException. A
			// null result falls through to the InvalidOperationException that names the
			// registration type.
			var result = (TService)provider.GetService(typeof(TRegistration));

			if (result == null)
				throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "Required service '{0}' not found.", typeof(TRegistration)));

			return result;
		}

		public object HeaderContent
		{
			get { return null; }
		}

		public object ItemContainerStyle
		{
			get { return null; }
		}

		/// <summary>
		/// The product list is always visible and allows one selection at a time.
		/// </summary>
		public bool ListMultiSelect
		{
			get { return false; }
		}

		public bool ListVisibility
		{
			get { return true; }
		}

		public object View
		{
			get { return null; }
		}
	}
}
