/*
 * Tree view drawn double-buffered to reduce flicker, with a CurrentNode slot that the progress
 * page sets and reads.
 */
using System.Windows.Forms;

namespace ProjectImporter.Core.UI
{
    class DoubleBufferedTreeView : TreeView
    {
        public TreeNode CurrentNode { get; set; }
        public DoubleBufferedTreeView()
            : base()
        {
            this.DoubleBuffered = true;
        }
    }
}
