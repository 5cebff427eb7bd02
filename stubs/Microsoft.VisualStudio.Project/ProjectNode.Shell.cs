// Stand-in for the managed project framework (outside code, not served by any registry):
// the shell's project interface (documents and items of the project).
using System;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using OleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public abstract partial class ProjectNode
    {
        int IVsProject.IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid)
        {
            int hr = ParseCanonicalName(pszMkDocument, out pitemid);
            pfFound = ErrorHandler.Succeeded(hr) ? 1 : 0;
            if (pdwPriority != null && pdwPriority.Length > 0)
            {
                pdwPriority[0] = pfFound != 0 ? VSDOCUMENTPRIORITY.DP_Standard : VSDOCUMENTPRIORITY.DP_Unsupported;
            }
            return VSConstants.S_OK;
        }

        int IVsProject.GetMkDocument(uint itemid, out string pbstrMkDocument)
        {
            HierarchyNode node = NodeFromItemId(itemid);
            pbstrMkDocument = node == null ? null : node.GetMkDocument();
            return node == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        int IVsProject.OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame)
        {
            ppWindowFrame = null;
            HierarchyNode node = NodeFromItemId(itemid);
            DocumentManager manager = node == null ? null : node.GetDocumentManager();
            return manager == null ? VSConstants.E_FAIL : manager.Open(false, false, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame, WindowFrameShowAction.DontShow);
        }

        int IVsProject.GetItemContext(uint itemid, out OleServiceProvider ppSP)
        {
            // Always null in this stub; the framework's project returns the service provider of
            // the node with that item id.
            ppSP = null;
            return VSConstants.S_OK;
        }

        int IVsProject.GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName)
        {
            HierarchyNode node = NodeFromItemId(itemidLoc) ?? this;
            string folder = node is ProjectNode ? ProjectFolder : node.Url.TrimEnd('\\', '/');
            string root = string.IsNullOrEmpty(pszSuggestedRoot) ? "Item" : pszSuggestedRoot;
            int i = 1;
            do
            {
                pbstrItemName = root + i + pszExt;
                i++;
            }
            while (File.Exists(Path.Combine(folder, pbstrItemName)));
            return VSConstants.S_OK;
        }

        int IVsProject.AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult)
        {
            Guid empty = Guid.Empty;
            return AddItemWithSpecific(NodeFromItemId(itemidLoc), dwAddItemOperation, pszItemName, cFilesToOpen, rgpszFilesToOpen, hwndDlgOwner, 0, ref empty, null, ref empty, pResult);
        }

        int IVsProject2.IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid) { return ((IVsProject)this).IsDocumentInProject(pszMkDocument, out pfFound, pdwPriority, out pitemid); }
        int IVsProject2.GetMkDocument(uint itemid, out string pbstrMkDocument) { return ((IVsProject)this).GetMkDocument(itemid, out pbstrMkDocument); }
        int IVsProject2.OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame) { return ((IVsProject)this).OpenItem(itemid, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame); }
        int IVsProject2.GetItemContext(uint itemid, out OleServiceProvider ppSP) { return ((IVsProject)this).GetItemContext(itemid, out ppSP); }
        int IVsProject2.GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName) { return ((IVsProject)this).GenerateUniqueItemName(itemidLoc, pszExt, pszSuggestedRoot, out pbstrItemName); }
        int IVsProject2.AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult) { return ((IVsProject)this).AddItem(itemidLoc, dwAddItemOperation, pszItemName, cFilesToOpen, rgpszFilesToOpen, hwndDlgOwner, pResult); }

        int IVsProject2.RemoveItem(uint dwReserved, uint itemid, out int pfResult)
        {
            HierarchyNode node = NodeFromItemId(itemid);
            pfResult = node == null ? 0 : 1;
            if (node != null)
            {
                node.Remove(false);
            }
            return VSConstants.S_OK;
        }

        int IVsProject2.ReopenItem(uint itemid, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame)
        {
            // The editor type and physical view are ignored here; the framework's project reopens
            // the item with that editor.
            return ((IVsProject)this).OpenItem(itemid, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame);
        }

        int IVsProject3.IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid) { return ((IVsProject)this).IsDocumentInProject(pszMkDocument, out pfFound, pdwPriority, out pitemid); }
        int IVsProject3.GetMkDocument(uint itemid, out string pbstrMkDocument) { return ((IVsProject)this).GetMkDocument(itemid, out pbstrMkDocument); }
        int IVsProject3.OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame) { return ((IVsProject)this).OpenItem(itemid, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame); }
        int IVsProject3.GetItemContext(uint itemid, out OleServiceProvider ppSP) { return ((IVsProject)this).GetItemContext(itemid, out ppSP); }
        int IVsProject3.GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName) { return ((IVsProject)this).GenerateUniqueItemName(itemidLoc, pszExt, pszSuggestedRoot, out pbstrItemName); }
        int IVsProject3.AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult) { return ((IVsProject)this).AddItem(itemidLoc, dwAddItemOperation, pszItemName, cFilesToOpen, rgpszFilesToOpen, hwndDlgOwner, pResult); }
        int IVsProject3.RemoveItem(uint dwReserved, uint itemid, out int pfResult) { return ((IVsProject2)this).RemoveItem(dwReserved, itemid, out pfResult); }
        int IVsProject3.ReopenItem(uint itemid, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame) { return ((IVsProject2)this).ReopenItem(itemid, ref rguidEditorType, pszPhysicalView, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame); }

        int IVsProject3.AddItemWithSpecific(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, uint grfEditorFlags, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, VSADDRESULT[] pResult)
        {
            return AddItemWithSpecific(NodeFromItemId(itemidLoc), dwAddItemOperation, pszItemName, cFilesToOpen, rgpszFilesToOpen, hwndDlgOwner, grfEditorFlags, ref rguidEditorType, pszPhysicalView, ref rguidLogicalView, pResult);
        }

        int IVsProject3.OpenItemWithSpecific(uint itemid, uint grfEditorFlags, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame)
        {
            // Editor flags, editor type and physical view are dropped in this stub; the
            // framework's project opens the item with the given editor.
            return ((IVsProject)this).OpenItem(itemid, ref rguidLogicalView, punkDocDataExisting, out ppWindowFrame);
        }

        int IVsProject3.TransferItem(string pszMkDocumentOld, string pszMkDocumentNew, IVsWindowFrame punkWindowFrame)
        {
            return VSConstants.E_NOTIMPL;
        }
    }
}
