namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    using System;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.Management;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// defines the AssemblerFileNode . 
    /// AssemblerFileNode encapsulate functionality to hold meta info about files in the project.
    /// </summary>
    internal class AssemblerFileNode : AvrFileNode
    {
        #region fields
        /// <summary>
        /// instance of element value change listener
        /// </summary>
        SelectionElementValueChangedListener selectionChangedListener;
        #endregion

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblerFileNode" /> class.
        /// </summary>
        /// <param name="root">
        /// The root.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        internal AssemblerFileNode(ProjectNode root, Microsoft.VisualStudio.Project.ProjectElement e)
            : base(root, e)
        {
            // The listener is built from the root's OLE service provider, so root must already be
            // sited when a file node is created.
            this.selectionChangedListener = new SelectionElementValueChangedListener(new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((HierarchyNode)root).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider))), root);
            this.selectionChangedListener.Init();
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns the relative path of the source file
        /// </summary>
        /// <returns>
        /// relative path of the source file
        /// </returns>
        public string GetRelativePath()
        {
            return this.ItemNode.GetMetadata(ProjectFileConstants.Include);
        }

        /// <summary>
        /// Uses the menus ids defined in the assembler command set
        /// </summary>
        /// <param name="guidCmdGroup">
        /// The guid Cmd Group.
        /// </param>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <param name="pCmdText">
        /// Pointer to OLECMDTEXT structure.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// Status result
        /// </returns>
        protected override int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            // Commands in the assembler command set are answered here and never reach the base
            // class.
            if (guidCmdGroup == AssemblerMenus.guidAssemblerCmdSet)
            {
                // "delete"
                if ((int)cmd == AssemblerMenus.DeleteFile.ID ||
                     (int)cmd == AssemblerMenus.RemoveFileFromProject.ID)
                {
                    // Delete and remove are handled by the debug manager, which takes the current
                    // build state into account.
                    return DebugMenuCommandManager.DisableMenuCommandsDuringDebugging(
                        ref result,
                        this.ProjectMgr.BuildInProgress);
                }

                // Commands are supported for this node
                result |= QueryStatusResult.SUPPORTED;

                // Other commands stay visible but are disabled while a build runs.
                if (this.ProjectMgr != null && !this.ProjectMgr.BuildInProgress)
                {
                    result |= QueryStatusResult.ENABLED;
                }

                return VSConstants.S_OK;
            }

            return base.QueryStatusOnNode(guidCmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Executes the commands on the the node. Evaluates the passed parameters.
        /// </summary>
        /// <param name="guidCmdGroup">The unique identifier for the command group.</param>
        /// <param name="cmd">The command identifier.</param>
        /// <param name="nCmdexecopt">The command execution options.</param>
        /// <param name="pvaIn">A pointer to the VARIANTARG structure that contains input arguments.</param>
        /// <param name="pvaOut">A pointer to a VARIANTARG structure to receive command output.</param>
        /// <returns>A result code indicating success or failure.</returns>
        protected override int ExecCommandOnNode(
            Guid guidCmdGroup,
            uint cmd,
            uint nCmdexecopt,
            IntPtr pvaIn,
            IntPtr pvaOut)
        {
            // Every command path below dereferences ProjectMgr, so execution is refused outright
            // without it.
            if (this.ProjectMgr == null)
            {
                throw new InvalidOperationException();
            }

            if (guidCmdGroup == AssemblerMenus.guidAssemblerCmdSet)
            {
                if ((int)cmd == AssemblerMenus.SetAsEntry.ID)
                {
                    try
                    {
                        // We want to have it relative to the project directory
                        ((AssemblerNode)this.ProjectMgr).SetEntryFile(this.GetRelativePath());
                        ATServiceProvider.StatusService.ReportStatus(
                            new global::ObvaFen.Services.Status(
                                11000, 
                                global::ObvaFen.Services.StatusSeverity.Warning, 
                                this.GetRelativePath() + " set as EntryFile 4"));
                        return VSConstants.S_OK;
                    }
                    catch
                    {
                        ATServiceProvider.StatusService.ReportStatus(
                            new global::ObvaFen.Services.Status(
                                11000, 
                                global::ObvaFen.Services.StatusSeverity.Warning, 
                                this.GetRelativePath() + "Could not define EntryFile"));
                        return 1;
                    }
                }

                if ((int)cmd == AssemblerMenus.RemoveFileFromProject.ID)
                {
                    try
                    {
                        string path = this.GetRelativePath();
                        // A relative include is joined to the project folder with a backslash so
                        // it can be compared with the stored EntryFile value. For example,
                        // "src\a.asm" in "C:\P" becomes "C:\P\src\a.asm". The comparison is exact
                        // and case-sensitive.
                        var absolutepath = Path.IsPathRooted(path) ? path : this.ProjectMgr.ProjectFolder + @"\" + path;

                        // The entry file setting is cleared before exclusion so the project never
                        // points at a file it no longer contains.
                        if (absolutepath == this.ProjectMgr.GetProjectProperty("EntryFile", resetCache: false))
                        {
                            this.ProjectMgr.SetProjectProperty("EntryFile", String.Empty);
                        }

                        this.ExcludeFromProject();
                        return VSConstants.S_OK;
                    }
                    catch
                    {
                        ATServiceProvider.StatusService.ReportStatus(
                            new global::ObvaFen.Services.Status(
                                11000, 
                                global::ObvaFen.Services.StatusSeverity.Warning, 
                                "Could not remove file from project"));
                        return 1;
                    }
                }

                if ((int)cmd == AssemblerMenus.DeleteFile.ID)
                {
                    try
                    {
                        string message = "Permanently delete " + this.FileName + "?";
                        string title = string.Empty;

                        OLEMSGICON icon = OLEMSGICON.OLEMSGICON_INFO;
                        OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL;
                        OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
                        // The file is removed only on OK; Cancel still returns S_OK, since the
                        // command itself ran successfully.
                        if (VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, message, title, icon, buttons, defaultButton) == (int)DialogResult.OK)
                        {
                            this.Remove(true);
                        }
                        
                        return VSConstants.S_OK;
                    }
                    catch
                    {
                        ATServiceProvider.StatusService.ReportStatus(
                            new global::ObvaFen.Services.Status(
                                11000, 
                                global::ObvaFen.Services.StatusSeverity.Warning, 
                                "Could not delete file"));
                        return 1;
                    }
                }
            }

            return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Removes the file from disk and the entry on the project file.
        /// </summary>
        /// <param name="removeFromStorage">true if the file is to be removed from disk.</param>
        public override void Remove(bool removeFromStorage)
        {
            // The entry file is cleared and the project marked dirty before the base removal,
            // while the node's include metadata is still available to read.
            this.ResetEntryFileToNone();
            this.ProjectMgr.SetProjectFileDirty(true);

            base.Remove(removeFromStorage);
        }

        /// <summary>
        /// Message for Default action to be executed when user double-clicks
        /// </summary>
        protected override void DoDefaultAction()
        {
            base.DoDefaultAction();

            this.RefreshIcon();
        }

        /// <summary>
        /// To draw the icon for the node
        /// </summary>
        /// <param name="open">
        /// true if the content is open.
        /// </param>
        /// <returns>
        /// Returns the handle of the icon
        /// </returns>
        public override object GetIconHandle(bool open)
        {
            string entryFile = this.ProjectMgr.GetProjectProperty("EntryFile");

            // The entry file gets its own icon; this match ignores case, unlike the exact
            // comparison used when clearing the entry file.
            if (this.Url.Equals(entryFile, StringComparison.OrdinalIgnoreCase))
            {
                return this.ProjectMgr.ImageHandler.GetIconHandle(56);
            }

            return base.GetIconHandle(open);
        }

        /// <summary>
        /// Determines whether the given file extension is a supported extension for this file node.
        /// </summary>
        /// <param name="toolchainName">Name of the tool chain.</param>
        /// <param name="toolchainFlavour">The tool chain flavour.</param>
        /// <param name="language">The scripting language of this toolchain object.</param>
        /// <returns><c>true</c> if the given extension is a supported one; otherwise, <c>false</c>.</returns>
        protected override bool IsSupportedExtension(string toolchainName, string toolchainFlavour, string language)
        {
            var assemblerToolchain = ATServiceProvider.ToolchainService.GetAssemblerToolchain(toolchainName, toolchainFlavour);

            // Extensions are compared exactly as Path.GetExtension returns them, including the
            // leading dot. An unknown toolchain means no extension is supported.
            return assemblerToolchain != null
                ? assemblerToolchain.Assembler.SupportedInputFileExtensions.Contains(Path.GetExtension(this.FileName))
                : false;
        }

        /// <summary>
        /// Resets the entry file to none.
        /// </summary>
        private void ResetEntryFileToNone()
        {
            string path = this.GetRelativePath();
            var absolutepath = Path.IsPathRooted(path) ? path : this.ProjectMgr.ProjectFolder + @"\" + path;

            if (absolutepath == this.ProjectMgr.GetProjectProperty("EntryFile", resetCache: false))
            {
                this.ProjectMgr.SetProjectProperty("EntryFile", string.Empty);
            }
        }
        #endregion
    }
}
