/*
 * Saves a .bak copy of one modified project file. GetSourceFilePath builds the file's full path
 * from the project directory, and config files are located through their relative config path.
 * Execute copies the file only if it exists.
 */
using Acme.Actions.ActionInfo.Backup;
using Acme.Utils;
using EnvDTE;
using System;
using System.IO;

namespace Acme.Actions.ActionExecutor.Backup
{
    public class BackupActionExecutor : ComponentActionExecutor
    {
        private readonly BackUpActionInfo _backUpActionInfo;

        public BackupActionExecutor(BackUpActionInfo backUpActionInfo)
        {
            _backUpActionInfo = backUpActionInfo;
        }

        public override void Execute(Object project)
        {
            try
            {
                Project projectItem = project as Project;
                if (projectItem != null)
                {
                    string sourceFilePath = GetSourceFilePath(projectItem);
                    // A missing file means no backup and no error; this includes the empty path
                    // returned when no modified item is set.
                    if (File.Exists(sourceFilePath))
                    {
                        // The suffix is added to the whole file name, so main.c becomes
                        // main.c.bak, and any earlier backup is overwritten.
                        string destFilePath = string.Format("{0}.bak", sourceFilePath);
                        File.Copy(sourceFilePath, destFilePath, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message of the caught exception is kept in the new exception.
                throw new Exception(string.Format("Failed to take Back up for the file {0}. {1}", _backUpActionInfo.ModifiedFileItem.Name, e.Message));
            }
        }

        private string GetSourceFilePath(Project projectNode)
        {
            string projectDirectory = Path.GetDirectoryName(projectNode.FullName);
            if (_backUpActionInfo.ModifiedFileItem != null)
            {
                if (_backUpActionInfo.ModifiedFileItem.IsConfigFile)
                {
                    // Config files are located through Utilities.GetRelativeConfigFilePath, not by
                    // their bare name.
                    return Path.Combine(projectDirectory, Utilities.GetRelativeConfigFilePath(_backUpActionInfo.ModifiedFileItem.Name));
                }
                else
                {
                    return Path.Combine(projectDirectory, _backUpActionInfo.ModifiedFileItem.Name);
                }
            }
            // Returned when there is no modified item; Execute then finds no file and does
            // nothing.
            return string.Empty;
        }
    }
}
