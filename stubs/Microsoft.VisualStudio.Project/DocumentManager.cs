// Stand-in for the managed project framework (outside code, not served by any registry):
// opening the document of a file node in an editor.
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract class DocumentManager
    {
        private readonly HierarchyNode node;

        protected DocumentManager(HierarchyNode node)
        {
            this.node = node;
        }

        protected HierarchyNode Node
        {
            get { return node; }
        }

        public virtual int Open(bool newFile, bool openWith, ref Guid logicalView, IntPtr docDataExisting, out IVsWindowFrame windowFrame, WindowFrameShowAction windowFrameAction)
        {
            windowFrame = null;
            return VSConstants.E_NOTIMPL;
        }

        protected string GetFullPathForDocument()
        {
            return node.GetMkDocument();
        }
    }

    public class FileDocumentManager : DocumentManager
    {
        public FileDocumentManager(FileNode node)
            : base(node)
        {
        }

        public int Open(bool newFile, bool openWith, WindowFrameShowAction windowFrameAction)
        {
            Guid logicalView = Guid.Empty;
            IVsWindowFrame windowFrame;
            return Open(newFile, openWith, ref logicalView, IntPtr.Zero, out windowFrame, windowFrameAction);
        }

        /// <summary>Opens the file with the shell's editor of its type.</summary>
        public override int Open(bool newFile, bool openWith, ref Guid logicalView, IntPtr docDataExisting, out IVsWindowFrame windowFrame, WindowFrameShowAction windowFrameAction)
        {
            windowFrame = null;
            ServiceProvider site = Node.ProjectMgr == null ? null : Node.ProjectMgr.Site;
            if (site == null)
            {
                return VSConstants.E_FAIL;
            }
            IVsUIHierarchy hierarchy;
            uint itemId;
            // The newFile, openWith and docDataExisting arguments are ignored here, unlike the
            // framework, whose file document manager honours them when opening the editor.
            VsShellUtilities.OpenDocument(site, GetFullPathForDocument(), logicalView, out hierarchy, out itemId, out windowFrame);
            if (windowFrame != null && windowFrameAction == WindowFrameShowAction.Show)
            {
                return windowFrame.Show();
            }
            return VSConstants.S_OK;
        }
    }
}
