/*
 * Registers the GCC project's extra menu commands with the OLE menu command service. Nine commands
 * in the GCC command group are created. Each is wired to the shared OnMenuCommand handler for
 * execution and to OnBeforeQueryStatus for status, so those handlers decide which commands appear
 * and what they do. The build, rebuild, clean and copy-reference commands start out hidden.
 */
using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    // Avr menues
    public partial class AvrGccMenus : AvrMenus
    {
        protected override bool AddExtraMenuCommands()
        {
            // Every command below uses this one group GUID, so the ids from GccProjectConstants
            // only need to be unique within it.
            Guid cmdGroup = GuidAvrGccCmdSet;

            // AddExistingFolderCommand
            CommandID folderCmd = new CommandID(cmdGroup, GccProjectConstants.IDG_AvrGccAddFolder);
            // OnMenuCommand receives every command registered below and must tell them apart by
            // their CommandID.
            OleMenuCommand menuCommand = new OleMenuCommand(this.OnMenuCommand, folderCmd);
            // Each command subscribes to BeforeQueryStatus before it is added, so the shared
            // status handler can adjust visibility and enablement whenever the shell asks.
            menuCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            OleMenuCmdService.AddCommand(menuCommand);

            // ExcludeFolderSelectedInProject
            CommandID excludeFolderInProject = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccExcludeFolderFromProject);
            OleMenuCommand excludeFileMenuCommand = new OleMenuCommand(this.OnMenuCommand, excludeFolderInProject);
            excludeFileMenuCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            OleMenuCmdService.AddCommand(excludeFileMenuCommand);

            // DeleteFolderSelectedInProject
            CommandID deleteFolderInProject = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccDeleteFolderFromProject);
            OleMenuCommand deleteFileMenuCommand = new OleMenuCommand(this.OnMenuCommand, deleteFolderInProject);
            deleteFileMenuCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            OleMenuCmdService.AddCommand(deleteFileMenuCommand);

            //AddReference
            CommandID addReference = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccAddReference);
            OleMenuCommand addReferenceCommand = new OleMenuCommand(this.OnMenuCommand, addReference);
            addReferenceCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            OleMenuCmdService.AddCommand(addReferenceCommand);

            // A second add-reference entry with its own id, registered the same way, so both
            // entries reach OnMenuCommand.
            CommandID addReferenceProject = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccAddReferenceProject);
            OleMenuCommand addReferenceProjectCommand = new OleMenuCommand(this.OnMenuCommand, addReferenceProject);
            addReferenceProjectCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            OleMenuCmdService.AddCommand(addReferenceProjectCommand);


            //Build Project
            CommandID projectBuildCmdID = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccProjectBuild);
            OleMenuCommand projectBuildCommand = new OleMenuCommand(this.OnMenuCommand, projectBuildCmdID);
            projectBuildCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            // Starting invisible keeps this command out of menus unless the status handler turns
            // visibility on.
            projectBuildCommand.Visible = false;
            OleMenuCmdService.AddCommand(projectBuildCommand);

            //Rebuild Project
            CommandID projectRebuildCmdID = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccProjectRebuild);
            OleMenuCommand projectRebuildCommand = new OleMenuCommand(this.OnMenuCommand, projectRebuildCmdID);
            projectRebuildCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            projectRebuildCommand.Visible = false;
            OleMenuCmdService.AddCommand(projectRebuildCommand);

            //Clean Project
            CommandID projectCleanCmdID = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccProjectClean);
            OleMenuCommand projectCleanCommand = new OleMenuCommand(this.OnMenuCommand, projectCleanCmdID);
            projectCleanCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            projectCleanCommand.Visible = false;
            OleMenuCmdService.AddCommand(projectCleanCommand);

            //Copy reference
            CommandID copyReferenceCmdID = new CommandID(cmdGroup, GccProjectConstants.IDM_AvrGccCopyReference);
            OleMenuCommand copyReferencereferenceCommand = new OleMenuCommand(this.OnMenuCommand, copyReferenceCmdID);
            copyReferencereferenceCommand.BeforeQueryStatus += this.OnBeforeQueryStatus;
            copyReferencereferenceCommand.Visible = false;
            OleMenuCmdService.AddCommand(copyReferencereferenceCommand);

            // Always returns true; an exception from AddCommand would propagate instead.
            return true;
        }
    }
}
