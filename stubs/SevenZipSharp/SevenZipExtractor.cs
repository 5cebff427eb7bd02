// Stand-in for the 7z archive library (outside code, not served by any registry): extracting a 7z
// archive into a folder, with an event per file; the reading is handed on to the served SharpCompress.
using System;
using System.IO;
using SharpCompress.Archives.SevenZip;

namespace SevenZip
{
    public abstract class SevenZipBase
    {
        /// <summary>
        /// The native 7z library's path. The managed reader needs no native library, so it is only kept.
        /// </summary>
        public static string LibraryPath { get; private set; }

        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }
    }

    public struct ArchiveFileInfo
    {
        public string FileName { get; set; }
    }

    public class FileInfoEventArgs : EventArgs
    {
        public FileInfoEventArgs(ArchiveFileInfo fileInfo)
        {
            FileInfo = fileInfo;
        }

        public ArchiveFileInfo FileInfo { get; private set; }
    }

    public class FileOverwriteEventArgs : EventArgs
    {
        public FileOverwriteEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public sealed class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private readonly SevenZipArchive archive;

        public SevenZipExtractor(string archiveFullName)
        {
            archive = SevenZipArchive.Open(archiveFullName);
        }

        public event EventHandler<FileInfoEventArgs> FileExtractionStarted;
        public event EventHandler<FileInfoEventArgs> FileExtractionFinished;
        /// <summary>
        /// Raised before a file that is already in the target folder is overwritten.
        /// </summary>
        public event EventHandler<FileOverwriteEventArgs> FileExists;

        public void ExtractArchive(string directory)
        {
            using (var reader = archive.ExtractAllEntries())
            {
                while (reader.MoveToNextEntry())
                {
                    string path = Path.Combine(directory, reader.Entry.Key);
                    if (reader.Entry.IsDirectory)
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }

                    var info = new ArchiveFileInfo { FileName = reader.Entry.Key };
                    FileExtractionStarted?.Invoke(this, new FileInfoEventArgs(info));
                    if (File.Exists(path))
                        FileExists?.Invoke(this, new FileOverwriteEventArgs(path));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (var output = File.Create(path))
                        reader.WriteEntryTo(output);
                    FileExtractionFinished?.Invoke(this, new FileInfoEventArgs(info));
                }
            }
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
