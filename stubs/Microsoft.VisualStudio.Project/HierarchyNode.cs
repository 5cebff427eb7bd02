// Stand-in for the managed project framework (outside code, not served by any registry):
// HierarchyNode, the base of every node of the project tree (files, folders, references, the project).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public enum DependentFileNodeSortPriority
    {
        DependentVirtualFolder = 350
    }

    public enum IconIndex
    {
        CompileCandidate = 8
    }

    public abstract partial class HierarchyNode : IVsUIHierarchy, IDisposable
    {
        private const int DefaultSortOrderNode = 500;

        public static readonly Guid SolutionExplorer = VSConstants.StandardToolWindows.SolutionExplorer;

        /// <summary>The icons of the tree that the nodes ask for by name.</summary>
        public enum ImageName
        {
            Reference,
            DanglingReference,
            OpenFolder,
            ExpandableFolder,
            File,
            NonMemberItem,
            Nonmemberitemfolder,
            OpenNonmemberitemfolder
        }

        private NodeProperties nodeProperties;

        protected HierarchyNode()
        {
            IsExpanded = true;
        }

        protected HierarchyNode(ProjectNode root, ProjectElement element)
            : this()
        {
            ProjectMgr = root;
            ItemNode = element;
            if (root != null)
            {
                ID = root.ItemIdMap.Add(this);
            }
        }

        protected HierarchyNode(ProjectNode root)
            : this(root, null)
        {
        }

        public ProjectNode ProjectMgr { get; set; }

        public ProjectElement ItemNode { get; set; }

        public HierarchyNode Parent { get; set; }

        public HierarchyNode FirstChild { get; set; }

        public HierarchyNode LastChild { get; set; }

        public HierarchyNode NextSibling { get; set; }

        public uint ID { get; set; }

        public bool IsExpanded { get; set; }

        public bool ExcludeNodeFromScc { get; set; }

        public virtual string VirtualNodeName { get; set; }

        public virtual string Caption
        {
            get { return Path.GetFileName(Url ?? string.Empty); }
        }

        public virtual string Url
        {
            get { return ItemNode == null ? string.Empty : ItemNode.GetFullPathForElement(); }
        }

        public abstract Guid ItemTypeGuid { get; }

        public virtual int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_NOCOMMANDS; }
        }

        public virtual int ImageIndex
        {
            get { return -1; }
        }

        public virtual int SortPriority
        {
            get { return DefaultSortOrderNode; }
        }

        public virtual bool IsNonMemberItem
        {
            get { return false; }
        }

        public NodeProperties NodeProperties
        {
            get
            {
                if (nodeProperties == null)
                {
                    nodeProperties = CreatePropertiesObject();
                }
                return nodeProperties;
            }
        }

        public virtual string GetEditLabel()
        {
            return Caption;
        }

        public virtual int SetEditLabel(string label)
        {
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Always null here, whereas the framework returns the handle of the node's icon, taken
        /// from the project's image list by the node's ImageIndex.
        /// </summary>
        public virtual object GetIconHandle(bool open)
        {
            return null;
        }

        public virtual string GetMkDocument()
        {
            return Url;
        }

        /// <summary>
        /// Only the ids in this switch are answered; every other id gives null, which the shell
        /// interface turns into DISP_E_MEMBERNOTFOUND. The framework also reports more ids, such as
        /// the node's icon and whether it can be expanded.
        /// </summary>
        public virtual object GetProperty(int propId)
        {
            switch ((__VSHPROPID)propId)
            {
                case __VSHPROPID.VSHPROPID_Caption:
                case __VSHPROPID.VSHPROPID_Name:
                    return Caption;
                case __VSHPROPID.VSHPROPID_SaveName:
                    return Url;
                case __VSHPROPID.VSHPROPID_Parent:
                    return Parent == null ? unchecked((int)VSConstants.VSITEMID_NIL) : (object)Parent.ID;
                case __VSHPROPID.VSHPROPID_FirstChild:
                    return FirstChild == null ? unchecked((int)VSConstants.VSITEMID_NIL) : (object)FirstChild.ID;
                case __VSHPROPID.VSHPROPID_NextSibling:
                    return NextSibling == null ? unchecked((int)VSConstants.VSITEMID_NIL) : (object)NextSibling.ID;
                case __VSHPROPID.VSHPROPID_IsNonMemberItem:
                    return IsNonMemberItem;
                case __VSHPROPID.VSHPROPID_ExtObject:
                    return GetAutomationObject();
                case __VSHPROPID.VSHPROPID_BrowseObject:
                    return NodeProperties;
            }
            return null;
        }

        public virtual int SetProperty(int propid, object value)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual object GetAutomationObject()
        {
            return null;
        }

        public object GetService(Type type)
        {
            return ProjectMgr == null || ProjectMgr.Site == null ? null : ProjectMgr.Site.GetService(type);
        }

        public Microsoft.VisualStudio.OLE.Interop.IServiceProvider OleServiceProvider
        {
            get { return GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider; }
        }

        /// <summary>Tells the shell that a property (VSHPROPID) of the node changed; there is no shell here.</summary>
        public void OnPropertyChanged(HierarchyNode node, int propid, uint flags)
        {
        }

        /// <summary>
        /// The child is only linked into the sorted sibling list and the item id map; the framework
        /// also tells the hierarchy's event sinks that an item was added, and nothing here raises
        /// that.
        /// </summary>
        public virtual void AddChild(HierarchyNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            node.Parent = this;
            if (ProjectMgr != null && node.ID == 0)
            {
                node.ID = ProjectMgr.ItemIdMap.Add(node);
            }

            HierarchyNode previous = null;
            for (HierarchyNode n = FirstChild; n != null; n = n.NextSibling)
            {
                if (node.SortPriority < n.SortPriority
                    || (node.SortPriority == n.SortPriority && string.Compare(node.Caption, n.Caption, StringComparison.OrdinalIgnoreCase) < 0))
                {
                    break;
                }
                previous = n;
            }

            if (previous == null)
            {
                node.NextSibling = FirstChild;
                FirstChild = node;
            }
            else
            {
                node.NextSibling = previous.NextSibling;
                previous.NextSibling = node;
            }
            if (node.NextSibling == null)
            {
                LastChild = node;
            }
        }

        public virtual void RemoveChild(HierarchyNode node)
        {
            HierarchyNode previous = null;
            for (HierarchyNode n = FirstChild; n != null; n = n.NextSibling)
            {
                if (n == node)
                {
                    if (previous == null)
                    {
                        FirstChild = n.NextSibling;
                    }
                    else
                    {
                        previous.NextSibling = n.NextSibling;
                    }
                    if (LastChild == n)
                    {
                        LastChild = previous;
                    }
                    n.NextSibling = null;
                    n.Parent = null;
                    if (ProjectMgr != null)
                    {
                        ProjectMgr.ItemIdMap.Remove(n);
                    }
                    return;
                }
                previous = n;
            }
        }

        public virtual void Remove(bool removeFromStorage)
        {
            for (HierarchyNode child = FirstChild; child != null; )
            {
                HierarchyNode next = child.NextSibling;
                child.Remove(removeFromStorage);
                child = next;
            }
            if (ItemNode != null && !ItemNode.IsVirtual)
            {
                ItemNode.RemoveFromProjectFile();
            }
            if (removeFromStorage)
            {
                DeleteFromStorage(GetMkDocument());
            }
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }
            if (ProjectMgr != null)
            {
                ProjectMgr.SetProjectFileDirty(true);
            }
        }

        protected virtual void DeleteFromStorage(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public HierarchyNode FindChild(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            for (HierarchyNode child = FirstChild; child != null; child = child.NextSibling)
            {
                if (!string.IsNullOrEmpty(child.VirtualNodeName) && string.Equals(child.VirtualNodeName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
                if (string.Equals(child.Url, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(child.GetMkDocument(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
                HierarchyNode result = child.FindChild(name);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public void Collapse()
        {
            IsExpanded = false;
        }

        /// <summary>The member node that takes the place of a non-member node included in the project.</summary>
        protected virtual HierarchyNode CreateNodeToBeIncluded()
        {
            return null;
        }

        /// <summary>Tells the shell to refresh the node's children; there is no shell here.</summary>
        public void OnInvalidateItems(HierarchyNode parent)
        {
        }

        protected virtual NodeProperties CreatePropertiesObject()
        {
            return null;
        }

        protected internal virtual DocumentManager GetDocumentManager()
        {
            return null;
        }

        protected virtual bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            return ProjectMgr != null && ProjectMgr.CanProjectDeleteItems;
        }

        protected virtual void DoDefaultAction()
        {
        }

        protected virtual int ExcludeFromProject()
        {
            if (ItemNode != null && !ItemNode.IsVirtual)
            {
                ItemNode.RemoveFromProjectFile();
            }
            return VSConstants.S_OK;
        }

        protected virtual bool DisableCmdInCurrentMode(Guid commandGroup, uint command)
        {
            return false;
        }

        protected virtual int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected virtual int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected virtual int ExecCommandIndependentOfSelection(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, out bool handled)
        {
            handled = false;
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected virtual int ExecCommandThatDependsOnSelectedNodes(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, IList<HierarchyNode> selectedNodes, out bool handled)
        {
            handled = false;
            int rc = VSConstants.S_OK;
            foreach (HierarchyNode node in selectedNodes)
            {
                rc = node.ExecCommandOnNode(cmdGroup, cmdId, cmdExecOpt, vaIn, vaOut);
                handled = rc == VSConstants.S_OK;
            }
            return rc;
        }

        protected virtual QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
        {
            handled = false;
            return QueryStatusResult.NOTSUPPORTED;
        }

        protected virtual QueryStatusResult DisableCommandOnNodesThatDoNotSupportMultiSelection(Guid cmdGroup, uint cmd, IList<HierarchyNode> selectedNodes, out bool handled)
        {
            handled = false;
            return QueryStatusResult.NOTSUPPORTED;
        }

        /// <summary>Runs the node's query status; used by the hierarchy and by the tests of its subclasses.</summary>
        public int QueryStatusCommand(Guid cmdGroup, uint cmd, ref QueryStatusResult result)
        {
            if (DisableCmdInCurrentMode(cmdGroup, cmd))
            {
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                return VSConstants.S_OK;
            }
            return QueryStatusOnNode(cmdGroup, cmd, IntPtr.Zero, ref result);
        }

        public int ExecCommand(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
