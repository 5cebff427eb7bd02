/*
 * Collects the path of every file node in visit order and ignores folders; with FolderNode.Accept
 * recursing, this lists all files under a tree.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class FileVisitor : ISourceTreeVisitor
    {
        private readonly List<string> filePaths = new List<string>();

        public IEnumerable<string> FilePaths
        {
            get { return filePaths; }
        }

        public void Visit(FolderNode folderNode)
        {
        }

        public void Visit(FileNode fileNode)
        {
            filePaths.Add(fileNode.Path);
        }
    }
}
