/*
 * Represents a dependent file in a GCC project, adding remove, delete and compile commands and
 * reacting to active-configuration changes. The constructor marks the item's SubType as compile
 * and subscribes to an UpdateConfigurationEventListener, which Dispose unsubscribes and disposes.
 * Both removal paths first delete build outputs for the file's project-relative path, built by
 * GetRelativePath. GCC-specific properties are offered only for a fixed set of source extensions.
 */
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using Teltarex.VsIde.AvrStudio.Project.Management;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using OleConstants = Microsoft.VisualStudio.OLE.Interop.Constants;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public class AvrGccDependentFileNode : AvrDependentFileNode
    {
       /// <summary>
       /// Command IDs in the custom command set that ExecCommandOnNode dispatches on.
       /// </summary>
       private const uint CmdIdRemoveFileFromProject = 257;
       private const uint CmdIdDeleteFile = 258;
       private const uint CmdIdCompileFile = 265;
       /// <summary>
       /// Command in the standard 97 set that QueryStatusOnNode always reports as supported and
       /// enabled.
       /// </summary>
       private const uint CmdIdStandard97FileCommand = 110;

       /// <summary>
       /// Created in the constructor; its ActiveConfigurationChanged handler is removed in Dispose.
       /// </summary>
       private UpdateConfigurationEventListener updatesolutionchangedlistener;
       private AvrGCCNode projectnode;
       /// <summary>
       /// Lower-case extensions that get the GCC properties object; matching is exact, so the
       /// caption's extension is lower-cased first.
       /// </summary>
       private string[] supportedExtensions = new string[] { ".c", ".cpp", ".s", ".x" };
        
       internal AvrGccDependentFileNode(ProjectNode root, ProjectElement e)
            : base(root, e)
        {
            // The cast throws InvalidCastException if root is not an AvrGCCNode.
            projectnode = (AvrGCCNode)root;
            e.SetMetadata("SubType", "compile");
            // The listener gets a managed service provider wrapping the project's OLE service
            // provider.
            updatesolutionchangedlistener = new UpdateConfigurationEventListener((IServiceProvider)new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)projectnode.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider))));
            updatesolutionchangedlistener.ActiveConfigurationChanged += new EventHandler<ActiveConfigurationChangedEventArgs>(updatesolutionchangedlistener_ActiveConfigurationChanged);
        }
       
        /// <summary>
        /// Walks up the parents until the project node, prefixing each folder caption. For example,
        /// main.c inside src/drivers gives src\drivers\main.c, and a file directly under the
        /// project gives just its name.
        /// </summary>
        public string GetRelativePath()
        {
            string fileName = Path.GetFileName(ItemNode.GetMetadata(ProjectFileConstants.Include));
            for (HierarchyNode curParent = base.Parent; curParent != null && !(curParent is ProjectNode); curParent = curParent.Parent)
            {
                fileName = Path.Combine(curParent.Caption, fileName);
            }
            return fileName;
        }

        /// <summary>
        /// In the custom set, remove and delete defer to the debugging helper with the build flag,
        /// and compile is decided by IsCompileFileSelected. Any other custom command is supported,
        /// and enabled only when no build is in progress.
        /// </summary>
        protected override int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                if (cmd == AvrGccMenus.CommandRemoveFileFromProject.ID || cmd == AvrGccMenus.CommandDeleteFile.ID)
                {
                    return DebugMenuCommandManager.DisableMenuCommandsDuringDebugging(ref result, base.ProjectMgr.BuildInProgress);
                }

                if (cmd == AvrGccMenus.CommandCompileFile.ID)
                {
                    return IsCompileFileSelected(ref result);
                }

                result |= QueryStatusResult.SUPPORTED;

                if (ProjectMgr != null)
                {
                    if (!ProjectMgr.BuildInProgress)
                        result |= QueryStatusResult.ENABLED;
                }
                return VSConstants.S_OK;
            }

            if (guidCmdGroup == VsMenus.guidStandardCommandSet97 && cmd == CmdIdStandard97FileCommand)
            {
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                return VSConstants.S_OK;
            }

            return base.QueryStatusOnNode(guidCmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid guidCmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // A node without a project manager throws instead of dispatching any command.
            if (ProjectMgr == null)
            {
                throw new InvalidOperationException();
            }

            if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                switch (cmd)
                {
                    case CmdIdRemoveFileFromProject:
                        return RemoveFileFromProject();
                    case CmdIdDeleteFile:
                        return DeleteFileFromProject();
                    case CmdIdCompileFile:
                        return CompileSelectedFiles();
                    default:
                        return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
                }
            }
            else
            {
                return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
            }
        }

        /// <summary>
        /// While the IDE is in debug mode, a missing file is checked without showing a message;
        /// otherwise showMessage passes through unchanged.
        /// </summary>
        protected override bool IsFileOnDisk(bool showMessage)
        {
            if (showMessage)
            {
                showMessage = ShellServices.DTE().Mode != vsIDEMode.vsIDEModeDebug;
            }
            return base.IsFileOnDisk(showMessage);
        }

        /// <summary>
        /// Example: caption Main.C gives ".c" and the GCC properties, while readme.txt falls back
        /// to the base properties.
        /// </summary>
        protected override NodeProperties CreatePropertiesObject()
        {
            string fileExt = Path.GetExtension(this.Caption).ToLower();

            if (supportedExtensions.Any(x=>x.Equals(fileExt)))
            {
                return new AvrGccDependentFileNodeProperties(this,this.projectnode);
            }

            return base.CreatePropertiesObject();
        }
        
        /// <summary>
        /// Removing a newly built delegate works because delegate equality compares target and
        /// method. Exceptions from the listener's Dispose are swallowed so base disposal still
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                updatesolutionchangedlistener.ActiveConfigurationChanged -= new EventHandler<ActiveConfigurationChangedEventArgs>(updatesolutionchangedlistener_ActiveConfigurationChanged);
                try
                {
                    updatesolutionchangedlistener.Dispose();
                }
                catch (Exception)
                { }
            }
            base.Dispose(disposing);
        }

        protected override int ExecCommandIndependentOfSelection(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, out bool handled)
        {
            return base.ExecCommandIndependentOfSelection(cmdGroup, cmdId, cmdExecOpt, vaIn, vaOut, commandOrigin, out handled);
        }

        /// <summary>
        /// Output files are deleted first, using the relative path computed from the node's current
        /// parents.
        /// </summary>
        public override void Remove(bool removeFromStorage)
        {
            ProjectMgmtHelper.DeleteOutputFiles(GetRelativePath(), projectnode);
            base.Remove(removeFromStorage);
        }

	    /// <summary>
	    /// Only OK calls Remove(true), which also deletes output files through the override; Cancel
	    /// still returns S_OK. S_FALSE comes only after an exception, which is reported as a
	    /// warning status.
	    /// </summary>
	    private int DeleteFileFromProject()
        {
            try
            {
                string message = string.Format("Permanently delete file {0} ?", this.FileName);
                const string title = "";
                OLEMSGICON icon = OLEMSGICON.OLEMSGICON_INFO;
                OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL;
                OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
                int result = VsShellUtilities.ShowMessageBox(base.ProjectMgr.Site, message, title, icon, buttons, defaultButton);
                if (result == (int)VSConstants.MessageBoxResult.IDOK)
                {
                    this.Remove(true);
                }
                return VSConstants.S_OK;
            }
            catch
            {
                ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(12000, global::ObvaFen.Services.StatusSeverity.Warning, "Could not delete file"));
            }
            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Deletes output files and excludes the item from the project without removing the file
        /// from storage; any failure is reported as a warning and returns S_FALSE.
        /// </summary>
        private int RemoveFileFromProject()
        {
            try
            {
                ProjectMgmtHelper.DeleteOutputFiles(GetRelativePath(), projectnode);
                this.ExcludeFromProject();
                return VSConstants.S_OK;
            }
            catch
            {
                ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(12000, global::ObvaFen.Services.StatusSeverity.Warning, "Could not remove file from project"));
            }
            return VSConstants.S_FALSE;
        }

        private int CompileSelectedFiles()
        {
            projectnode.GetSelectedNodes();

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Enables compile only when every selected node's lower-cased extension is one the project
        /// language can compile. For example, selecting a.c and b.h leaves it disabled if ".h" is
        /// not compilable, and an empty selection passes All and enables it. During a build the
        /// result is left unchanged; exceptions are reported as an error and give S_FALSE.
        /// </summary>
        private int IsCompileFileSelected(ref QueryStatusResult result)
        {
            try
            {
                if (base.ProjectMgr.BuildInProgress)
                {
                    return VSConstants.S_OK;
                }
                IList<HierarchyNode> selectedNodes = base.ProjectMgr.GetSelectedNodes();
                Func<HierarchyNode, bool> filter = node =>
                {
                    string toLowerInvariant = Path.GetExtension(node.Caption).ToLowerInvariant();
                    return projectnode.Language.GetCompilableFileExtensions().Contains(toLowerInvariant);
                };
                if (selectedNodes.All(filter))
                {
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                }
            }
            catch (Exception ex2)
            {
                global::ObvaFen.Services.Status status = new global::ObvaFen.Services.Status(12000, global::ObvaFen.Services.StatusSeverity.Error, string.Format(Resources.CouldNotCompareSoftwareFrameworkFiles, ex2.Message), ex2.InnerException);
                global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(status);
                return VSConstants.S_FALSE;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Ignores events without a hierarchy. Otherwise it queries this node's state in the
        /// solution explorer with mask 2, and when 2 comes back it applies the bold and
        /// expand-folder flags.
        /// </summary>
        private void updatesolutionchangedlistener_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            if (e.Hierarchy == null)
                return;

            uint state;
            IVsUIHierarchyWindow hierarchyWindow = VsShellUtilities.GetUIHierarchyWindow(ProjectMgr.Site, HierarchyNode.SolutionExplorer);
            if (hierarchyWindow != null)
            {
                hierarchyWindow.GetItemState((IVsUIHierarchy)this, ID, 0x00000002, out state);
                if (state == 2)
                {
                    hierarchyWindow.ExpandItem((IVsUIHierarchy)this, ID, EXPANDFLAGS.EXPF_BoldItem);
                    hierarchyWindow.ExpandItem((IVsUIHierarchy)this, ID, EXPANDFLAGS.EXPF_ExpandFolder);
                }
            }
        }
    }
}
