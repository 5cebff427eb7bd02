// Stand-in for the shell's extensions explorer contracts (outside code, not served by any registry):
// the provider pages, tree nodes, entries, sorting, paging and the progress and message panes that
// the extension manager dialog shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Microsoft.VisualStudio.ExtensionsExplorer
{
    /// <summary>A page of the extension manager dialog.</summary>
    public interface IVsExtensionsProvider
    {
        string Name { get; }
        float SortOrder { get; }
        IVsExtensionsTreeNode ExtensionsTree { get; }
        IVsExtensionsTreeNode Search(string searchTerms);
        object DetailViewDataTemplate { get; }
        object MediumIconDataTemplate { get; }
        object SmallIconDataTemplate { get; }
        object LargeIconDataTemplate { get; }
        object HeaderContent { get; }
        object ItemContainerStyle { get; }
        bool ListMultiSelect { get; }
        bool ListVisibility { get; }
        object View { get; }
    }

    public interface IVsExtensionsTreeNode
    {
        string Name { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        bool IsSearchResultsNode { get; }
        IVsExtensionsTreeNode Parent { get; }
        IList<IVsExtensionsTreeNode> Nodes { get; }
        /// <summary>The entries (<see cref="IVsExtension"/>) shown for the node.</summary>
        IList Extensions { get; }
    }

    public interface IVsExtension
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        float Priority { get; }
        bool IsSelected { get; set; }
        BitmapSource MediumThumbnailImage { get; }
        BitmapSource PreviewImage { get; }
        BitmapSource SmallThumbnailImage { get; }
    }

    public interface IVsSortDescriptor
    {
        string Name { get; }
    }

    /// <summary>A node whose entries can be sorted.</summary>
    public interface IVsSortDataSource
    {
        IList<IVsSortDescriptor> GetSortDescriptors();

        /// <summary>False when the node does not take the descriptor.</summary>
        bool SortSelectionChanged(IVsSortDescriptor selectedDescriptor);
    }

    /// <summary>A node whose entries come in pages.</summary>
    public interface IVsPageDataSource
    {
        int CurrentPage { get; }
        int TotalPages { get; }
        event EventHandler<EventArgs> PageDataChanged;
    }

    public interface IVsProgressPane
    {
        /// <summary>Shows the pane; false when it can't be shown.</summary>
        bool Show(object cancelContext, bool cancellable);
        void SetMessageThreadSafe(string message);
        void SetProgressThreadSafe(double progress);
        bool IsIndeterminate { get; set; }
        void Close();
    }

    public interface IVsProgressPaneConsumer
    {
        void SetProgressPane(IVsProgressPane progressPane);
    }

    public interface IVsMessagePane
    {
        /// <summary>Sets the message and a link whose click calls <paramref name="linkHandler"/>.</summary>
        void SetMessageThreadSafe(string message, string linkText, RoutedEventHandler linkHandler);
        void Show();
    }

    public interface IVsMessagePaneConsumer
    {
        void SetMessagePane(IVsMessagePane messagePane);
    }
}
