/*
 * Collects the GCC project command ids. Some are literal hex values; others alias AvrGccMenus
 * constants, so both names refer to one id.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    /// <summary>
    /// Command ids of the GCC project commands in the command set GuidAvrGccCmdSet.
    /// </summary>
    public static class GccProjectConstants
    {
        public const int IDG_AvrGccAddFolder = 0x0105;
        public const int IDM_AvrGccExcludeFolderFromProject = AvrGccMenus.RemoveFolderID;
        public const int IDM_AvrGccDeleteFolderFromProject = AvrGccMenus.DeleteFolderId;
        public const int IDM_AvrGccAddReference = AvrGccMenus.AddLibrary;
        public const int IDM_AvrGccAddReferenceProject = 0x0126;
        public const int IDM_AvrGccCopyReference = AvrGccMenus.CopyLibrary;
        /// <summary>
        /// Build, Rebuild and Clean take the consecutive ids 0x0130 to 0x0132, so a new command
        /// must pick a value outside them.
        /// </summary>
        public const int IDM_AvrGccProjectBuild = 0x0130;
        public const int IDM_AvrGccProjectRebuild = 0x0131;
        public const int IDM_AvrGccProjectClean = 0x0132;
    }
}
