/*
 * Abstraction over the file-system calls of the component actions; TemplateFileAction checks,
 * creates, copies, reads and rewrites files only through it.
 */
using System.IO;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    interface IOManager
    {
        void CreateDirectory(string Path);
        bool DirectoryExists(string path);
        bool DirectoryEmpty(string path);
        void CopyFile(string source, string destination);
        bool IsFileExists(string filename);
        string ReadAllTextFromFile(string file);
        void WriteAllTextToFile(string file, string content);
    }
}
