using System;
using System.Collections.Generic;
using System.IO;
using ObvaFen.Services;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.ComponentManagerUI
{
    public class FileBackupHandler : IFileBackupHandler
    {
        /// <summary>
        /// Appended after the existing extension, so "main.c" becomes "main.c.studiobackup" and
        /// files differing only by extension keep separate backups.
        /// </summary>
        private const string BackupFileExtension = ".studiobackup";
        private readonly IProjectHandle _projectHandle;

        public FileBackupHandler(IProjectHandle projectHandle)
        {
            _projectHandle = projectHandle;
        }

        /// <summary>
        /// Take back up of all files that are supposed to get overridden
        /// </summary>
        /// <param name="files">list of files to be backed up</param>
        public void BackupFiles(IEnumerable<String> files)
        {
            foreach(var file in files)
            {
                BackupFile(file);
            }
        }

        /// <summary>
        /// Failures are reported to the status service rather than thrown, so an upgrade is never
        /// stopped by a failed backup.
        /// </summary>
        public void BackupProjectFile()
        {
            if(_projectHandle != null)
            {
                IVsProject3 proj = _projectHandle.GetUnderlyingProject();
                if (proj != null)
                {
                    string projectFilePath = string.Empty;
                    try
                    {
                        proj.GetMkDocument(VSConstants.VSITEMID_ROOT, out projectFilePath);
                        if (!string.IsNullOrEmpty(projectFilePath))
                        {
                            BackupFile(projectFilePath);
                        }
                    }
                    catch
                    {
                        ATServiceProvider.StatusService.ReportError("Could not take backup of project file");
                    }
                }
            }
        }

        /// <summary>
        /// Take back up of file by copying the file and adding a backup extension
        /// </summary>
        /// <param name="file">file that is supposed to be backed up</param>
        private static void BackupFile(string file)
        {
            try
            {
                var currentExtension = Path.GetExtension(file);
                var backupFile = Path.ChangeExtension(file, currentExtension + BackupFileExtension);
                // Overwrites any earlier backup, so only the state from the latest approved change
                // is kept.
                File.Copy(file, backupFile, true);
            }
            catch (Exception e)
            {
                ATServiceProvider.StatusService.ReportError(string.Format("Failed to take back up of {0} : {1}", file, e.Message));
            }
        }
    }
}
