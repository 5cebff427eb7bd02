/*
 * Defines backing up a set of files or the project file.
 */
using System.Collections.Generic;

namespace Teltarex.ComponentManagerUI
{
    public interface IFileBackupHandler
    {
        void BackupFiles(IEnumerable<string> files);

        void BackupProjectFile();
    }
}
