/*
 * Implements IOManager by passing each call straight to System.IO, so the action code can also be
 * given another IOManager.
 */
using System.IO;
using System.Linq;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    class FileAndDirectoryIO : IOManager
    {
        #region File and Directory Utility functions
        public void CreateDirectory(string Path)
        {
            Directory.CreateDirectory(Path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool DirectoryEmpty(string path)
        {
            // Stops at the first entry found, and throws if the directory does not exist, which is
            // why callers check DirectoryExists first.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        public void CopyFile(string source, string destination)
        {
            // Does not overwrite an existing destination.
            File.Copy(source, destination);
        }

        public bool IsFileExists(string filename)
        {
            return File.Exists(filename);
        }

        public string ReadAllTextFromFile(string file)
        {
            return File.ReadAllText(file);
        }

        public void WriteAllTextToFile(string file, string content)
        {
            File.WriteAllText(file, content);
        }
        #endregion
    }
}
