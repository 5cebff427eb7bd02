/*
 * Defines the numeric command ids of the AVR GCC command set and wraps some of them as CommandID
 * values with the group GUID. The file node's ExecCommandOnNode switches on the raw ints, while
 * QueryStatusOnNode compares against the ID of these CommandID fields. Changing a value therefore
 * changes which handler runs and how its status is reported.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;
	using Microsoft.VisualStudio.Project;
	using System.ComponentModel.Design;

	partial class AvrGccMenus
	{
		internal const int SetAsEntryId = 0x0100;
		internal const int RemoveFileId = 0x0101;
		internal const int DeleteFileId = 0x0102;
		internal const int InvokeAppBuilderItemId = 0x0103;
		internal const int InvokeAppBuilderProjectId = 0x0104;
		internal const int RemoveFolderID = 0x0107;
		internal const int DeleteFolderId = 0x0108;
		internal const int CompileFileID = 0x0109;
		internal const int InvokeExampleProjectsHelp = 0x0110;
		internal const int InvokeExampleProjectAtHelpMenu = 0x0120;
		internal const int GotoImplementation = 0x0123;
		internal const int AddLibrary = 0x0125;
		internal const int CopyLibrary = 0x0127;
		internal const int PasteLibrary = 0x0129;
		internal const int CopyAsLibrary = 0x012A;


		/// <summary>
		/// This value equals GuidList.GuidAvrGccCmdSetString, but it is a separate literal, so both
		/// must be changed together.
		/// </summary>
		internal static readonly Guid GuidAvrGccCmdSet = new Guid("056316bf-31f9-4c1b-9c9f-91e6767b0eaf");
		internal static readonly CommandID CommandSetAsEntry = new CommandID(GuidAvrGccCmdSet, SetAsEntryId);
		internal static readonly CommandID CommandRemoveFileFromProject = new CommandID(GuidAvrGccCmdSet, RemoveFileId);
		internal static readonly CommandID CommandDeleteFile = new CommandID(GuidAvrGccCmdSet, DeleteFileId);
		internal static readonly CommandID CommandInvokeAppBuilderFromItemNode = new CommandID(GuidAvrGccCmdSet, InvokeAppBuilderItemId);
		internal static readonly CommandID CommandInvokeAppBuilderFromProjectNode = new CommandID(GuidAvrGccCmdSet, InvokeAppBuilderProjectId);
		internal static readonly CommandID CommandRemoveFolderFromProject = new CommandID(GuidAvrGccCmdSet, RemoveFolderID);
		internal static readonly CommandID CommandDeleteFolder = new CommandID(GuidAvrGccCmdSet, DeleteFolderId);
		/// <summary>
		/// Only some ids have CommandID wrappers; the others are used only as raw ints.
		/// </summary>
		internal static readonly CommandID CommandCompileFile = new CommandID(GuidAvrGccCmdSet, CompileFileID);

	}
}
