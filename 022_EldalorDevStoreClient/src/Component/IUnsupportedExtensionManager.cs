using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionManager.UI;
using Microsoft.VisualStudio.ExtensionsExplorer;

namespace Eldalor.DevStore.Client.Component
{
    /// <summary>
    /// Provides access to an unsupported API.
    /// </summary>
    internal interface IUnsupportedExtensionManager
    {
        /// <summary>
        /// Gets or sets a value indicating whether visible.
        /// </summary>
        bool IsOnlineGalleryVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether visible.
        /// </summary>
        bool IsUpdatesVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether displayed.
        /// </summary>
        bool IsInstalledCategoriesVisible { get; set; }

        /// <summary>
        /// Occurs when the selected extensions provider has changed.
        /// </summary>
        event EventHandler<ValueEventArgs<IVsExtensionsProvider>> SelectedProviderChanged;

        /// <summary>
        /// Force a refresh so new extensions can immediately appear.
        /// </summary>
        void RefreshExtensionManagerWindowAndControl();

        /// <summary>
        /// Gets the extension manager window.
        /// </summary>
        ExtensionManagerWindow Window { get; }
    }

    /// <summary>
    /// Exposes an unsupported sort source.
    /// </summary>
    internal interface IVsSortDataDescriptorSource
    {
        /// <summary>
        /// Gets or sets a descriptor of the current sort criteria.
        /// </summary>
        ExpressionSortDescriptor CurrentSortDescriptor { get; set; }

        /// <summary>
        /// Gets the list of supported sort descriptors.
        /// </summary>
        IList<IVsSortDescriptor> SortDescriptors { get; }
    }

    /// <summary>
    /// The plural name mirrors the unsupported API it matches, so the naming rule is suppressed.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Matching unsupported API.")]
    internal enum MarketFilterKind
    {
        /// <summary>
        /// Member names and order mirror the unsupported API; keep them in step with it rather than
        /// reordering.
        /// </summary>
        All,
        Free,
        Paid,
        Category,
        Updates,
    }
}
