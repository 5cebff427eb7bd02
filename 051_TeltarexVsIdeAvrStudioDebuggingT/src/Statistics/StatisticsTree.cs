/*
 * Shows statistics rows as a tree inside a flat list. Each node knows its tree, its parent and its
 * children, and the list wraps each item in its own row. Rows are generated lazily, so a node to
 * focus waits in PendingFocusNode until its row is prepared.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics
{
    public interface IStatisticsDataPopulator
    {
        string ProjectBaseFolder { get; }
        List<StatisticsData> GetStatisticsDataList(ICoverageTracker coverageTracker);
    }

    /// <summary>
    /// A row of the statistics tree: its place in the tree and whether its children show.
    /// </summary>
    public class StatisticsTreeNode
    {
        /// <summary>
        /// Children starts empty, so a new node is not expandable until children are added.
        /// </summary>
        public StatisticsTreeNode(StatisticsTreeList tree, StatisticsTreeNode parent)
        {
            Tree = tree;
            Parent = parent;
            Children = new ObservableCollection<StatisticsTreeNode>();
        }

        public StatisticsTreeList Tree { get; private set; }
        public StatisticsTreeNode Parent { get; private set; }
        public ObservableCollection<StatisticsTreeNode> Children { get; private set; }
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Derived from the current child count on each read.
        /// </summary>
        public bool IsExpandable => Children.Count > 0;
    }

    /// <summary>
    /// The list that shows the statistics tree; a node whose row is not generated yet gets the focus when it is.
    /// </summary>
    public class StatisticsTreeList : ListView
    {
        public StatisticsTreeNode PendingFocusNode { get; set; }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new StatisticsTreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are rows are used as they are, and every other item gets a new
            // row from GetContainerForItemOverride.
            return item is StatisticsTreeListItem;
        }

        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var listItem = (StatisticsTreeListItem)element;
            listItem.Node = item as StatisticsTreeNode;
            if (listItem.Node != null && listItem.Node == PendingFocusNode)
            {
                // Cleared before focusing, so the request is used once even if the row is prepared
                // again later.
                PendingFocusNode = null;
                listItem.Focus();
            }
        }
    }
}
