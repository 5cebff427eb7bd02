/*
 * A TreeView whose containers at every depth are TreeListViewItem, so each row can report its
 * nesting depth through Level. Items that already are TreeListViewItem serve as their own
 * containers; any other item gets a new one.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView.CustomControls
{
    public class TreeListView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TreeListViewItem);
        }
    }

    public class TreeListViewItem : TreeViewItem
    {
        private int _level = -1;

        public int Level
        {
            get
            {
                // -1 means not yet computed. The depth is worked out on first read from the parent
                // container and then cached: top-level items, owned by the TreeListView rather
                // than an item, get 0, their children 1, and so on.
                if (_level == -1)
                {
                    TreeListViewItem parent =
                        ItemsControlFromItemContainer(this) as TreeListViewItem;
                    _level = (parent != null) ? parent.Level + 1 : 0;
                }
                return _level;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TreeListViewItem);
        }
    }
}
