// Stand-in for the managed project framework (outside code, not served by any registry):
// the shell's hierarchy interface of the tree; item ids map to the nodes of the project.
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract partial class HierarchyNode
    {
        private HierarchyNode NodeOf(uint itemId)
        {
            return ProjectMgr == null ? this : ProjectMgr.NodeFromItemId(itemId);
        }

        int IVsHierarchy.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            return ProjectMgr == null ? VSConstants.E_FAIL : ProjectMgr.SetSite(psp);
        }

        int IVsHierarchy.GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP)
        {
            ppSP = OleServiceProvider;
            return VSConstants.S_OK;
        }

        int IVsHierarchy.QueryClose(out int pfCanClose)
        {
            pfCanClose = 1;
            return VSConstants.S_OK;
        }

        int IVsHierarchy.Close()
        {
            Dispose();
            return VSConstants.S_OK;
        }

        int IVsHierarchy.GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            pguid = Guid.Empty;
            HierarchyNode node = NodeOf(itemid);
            if (node != null && propid == (int)__VSHPROPID.VSHPROPID_TypeGuid)
            {
                pguid = node.ItemTypeGuid;
                return VSConstants.S_OK;
            }
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        int IVsHierarchy.SetGuidProperty(uint itemid, int propid, ref Guid rguid)
        {
            return VSConstants.E_NOTIMPL;
        }

        int IVsHierarchy.GetProperty(uint itemid, int propid, out object pvar)
        {
            HierarchyNode node = NodeOf(itemid);
            pvar = node == null ? null : node.GetProperty(propid);
            return pvar == null ? VSConstants.DISP_E_MEMBERNOTFOUND : VSConstants.S_OK;
        }

        int IVsHierarchy.SetProperty(uint itemid, int propid, object var)
        {
            HierarchyNode node = NodeOf(itemid);
            return node == null ? VSConstants.E_INVALIDARG : node.SetProperty(propid, var);
        }

        int IVsHierarchy.GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested)
        {
            ppHierarchyNested = IntPtr.Zero;
            pitemidNested = 0;
            return VSConstants.E_FAIL;
        }

        int IVsHierarchy.GetCanonicalName(uint itemid, out string pbstrName)
        {
            HierarchyNode node = NodeOf(itemid);
            pbstrName = node == null ? null : node.GetMkDocument();
            return node == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        int IVsHierarchy.ParseCanonicalName(string pszName, out uint pitemid)
        {
            pitemid = VSConstants.VSITEMID_NIL;
            return ProjectMgr == null ? VSConstants.E_FAIL : ProjectMgr.ParseCanonicalName(pszName, out pitemid);
        }

        int IVsHierarchy.Unused0() { return VSConstants.E_NOTIMPL; }
        int IVsHierarchy.Unused1() { return VSConstants.E_NOTIMPL; }
        int IVsHierarchy.Unused2() { return VSConstants.E_NOTIMPL; }
        int IVsHierarchy.Unused3() { return VSConstants.E_NOTIMPL; }
        int IVsHierarchy.Unused4() { return VSConstants.E_NOTIMPL; }

        /// <summary>
        /// The sink is dropped and the cookie is always 0, so no hierarchy event ever reaches it;
        /// the framework keeps each advised sink in its own list and hands back a nonzero cookie
        /// that UnadviseHierarchyEvents uses to remove it.
        /// </summary>
        int IVsHierarchy.AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
        {
            pdwCookie = 0;
            return VSConstants.S_OK;
        }

        int IVsHierarchy.UnadviseHierarchyEvents(uint dwCookie)
        {
            return VSConstants.S_OK;
        }

        int IVsUIHierarchy.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) { return ((IVsHierarchy)this).SetSite(psp); }
        int IVsUIHierarchy.GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) { return ((IVsHierarchy)this).GetSite(out ppSP); }
        int IVsUIHierarchy.QueryClose(out int pfCanClose) { return ((IVsHierarchy)this).QueryClose(out pfCanClose); }
        int IVsUIHierarchy.Close() { return ((IVsHierarchy)this).Close(); }
        int IVsUIHierarchy.GetGuidProperty(uint itemid, int propid, out Guid pguid) { return ((IVsHierarchy)this).GetGuidProperty(itemid, propid, out pguid); }
        int IVsUIHierarchy.SetGuidProperty(uint itemid, int propid, ref Guid rguid) { return ((IVsHierarchy)this).SetGuidProperty(itemid, propid, ref rguid); }
        int IVsUIHierarchy.GetProperty(uint itemid, int propid, out object pvar) { return ((IVsHierarchy)this).GetProperty(itemid, propid, out pvar); }
        int IVsUIHierarchy.SetProperty(uint itemid, int propid, object var) { return ((IVsHierarchy)this).SetProperty(itemid, propid, var); }
        int IVsUIHierarchy.GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { return ((IVsHierarchy)this).GetNestedHierarchy(itemid, ref iidHierarchyNested, out ppHierarchyNested, out pitemidNested); }
        int IVsUIHierarchy.GetCanonicalName(uint itemid, out string pbstrName) { return ((IVsHierarchy)this).GetCanonicalName(itemid, out pbstrName); }
        int IVsUIHierarchy.ParseCanonicalName(string pszName, out uint pitemid) { return ((IVsHierarchy)this).ParseCanonicalName(pszName, out pitemid); }
        int IVsUIHierarchy.Unused0() { return VSConstants.E_NOTIMPL; }
        int IVsUIHierarchy.Unused1() { return VSConstants.E_NOTIMPL; }
        int IVsUIHierarchy.Unused2() { return VSConstants.E_NOTIMPL; }
        int IVsUIHierarchy.Unused3() { return VSConstants.E_NOTIMPL; }
        int IVsUIHierarchy.Unused4() { return VSConstants.E_NOTIMPL; }
        int IVsUIHierarchy.AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) { return ((IVsHierarchy)this).AdviseHierarchyEvents(pEventSink, out pdwCookie); }
        int IVsUIHierarchy.UnadviseHierarchyEvents(uint dwCookie) { return ((IVsHierarchy)this).UnadviseHierarchyEvents(dwCookie); }

        int IVsUIHierarchy.QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            HierarchyNode node = NodeOf(itemid);
            if (node == null || prgCmds == null)
            {
                return VSConstants.E_INVALIDARG;
            }
            for (int i = 0; i < cCmds && i < prgCmds.Length; i++)
            {
                QueryStatusResult result = QueryStatusResult.NOTSUPPORTED;
                int hr = node.QueryStatusCommand(pguidCmdGroup, prgCmds[i].cmdID, ref result);
                if (ErrorHandler.Failed(hr))
                {
                    return hr;
                }
                prgCmds[i].cmdf = (uint)result;
            }
            return VSConstants.S_OK;
        }

        int IVsUIHierarchy.ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            HierarchyNode node = NodeOf(itemid);
            return node == null ? VSConstants.E_INVALIDARG : node.ExecCommand(pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }
    }
}
