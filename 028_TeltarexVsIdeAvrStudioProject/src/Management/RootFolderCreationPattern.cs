namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Chooses how project folders are laid out on disk. The numeric values are explicit.
    /// </summary>
    public enum RootFolderCreationPattern
    {
        /// <summary>
        /// Reorganize the Folders on Disk in a similar pattern to what is seen in Solution explorer.
        /// </summary>
        MaintainOrginalFolderStructure = 0,

        /// <summary>
        /// Put folders into root of project
        /// </summary>
        OptimizedRoot = 1,

        /// <summary>
        /// No folders where added to the project tree
        /// </summary>
        NoFolders = 2
    }
}
