/*
 * Represents a project reference in a GCC project tree and adds a copy-reference command to the
 * base reference node. Command status and execution are matched on the same group and id, so the
 * command shows as supported and enabled. When it runs, CopyLibrary finds the referenced project
 * among all available references by caption and hands its name, path and GUID to the project's
 * reference manager. Double-click and Enter are answered with a property-change notification
 * instead of reaching the base handler.
 */
using System;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using IVsHierarchy = Microsoft.VisualStudio.Shell.Interop.IVsHierarchy;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    /// <summary>
    /// Summary description for ProjectReferenceNode.
    /// </summary>
    [System.CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true)]
    public class AvrGCCProjectReferenceNode : ProjectBaseEx.ProjectReferenceNodeEx
    {
        /// <summary>
        /// A single id is shared by QueryStatusOnNode and ExecCommandOnNode, so status and
        /// execution of the copy command stay matched within AvrGccMenus.GuidAvrGccCmdSet.
        /// </summary>
        private const uint CopyReferenceCmdId = 295;

        public AvrGCCProjectReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        /// <summary>
        /// Constructor for the ProjectReferenceNode  
        /// </summary>
        /// <param name="root"></param>
        /// <param name="referencedProjectName"></param>
        /// <param name="projectPath"></param>
        /// <param name="projectReference"></param>
        public AvrGCCProjectReferenceNode(ProjectNode root, string referencedProjectName, string projectPath, string projectReference)
            : base(root, referencedProjectName, projectPath, projectReference)
        {
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidVsUIHierarchyWindowCmds)
            {
                // handle open command
                if (cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick || cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey)
                {
                    // Raising an icon-index change and returning S_OK consumes the open gesture,
                    // so the base handler never runs for it.
                    this.OnPropertyChanged(this, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
                    return VSConstants.S_OK;
                }
            }
            if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                if (cmd == CopyReferenceCmdId)
                {
                    CopyLibrary();
                    return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref Microsoft.VisualStudio.Project.QueryStatusResult result)
        {
            if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                if (cmd == CopyReferenceCmdId)
                {
                    // The flags are OR-ed into the incoming result, so bits already set by callers
                    // are kept.
                    result |= QueryStatusResult.SUPPORTED|QueryStatusResult.ENABLED;
                    return VSConstants.S_OK;
                }
            }
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        public void CopyLibrary()
        {
            IReferenceManager iReferenceManager = this.ProjectMgr as IReferenceManager;

            if (iReferenceManager != null)
            {
                foreach (ProjectReference projectReference in iReferenceManager.GetAllAvailableProjectReferences())
                {
                    // Matching is by exact, case-sensitive equality between the reference name and
                    // this node's caption, and the first match wins. If nothing matches, or the
                    // manager is not an IReferenceManager, nothing is recorded.
                    if (projectReference.Name == this.Caption)
                    {
                        iReferenceManager.SetAsRecentlyCopiedReference(this.Caption, projectReference.Path, projectReference.Guid, true);
                        return;
                    }
                }
            }
        }
    }
}
