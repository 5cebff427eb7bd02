/*
 * A plain tree node for the extensions explorer. It holds a name, a parent link, child nodes and
 * an extension list. The expanded and selected flags are stored and returned without any further
 * logic, and the node never reports itself as a search-results node.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.ExtensionsExplorer;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// this is the base for extensions tree
    /// </summary>
    public class BaseExtensionsTree : IVsExtensionsTreeNode
    {
        bool isExpanded;
        public bool IsExpanded { get => isExpanded; set => isExpanded = value; }
        public bool IsSearchResultsNode
        {
            get
            {
                return false;
            }
        }

        bool isSelected;
        public bool IsSelected { get => isSelected; set => isSelected = value; }

        string name;
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// An observable collection lets bound views see children as they are added or removed.
        /// </summary>
        IList<IVsExtensionsTreeNode> nodes = new System.Collections.ObjectModel.ObservableCollection<IVsExtensionsTreeNode>();
        public IList<IVsExtensionsTreeNode> Nodes
        {
            get
            {
                return nodes;
            }
        }

        IVsExtensionsTreeNode parent;
        public IVsExtensionsTreeNode Parent { get => parent; set => parent = value; }

        IList<IVsExtension> extensions = new System.Collections.ObjectModel.ObservableCollection<IVsExtension>();
        public System.Collections.IList Extensions
        {
            get
            {
                // ObservableCollection implements the non-generic IList, so this cast succeeds,
                // and callers get the live list, not a copy.
                return (System.Collections.IList)extensions;
            }
        }

        /// <summary>
        /// Only the parent link is set here; the node does not add itself to the parent's Nodes
        /// list.
        /// </summary>
        public BaseExtensionsTree(IVsExtensionsTreeNode parent, string name)
        {
            this.Parent = parent;
            this.Name = name;
        }
    }
}
