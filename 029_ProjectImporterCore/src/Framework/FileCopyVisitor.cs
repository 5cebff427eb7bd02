using System.IO;

using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Shell; 

namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Copies project files into the matching place under the destination root, following their
    /// position under the source root.
    /// </summary>
    class FileCopyVisitor : ISourceTreeVisitor
    {
        readonly string sourceRootFolder;
        readonly string destinationRootFolder;

        public FileCopyVisitor(string sourceRootFolder, string destinationRootFolder)
        {
            this.sourceRootFolder = sourceRootFolder; 
            this.destinationRootFolder = destinationRootFolder;
        }

        public void Visit(FolderNode folderNode)
        {
            // Don't try to scan the folder contents, in case they are not copied into the project.
            PackageUtilities.EnsureOutputPath(GetPathInDestination(folderNode.Path));
        }

        public void Visit(FileNode fileNode)
        {
            // Linked files are left where they are and never copied.
            if (fileNode.IsLink)
            {
                return;
            }

            // A missing source file is skipped without an error.
            if (!FileExists(fileNode.Path))
            {
                // target file does not exist. 
                return; 
            }

            var destinationPath = GetPathInDestination(fileNode.Path);
            // A file outside the source root keeps its absolute path, so source and destination
            // are the same and no copy is made.
            if (fileNode.Path != destinationPath)
            {
                // This are different folders. Copy the file to destination and proceed to add it to project. 
                CopyFile(fileNode.Path, destinationPath); 
            }
        }

        /// <summary>
        /// MakeRelative gives back a rooted path when the file is not under the source root. Such
        /// paths are returned as they are.
        /// </summary>
        private string GetPathInDestination(string path)
        {
            var relativePath = PackageUtilities.MakeRelative(sourceRootFolder, path);

            if (!Path.IsPathRooted(relativePath))
            {
                // This is a relative path. 
                return Path.Combine(destinationRootFolder, relativePath);
            }

            return relativePath;
        }

        /// <summary>
        /// Virtual so a subclass can replace the file-system access.
        /// </summary>
        internal virtual bool FileExists(string path)
        {
            return File.Exists(path); 
        }


        /// <summary>
        /// An existing file at the destination is overwritten.
        /// </summary>
        internal virtual void CopyFile (string source, string destination)
        {
            File.Copy(source, destination, true); 
        }
    }
}
