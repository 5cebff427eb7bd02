// Stand-in for the managed project framework (outside code, not served by any registry):
// file, dependent-file and folder nodes of the project tree.
using System;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class FileNode : HierarchyNode
    {
        public FileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_PhysicalFile; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_ITEMNODE; }
        }

        public virtual string FileName
        {
            get { return Caption; }
            set { SetEditLabel(value); }
        }

        /// <summary>Renames the file on disk and in the project file.</summary>
        public override int SetEditLabel(string label)
        {
            // This stub does not check the new name and does not rename an open document; the
            // framework's file node does both before it moves the file.
            if (string.IsNullOrEmpty(label) || string.Equals(label, Caption, StringComparison.Ordinal))
            {
                return VSConstants.S_OK;
            }
            string oldPath = Url;
            string newPath = Path.Combine(Path.GetDirectoryName(oldPath), label);
            if (File.Exists(oldPath))
            {
                File.Move(oldPath, newPath);
            }
            string include = ItemNode.GetMetadata(ProjectFileConstants.Include);
            int separator = include.LastIndexOfAny(new[] { '\\', '/' });
            ItemNode.Rename(separator < 0 ? label : include.Substring(0, separator + 1) + label);
            return VSConstants.S_OK;
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new FileNodeProperties(this);
        }

        protected virtual bool IsFileOnDisk(bool showMessage)
        {
            // showMessage is ignored here; the framework's node shows an error message when the
            // file is missing and showMessage is true.
            return File.Exists(Url);
        }

        protected virtual int AfterSaveItemAs(IntPtr docData, string newFilePath)
        {
            // Does nothing in this stub; the framework's node renames itself and its project item
            // to the new path after Save As.
            return VSConstants.S_OK;
        }

        protected internal override DocumentManager GetDocumentManager()
        {
            return new FileDocumentManager(this);
        }

        protected override void DoDefaultAction()
        {
            DocumentManager manager = GetDocumentManager();
            if (manager != null)
            {
                IVsWindowFrame frame;
                Guid view = Guid.Empty;
                manager.Open(false, false, ref view, IntPtr.Zero, out frame, WindowFrameShowAction.Show);
            }
        }

        /// <summary>Runs the custom tool of the file; files without one have nothing to run.</summary>
        public virtual void RunGenerator()
        {
        }
    }

    public class DependentFileNode : FileNode
    {
        public DependentFileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }
    }

    public class FolderNode : HierarchyNode
    {
        private string virtualPath;

        public FolderNode(ProjectNode root, string relativePath, ProjectElement element)
            : base(root, element)
        {
            virtualPath = relativePath;
        }

        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_PhysicalFolder; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_FOLDERNODE; }
        }

        public override int SortPriority
        {
            get { return 300; }
        }

        public override string Url
        {
            get
            {
                string path = (virtualPath ?? (ItemNode == null ? string.Empty : ItemNode.GetMetadata(ProjectFileConstants.Include))).ToFileSystemPath();
                if (ProjectMgr != null && !Path.IsPathRooted(path))
                {
                    path = Path.Combine(ProjectMgr.ProjectFolder, path);
                }
                return path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }
        }

        public override string Caption
        {
            get { return Path.GetFileName(Url.TrimEnd('\\', '/')); }
        }

        /// <summary>Renames the folder on disk and moves the items under it.</summary>
        public override int SetEditLabel(string label)
        {
            if (string.IsNullOrEmpty(label) || string.Equals(label, Caption, StringComparison.Ordinal))
            {
                return VSConstants.S_OK;
            }
            string oldUrl = Url.TrimEnd(Path.DirectorySeparatorChar);
            string newUrl = Path.Combine(Path.GetDirectoryName(oldUrl), label);
            if (Directory.Exists(oldUrl))
            {
                Directory.Move(oldUrl, newUrl);
            }
            string oldRel = (virtualPath ?? string.Empty).TrimEnd('\\', '/');
            string newRel = Path.Combine(Path.GetDirectoryName(oldRel) ?? string.Empty, label);
            RenameItems(this, oldRel, newRel);
            virtualPath = newRel;
            return VSConstants.S_OK;
        }

        private static void RenameItems(HierarchyNode node, string oldRel, string newRel)
        {
            for (HierarchyNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                if (child.ItemNode != null && !child.ItemNode.IsVirtual)
                {
                    string include = child.ItemNode.GetMetadata(ProjectFileConstants.Include);
                    if (include.StartsWith(oldRel, StringComparison.OrdinalIgnoreCase))
                    {
                        child.ItemNode.Rename(newRel + include.Substring(oldRel.Length));
                    }
                }
                FolderNode folder = child as FolderNode;
                if (folder != null && folder.virtualPath != null && folder.virtualPath.StartsWith(oldRel, StringComparison.OrdinalIgnoreCase))
                {
                    folder.virtualPath = newRel + folder.virtualPath.Substring(oldRel.Length);
                }
                RenameItems(child, oldRel, newRel);
            }
        }

        protected override void DeleteFromStorage(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
