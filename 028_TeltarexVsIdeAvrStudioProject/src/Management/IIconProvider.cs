namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using Microsoft.VisualStudio.Project;

    /// <summary>
    /// This interface will be used by project extensions to provide icon to their own file.
    /// There should be no such file icon functionality in Platform.
    /// </summary>
    public interface IIconProvider
    {
        /// <summary>
        /// Determines whether file has icon.
        /// </summary>
        /// <param name="fileNode">file node</param>
        /// <param name="dirty">dirty or readonly file</param>
        /// <returns>true if <see cref="FileNode"/> has associated icon .</returns>
        bool HasValidFileIcon(Microsoft.VisualStudio.Project.FileNode fileNode, bool dirty = false);

        /// <summary>
        /// Gets file icon.
        /// </summary>
        /// <param name="fileNode">file node</param>
        /// <param name="dirty">dirty or readonly file</param>
        /// <returns>Icon handle</returns>
        object GetFileIconHandle(Microsoft.VisualStudio.Project.FileNode fileNode, bool dirty = false);

        /// <summary>
        /// Determines whether folder has icon.
        /// </summary>
        /// <param name="folderNode">folder node</param>
        /// <param name="open">if folder is opened in <see cref="Hierarchy"/> window</param>
        /// <returns>true if <see cref="FolderNode"/> has associated icon </returns>
        bool HasValidFolderIcon(Microsoft.VisualStudio.Project.FolderNode folderNode, bool open);

        /// <summary>
        /// Gets folder icon.
        /// </summary>
        /// <param name="folderNode">folder node</param>
        /// <param name="open">if folder is opened in <see cref="Hierarchy"/> window</param>
        /// <returns>Icon handle</returns>
        object GetFolderIconHandle(Microsoft.VisualStudio.Project.FolderNode folderNode, bool open);
    }
}
