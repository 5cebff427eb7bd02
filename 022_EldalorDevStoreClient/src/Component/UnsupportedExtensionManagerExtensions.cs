namespace Eldalor.DevStore.Client.Component {
	using Microsoft.VisualStudio.ExtensionManager;
	using Microsoft.VisualStudio.ExtensionManager.UI;
	using Microsoft.VisualStudio.ExtensionsExplorer;
	using Microsoft.VisualStudio.ExtensionsExplorer.UI;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;

	/// <summary>
	/// Extension methods for the <see cref="IVsExtensionManager"/>, providing
	/// <see cref="UnsupportedExtensionManager"/> capabilities.
	/// </summary>
	internal static class UnsupportedExtensionManagerExtensions {
        internal static Func<IUnsupportedExtensionManager> UnsupportedExtensionManagerFactory;
        /// <summary>
		/// Returns an extension manager interface
		/// with unsupported capabilities to retrieve the UI.
		/// </summary>
		/// <param name="extensionManager">The extension manager.</param>
		/// <returns>IUnsupportedExtensionManager.</returns>
		public static IUnsupportedExtensionManager Unsupported(this IVsExtensionManager extensionManager) {
			// Creates a new wrapper and rebinds to the dialog on every call, so state such as the
			// visibility flags is not shared between calls.
			return new UnsupportedExtensionManager(extensionManager);
		}

		/// <summary>
		/// Provides unsupported capabilities on top of the <see cref="IVsExtensionManager" />.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Acceptable")]
		private class UnsupportedExtensionManager : IUnsupportedExtensionManager {
			#region Fields

			private ExtensionManagerWindow managerWindow;
			private IVsExtensionManager extensionManager;
			private dynamic explorerControl;
            private bool isOnlineGalleryVisible;
            private bool isUpdatesVisible;
            private bool isInstalledCategoriesVisible;

            #endregion Fields

            #region Constructor(s)

            /// <summary>
            /// Initializes a new instance of the <see cref="UnsupportedExtensionManager"/> class.
            /// </summary>
            /// <param name="extensionManager">The extension manager.</param>
            public UnsupportedExtensionManager(IVsExtensionManager extensionManager) {
				// Everything is visible by default. Callers must set these flags to false before
				// the providers' Loaded event for the hiding to take effect.
				this.IsOnlineGalleryVisible = true;
				this.IsUpdatesVisible = true;
				this.IsInstalledCategoriesVisible = true;
				this.extensionManager = extensionManager;

				// Application.Current is null outside the IDE. Skipping the lookup there leaves
				// the window and control null.
				if (Application.Current != null) { // null if NOT hosted in DevStudio (ie, unit testing)
					this.RefreshExtensionManagerWindowAndControl();
				}
			}

			#endregion Constructor(s)

			#region IUnsupportedExtensionManager Members

			/// <summary>
			/// Gets the extension manager window.
			/// </summary>
			/// <value>The window.</value>
			public ExtensionManagerWindow Window {
				get { return this.managerWindow; }
			}

			/// <summary>
			/// Occurs when the selected provider gets changed.
			/// </summary>
			/// <value>The <see cref="EventHandler{ValueEventArgs}"/> instance containing the event data.</value>
			public event EventHandler<ValueEventArgs<IVsExtensionsProvider>> SelectedProviderChanged = (sender, args) => { };

			/// <summary>
			/// Hooks the provider selection changed event.
			/// </summary>
			private void HookProviderSelectionChanged() {
				var providerCombo =
					LogicalTreeHelper.FindLogicalNode(this.managerWindow, "m_Providers") as Selector;

				if (providerCombo != null) {
					providerCombo.SelectionChanged += this.OnProviderSelectionChanged;
					providerCombo.Loaded += this.OnProvidersLoaded;
				}
			}

			/// <summary>
			/// Called when providers are loaded.
			/// </summary>
			/// <param name="sender">The sender.</param>
			/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
			private void OnProvidersLoaded(object sender, RoutedEventArgs e) {
				// The flags are read when the providers load, not when they are set, so changing
				// them afterwards has no effect until the next load.
				if (!this.IsOnlineGalleryVisible) {
					this.HideProvider("Microsoft.VisualStudio.ExtensionManager.UI.OnlineVsExtensionsProvider");
				}

				if (!this.IsUpdatesVisible) {
					this.HideProvider("Microsoft.VisualStudio.ExtensionManager.UI.UpdateVsExtensionsProvider");
				}

				if (!this.IsInstalledCategoriesVisible) {
					this.HideInstalledCategories();
				}

				// Runs after the hiding steps, so the store tab is selected even when the online
				// and updates providers are collapsed.
				this.SetStoreAsDefaultTab();
			}

			/// <summary>
			/// Sets the store dialog as the default tab.
			/// </summary>
			private void SetStoreAsDefaultTab() {
				// Matched by full type name rather than by type, so this only finds the store
				// provider when that exact class is loaded; if it is absent, the current selection
				// is left alone.
				var provider = ((VSExtensionsExplorerCtl)this.explorerControl).Providers.FirstOrDefault(x => ((object)x).GetType().FullName == "Eldalor.DevStore.Client.ExtensionManager.MarketDialogProvider");

				if (provider != null) { ((VSExtensionsExplorerCtl)this.explorerControl).SelectedProvider = provider; }
			}

			/// <summary>
			/// Hides the specific provider by class name.
			/// </summary>
			/// <param name="name">The name of the provider.</param>
			private void HideProvider(string name) {
				// The match is case-insensitive on the full type name of each list item's data
				// context. Only the first match is collapsed. Collapsing hides the entry but keeps
				// the provider in the control's list.
				var item = this.FindChildren<ListViewItem>((DependencyObject)this.explorerControl).FirstOrDefault(item1 => item1.DataContext != null && item1.DataContext.GetType().FullName.ToLower() == name.ToLower());

				if (item != null) { item.Visibility = Visibility.Collapsed; }
			}

			/// <summary>
			/// Hides the installed categories.
			/// </summary>
			private void HideInstalledCategories() {
				try {
					var categories = this.FindChildren<TreeView>((DependencyObject)this.explorerControl).FirstOrDefault(item => item.Name == "m_Categories");

					// Keeps the "All" node and removes every other top-level node. A missing tree
					// throws a null reference, which the empty catch below swallows, so the dialog
					// is then left unchanged.
					var installedNodes = categories.Items.OfType<IVsExtensionsTreeNode>().Where(node => node.Name != "All").ToList();

					// The nodes are copied into a list first, because removing nodes from the
					// parent while enumerating the live collection would invalidate the
					// enumeration.
					foreach (var node in installedNodes) { node.Parent.Nodes.Remove(node); }
				} catch { }
			}

			/// <summary>
			/// Gets or sets a value indicating whether the online gallery is visible.
			/// </summary>
			/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
			public bool IsOnlineGalleryVisible {
                get { return this.isOnlineGalleryVisible; }
                set { this.isOnlineGalleryVisible = value; }
            }

			/// <summary>
			/// Gets or sets a value indicating whether the updates gallery is visible.
			/// </summary>
			/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
			public bool IsUpdatesVisible {
                get { return this.isUpdatesVisible; }
                set { this.isUpdatesVisible = value; }
            }

			/// <summary>
			/// Gets or sets a value indicating whether the installed categories are visible.
			/// </summary>
			/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
			public bool IsInstalledCategoriesVisible {
                get { return this.isInstalledCategoriesVisible; }
                set { this.isInstalledCategoriesVisible = value; }
            }

            #endregion IUnsupportedExtensionManager Members

            #region Helpers

            /// <summary>
            /// Finds the children of the specified type.
            /// </summary>
            /// <typeparam name="T">The type of child element to find.</typeparam>
            /// <param name="obj">The object element.</param>
            /// <returns>The child element.</returns>
            [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Acceptable")]
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Windows.Media.VisualTreeHelper.GetChild(System.Windows.DependencyObject,System.Int32)", Justification = "Dispose does nothing on VisualTreeHelper.GetChild(System.Windows.DependencyObject,System.Int32).")]
            private IEnumerable<T> FindChildren<T>(DependencyObject obj) where T : DependencyObject {
				// Walks the visual tree depth-first and lazily, yielding a match before its
				// descendants. It only sees elements that have been realised, so it is called
				// after Loaded.
				var childrenCount = VisualTreeHelper.GetChildrenCount(obj);
				for (var i = 0; i < childrenCount; i += 1) {
					var child = VisualTreeHelper.GetChild(obj, i);

					if (child is T) { yield return (T)child; }

					foreach (var item in this.FindChildren<T>(child)) { yield return item; }
				}
			}

			#endregion Helpers

			#region Events

			/// <summary>
			/// Called when the provider selection changes.
			/// </summary>
			/// <param name="sender">The sender.</param>
			/// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
			private void OnProviderSelectionChanged(object sender, SelectionChangedEventArgs e) {
				// The selected provider is read from the explorer control, not from the event
				// args. Both are dynamic, so a wrong type fails at run time.
				this.SelectedProviderChanged(sender, ValueEventArgs.Create((IVsExtensionsProvider)this.explorerControl.SelectedProvider));
			}

			/// <summary>
			/// Refreshes the extension manager window.
			/// </summary>
			public void RefreshExtensionManagerWindowAndControl() {
				var window = Application.Current.Windows.OfType<ExtensionManagerWindow>().FirstOrDefault();
				// Rebinds only when no window is held yet or a different dialog instance is open.
				// If no dialog is open, the window and control become null, and the hooks below
				// are skipped.
				if (this.managerWindow == null || window != this.Window) {
					this.managerWindow = window;
					this.explorerControl = window == null ? null : LogicalTreeHelper.FindLogicalNode(this.managerWindow, "explorer");
					// Every rebind adds new handlers to the new window's combo box. The old
					// window's handlers are never removed.
					if (window != null) { this.HookProviderSelectionChanged(); }
				}
			}

            #endregion
        }
    }
}
