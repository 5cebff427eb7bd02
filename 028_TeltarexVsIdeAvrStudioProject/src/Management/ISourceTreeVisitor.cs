/*
 * Visitor for project source trees: one callback for folders, one for files.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public interface ISourceTreeVisitor
    {
        void Visit(FolderNode folderNode);

        void Visit(FileNode fileNode);
    }
}
