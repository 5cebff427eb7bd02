using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics
{
    /// <summary>
    ///     Tree Item for the list view. Extended from ListViewItem and implements the INotifyPropertyChanged interface.
    /// </summary>
    public class StatisticsTreeListItem : ListViewItem, INotifyPropertyChanged
    {
        /// <summary>
        ///     Reference to the current node.
        /// </summary>
        private StatisticsTreeNode _node;

        /// <summary>
        ///     Property to get the node object.
        /// </summary>
        public StatisticsTreeNode Node
        {
            get
            {
                return this._node;
            }

            // Notifies bindings in the item's template that the node was replaced.
            internal set
            {
                this._node = value;
                this.OnPropertyChanged("Node");
            }
        }

        /// <summary>
        /// Called before the KeyDown event occurs.
        /// </summary>
        /// <param name="e">
        ///     The data for the event.
        /// </param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Without a node, every key falls through to ListViewItem's own handling.
            if (this.Node != null)
            {
                switch (e.Key)
                {
                    // The first press expands and keeps focus on the node; a press on an expanded
                    // node moves focus to its first child.
                    case Key.Right:
                        e.Handled = true;
                        if (!this.Node.IsExpanded)
                        {
                            this.Node.IsExpanded = true;
                            // Expanding may change the item containers, so focus is set again
                            // through ChangeFocus.
                            this.ChangeFocus(this.Node);
                        }
                        else
                        {
                            // An expanded node with no children does nothing, but the key still
                            // counts as handled.
                            if (this.Node.Children.Count > 0)
                            {
                                this.ChangeFocus(this.Node.Children[0]);
                            }
                        }
                        break;
                    case Key.Left:
                        e.Handled = true;
                        // Left on a collapsed or non-expandable node moves focus to the parent
                        // instead.
                        if (this.Node.IsExpanded && this.Node.IsExpandable)
                        {
                            this.Node.IsExpanded = false;
                            this.ChangeFocus(this.Node);
                        }
                        else
                        {
                            this.ChangeFocus(this.Node.Parent);
                        }
                        break;
                    // Numeric-keypad minus and plus collapse or expand whatever the current state,
                    // and never move focus to another node.
                    case Key.Subtract:
                        e.Handled = true;
                        this.Node.IsExpanded = false;
                        this.ChangeFocus(this.Node);
                        break;
                    case Key.Add:
                        e.Handled = true;
                        this.Node.IsExpanded = true;
                        this.ChangeFocus(this.Node);
                        break;
                }
            }

            // Keys handled above do not reach the base class, so ListView's own arrow navigation
            // does not also move the selection.
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Sets focus to the specified item.
        /// </summary>
        /// <param name="node">
        ///     The selected item. 
        /// </param>
        private void ChangeFocus(StatisticsTreeNode node)
        {
            StatisticsTreeList tree = node.Tree;
            if (tree != null)
            {
                // ContainerFromItem returns null when no container exists for the node yet; the
                // node is then kept in PendingFocusNode.
                StatisticsTreeListItem tviNode = tree.ItemContainerGenerator.ContainerFromItem(node) as StatisticsTreeListItem;
                if (tviNode != null)
                    tviNode.Focus();
                else
                    tree.PendingFocusNode = node;
            }
        }

        /// <summary>
        ///     Event delegate for the PropertyChanged Event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event delegate for the PropertyChanged Event.
        /// </summary>
        /// <param name="name">
        ///     The Name.
        /// </param>
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
