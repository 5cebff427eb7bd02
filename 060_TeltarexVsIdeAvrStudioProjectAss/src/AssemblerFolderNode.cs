/*
 * Folder node of the assembler project tree that handles the assembler command set's remove-folder
 * and delete-folder commands and keeps the EntryFile project property consistent. Status queries
 * disable these commands while a build or debug session runs. Executing them either excludes the
 * folder or, after an OK/Cancel prompt, removes it with storage. Both routes first clear EntryFile
 * if the entry file path contains the folder's full path; that path is rebuilt from the node's
 * Include metadata and its ancestor captions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Common;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public class AssemblerFolderNode: AvrFolderNode
    {
        /// <summary>
        /// Raw command IDs that ExecCommandOnNode switches on within the assembler command set;
        /// QueryStatusOnNode identifies the delete and remove entries through AssemblerMenus IDs
        /// instead.
        /// </summary>
        private const uint RemoveFolderFromProjectCommandId = 259;
        private const uint DeleteFolderFromProjectCommandId = 260;

        AssemblerNode _projectnode;
        ProjectElement _projectElement = null;
        string _relativePath = string.Empty;
        internal AssemblerFolderNode(ProjectNode root, String relativePath, ProjectElement element)
			:base(root, relativePath, element)
		{
            _projectnode = (AssemblerNode)root;
            _relativePath = relativePath;
            _projectElement = element;
		}

        /// <summary>
        /// In the assembler command set, delete and remove defer to DebugMenuCommandManager
        /// together with the build-in-progress flag. Every other command of that set is reported as
        /// supported, and as enabled only when a project manager exists and no build is running.
        /// Commands from other groups fall through to the base node.
        /// </summary>
        protected override int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (guidCmdGroup == AssemblerMenus.guidAssemblerCmdSet)
            {
                if ((int)cmd == AssemblerMenus.DeleteFolder.ID || (int)cmd == AssemblerMenus.RemoveFolderFromProject.ID)
                {
                    return Management.DebugMenuCommandManager.DisableMenuCommandsDuringDebugging(ref result, this.ProjectMgr.BuildInProgress);
                }

                result |= QueryStatusResult.SUPPORTED;
                if (this.ProjectMgr != null && !this.ProjectMgr.BuildInProgress)
                {
                    result |= QueryStatusResult.ENABLED;
                }
                return VSConstants.S_OK;
            }

            return base.QueryStatusOnNode(guidCmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Commands from the assembler set other than the two folder IDs, and all other groups, are
        /// handed to the base implementation.
        /// </summary>
        protected override int ExecCommandOnNode(Guid guidCmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (this.ProjectMgr == null)
            {
                throw new InvalidOperationException();
            }

            if (guidCmdGroup == AssemblerMenus.guidAssemblerCmdSet)
            {
                switch (cmd)
                {
                    case RemoveFolderFromProjectCommandId:
                        {
                            return RemoveFolderFromProject();
                        }
                    case DeleteFolderFromProjectCommandId:
                        {
                            return DeleteFolderFromProject();
                        }
                    default:
                        return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
                }
            }
            else
                return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }
        
        /// <summary>
        /// Deletion is refused outright during a build or while debugging. Otherwise removing the
        /// folder from the project is always allowed, and every other delete operation follows the
        /// base rules.
        /// </summary>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            if (this.ProjectMgr.BuildInProgress || Management.DebugMenuCommandManager.IsDebuggingMode())
            {
                return false;
            }
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject)
            {
                return true;
            }

            return base.CanDeleteItem(deleteOperation);
        }
        /// <summary>
        /// The entry-file check reads the node's Parent chain and item metadata, so it runs before
        /// base.Remove. The project file is marked dirty so that the cleared EntryFile and the
        /// removed item get saved.
        /// </summary>
        public override void Remove(bool removeFromStorage)
        {
            this.RemoveEntryFileSettings();
            this.ProjectMgr.SetProjectFileDirty(true);
            base.Remove(removeFromStorage);
        }
        /// <summary>
        /// ShowMessageBox returns 1 (IDOK) when OK is pressed, and only then is the folder removed
        /// with storage. Cancel returns S_OK with nothing changed. Any exception becomes a status
        /// warning and S_FALSE.
        /// </summary>
        private int DeleteFolderFromProject()
        {
            try
            {
                string Message = Path.GetFileName(base.VirtualNodeName) + " and all its components will be deleted permanently.";
                string Title = string.Empty;
                OLEMSGICON Icon = OLEMSGICON.OLEMSGICON_INFO;
                OLEMSGBUTTON Buttons = OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL;
                OLEMSGDEFBUTTON DefaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
                if (Microsoft.VisualStudio.Shell.VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, Message, Title, Icon, Buttons, DefaultButton) == 1)
                {
                    this.Remove(true);
                }
            }
            catch
            {
                ATServiceProvider.StatusService.ReportWarning("Could not delete folder");
                return VSConstants.S_FALSE;
            }
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Clears a contained entry file before excluding the folder; a failure in either step is
        /// reported as a warning with S_FALSE instead of being thrown.
        /// </summary>
        private int RemoveFolderFromProject()
        {
            try
            {
                this.RemoveEntryFileSettings();
                this.ExcludeFromProject();
                
            }
            catch
            {
                ATServiceProvider.StatusService.ReportWarning("Could not remove folder from project");
                return VSConstants.S_FALSE;
            }
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Starts from the Include metadata and prepends the caption of each ancestor until the
        /// project node is reached. Example: Include c under folders b and a gives a\b\c. A null
        /// Include ends the loop and returns null.
        /// </summary>
        private string GetRelativePath()
        {
            string startFolder = ItemNode.GetMetadata(ProjectFileConstants.Include);

            HierarchyNode hierarchyParent;
            for (hierarchyParent = Parent; hierarchyParent != null && !(hierarchyParent is ProjectNode) && startFolder != null; hierarchyParent = hierarchyParent.Parent)
            {
                startFolder = Path.Combine(hierarchyParent.Caption, startFolder);
            }
            return startFolder;
        }
        /// <summary>
        /// Substring test on full paths. Example: ProjectFolder C:\P and relative path src give
        /// C:\P\src, and an EntryFile of C:\P\src\main.asm contains it, so EntryFile is set to an
        /// empty string. An empty or missing EntryFile is left alone.
        /// </summary>
        private void RemoveEntryFileSettings()
        {
            string deletedFolderPath = Path.Combine(this.ProjectMgr.ProjectFolder, this.GetRelativePath());
            string entryFile = this.ProjectMgr.GetProjectProperty("EntryFile", false);
            if (!string.IsNullOrEmpty(deletedFolderPath) && !string.IsNullOrEmpty(entryFile) && entryFile.Contains(deletedFolderPath))
            {
                this.ProjectMgr.SetProjectProperty("EntryFile","");
            }

        }
    }
}
