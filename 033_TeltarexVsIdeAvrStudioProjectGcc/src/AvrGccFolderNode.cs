/*
 * Folder node for GCC projects that adds remove-from-project and delete-from-disk commands and
 * controls when commands are available. QueryStatusOnNode enables the project's own command group
 * according to whether a build is running, and shows the add-items context command only for C++
 * projects. ExecCommandOnNode routes the two folder ids either to exclusion or to a delete the
 * user must confirm. Deleting goes through Remove, which first clears compiled outputs matching
 * the folder's path in every configuration, then marks the project file dirty, and only then lets
 * the base class remove the node. When either command fails, the failure is reported as a status
 * warning rather than thrown.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;

using System.IO;
using System.Windows.Forms;

using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public class AvrGccFolderNode : AvrFolderNode
    {
        private const uint RemoveFolderFromProjectCmdId = 263;
        private const uint DeleteFolderCmdId = 264;

        private AvrGCCNode _projectnode;
        private ProjectElement _projectElement;
        private string _relativePath = string.Empty;
        
        internal AvrGccFolderNode(ProjectNode root, string relativePath, ProjectElement element) 
                                         :base(root,relativePath,element)
        {
            _projectnode = (AvrGCCNode) root;
            _relativePath = relativePath;
            _projectElement = element;
        }

        protected override int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, System.IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                if (cmd == AvrGccMenus.CommandRemoveFolderFromProject.ID
                    || cmd == AvrGccMenus.CommandDeleteFolder.ID)
                {
                    // Whether these two commands are enabled is decided by the shared debug
                    // command manager, using the build-in-progress flag.
                    return AvrStudio.Project.Management.DebugMenuCommandManager.DisableMenuCommandsDuringDebugging(ref result, ProjectMgr.BuildInProgress);
                }

                // Any other command in this group is supported, but enabled only while a project
                // manager exists and no build is running.
                result |= QueryStatusResult.SUPPORTED;
                if (ProjectMgr != null && !ProjectMgr.BuildInProgress)
                {
                    result |= QueryStatusResult.ENABLED;
                }
                return VSConstants.S_OK;
            }
            const string vsStd2KCmdId = "2f423780-2df0-4fcc-83a2-538941037ae1";
            if (guidCmdGroup == new Guid(vsStd2KCmdId))
            {
                const uint ecmd_addprojectitemscontext = 1150;
                if (cmd == ecmd_addprojectitemscontext)
                {
                    result |= QueryStatusResult.SUPPORTED;
                    // Non-C++ projects get the command hidden rather than just disabled.
                    if (IsCppProject()) result |= QueryStatusResult.ENABLED;
                    else result |= QueryStatusResult.INVISIBLE;

                    return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(guidCmdGroup, cmd, pCmdText, ref result);
        }

        private bool IsCppProject()
        {
            if (ProjectMgr.ProjectType == "C++") return true;
            return false;
        }
 
        protected override int ExecCommandOnNode(Guid guidCmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int hr = VSConstants.S_OK;
            // Commands cannot run on a node without a project manager, so this throws before any
            // handler is reached.
            if (null == ProjectMgr)
            {
                throw new InvalidOperationException();
            }

            if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                switch (cmd)
                {
                    case RemoveFolderFromProjectCmdId:
                            hr = RemoveFolderFromProject();
                        break;

                    case DeleteFolderCmdId:
                            hr = DeleteFolderFromProject();
                        break;

                    default:
                        // Unrecognised ids in this group fall back to the base handler, the same
                        // as commands from other groups.
                        hr = base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
                       break;
                }
            }
            else
            {
                hr = base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
            }
            return hr;
        }

        protected override int ExecCommandIndependentOfSelection(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, out bool handled)
        {
            return base.ExecCommandIndependentOfSelection(cmdGroup, cmdId, cmdExecOpt, vaIn, vaOut, commandOrigin, out handled);
        }


        public override void Remove(bool removeFromStorage)
        {
            // make sure outputs are removed first!
            ProjectMgmtHelper.DeleteOutputFiles(GetRelativePath(), _projectnode);

            base.ProjectMgr.SetProjectFileDirty(true);
            base.Remove(removeFromStorage);
        }

        private int DeleteFolderFromProject()
        {
            try
            {
                string title = Path.GetFileName(VirtualNodeName) + " and all its components will be deleted permanently.";
                string text = string.Empty;
                OLEMSGICON icon = OLEMSGICON.OLEMSGICON_INFO;
                OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL;
                OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;

                // The delete happens only when the user confirms with OK. Cancel still returns
                // S_OK with nothing changed.
                if (VsShellUtilities.ShowMessageBox(base.ProjectMgr.Site, title, text, icon, buttons, defaultButton) == (int)DialogResult.OK)
                {
                    this.Remove(true); // note: true need to be passed to remove delete folder from disk. 
                }
                return VSConstants.S_OK;
            }
            catch
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Warning, "Could not delete folder"));
                return VSConstants.S_FALSE;
            }
        }

        int RemoveFolderFromProject()
        {
            try
            {
                // An exclusion error is turned into a warning status and S_FALSE instead of
                // propagating.
                this.ExcludeFromProject();
            }
            catch
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Warning, "Could not remove folder from project"));
                return VSConstants.S_FALSE;
            }
            return VSConstants.S_OK;
        }
   

        private string GetRelativePath()
        {
            // Starts from the file name of the item's Include and prepends the caption of each
            // ancestor below the project node. For example, an Include named lib inside a folder
            // captioned src gives src\lib.
            string relativePath = Path.GetFileName(this.ItemNode.GetMetadata(ProjectFileConstants.Include));
            for (HierarchyNode parent = Parent; parent != null && !(parent is ProjectNode); parent = parent.Parent)
                relativePath = Path.Combine(parent.Caption, relativePath);
            return relativePath;
        }

    }
}
