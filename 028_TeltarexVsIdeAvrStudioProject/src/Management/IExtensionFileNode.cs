namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using Microsoft.VisualStudio.Project;

    /// <summary>
    /// This interface enables external extension i.e. avr header to put file icon, context menu
    /// and association in project root.
    /// </summary>
    public interface IExtensionFileNode
    {
        /// <summary>
        /// Gets the supported file type of this file.
        /// </summary>
        string SupportedFileType { get; }

        /// <summary>
        /// Creates the file node based on project.
        /// </summary>
        /// <param name="projectNode">Avr project node</param>
        /// <param name="item">file in project</param>
        /// <returns>Avr file node</returns>
        AvrFileNode CreateFileNode(AvrProjectNode projectNode, ProjectElement item);
    }
}
