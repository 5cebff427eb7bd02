namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    using System;
    using System.ComponentModel.Design;

    /// <summary>
    /// The AssemblerMenus class contains references to the assembler menu commands.
    /// </summary>
    public sealed class AssemblerMenus
    {
        /// <summary>
        /// The assembler command set unique GUID.
        /// </summary>
        internal static readonly Guid guidAssemblerCmdSet = new Guid("8f42ab85-11d0-441a-a352-bfab423f387b");

        #region command IDs
        /// <summary>
        /// The deletefile command ID.
        /// </summary>
        internal static readonly CommandID DeleteFile = new CommandID(guidAssemblerCmdSet, 258);

        /// <summary>
        /// The RemoveFileFromProject command ID.
        /// </summary>
        internal static readonly CommandID RemoveFileFromProject = new CommandID(guidAssemblerCmdSet, 257);

        /// <summary>
        /// The SetAsEntry command ID.
        /// </summary>
        internal static readonly CommandID SetAsEntry = new CommandID(guidAssemblerCmdSet, 256);

        /// <summary>
        /// The RemoveFolderFromProject command ID.
        /// </summary>
        internal static readonly CommandID RemoveFolderFromProject = new CommandID(guidAssemblerCmdSet, 259);

        /// <summary>
        /// The DeleteFolder command ID.
        /// </summary>
        internal static readonly CommandID DeleteFolder = new CommandID(guidAssemblerCmdSet, 260);
        #endregion
    }
}
