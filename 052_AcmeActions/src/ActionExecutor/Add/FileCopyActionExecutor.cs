/*
 * Copies a file into a folder named by Global.AcmeFolderName, next to the project file, and stores
 * the copy's project-relative path in a project property. Execute creates the folder if it is
 * missing, copies the file with CopyFile, then stores the relative path under the property name
 * given to the constructor.
 */
using Acme.Actions.ActionInfo.Add;
using Acme.Utils;
using EnvDTE;
using System;
using System.IO;

namespace Acme.Actions.ActionExecutor.Add
{
    public class FileCopyActionExecutor : ComponentActionExecutor
    {
        private readonly FileCopyActionInfo _FileCopyActionInfo;
        /// <summary>
        /// Name of the project property that receives the copied file's relative path.
        /// </summary>
        private readonly string _projectProperty;

        public FileCopyActionExecutor(FileCopyActionInfo FileCopyActionInfo, string projectProperty)
        {
            _FileCopyActionInfo = FileCopyActionInfo;
            _projectProperty = projectProperty;
        }

        public override void Execute(Object project)
        {
            try
            {
                // An argument that is not a Project is skipped without an error.
                Project projectNode = project as Project;
                if (projectNode != null)
                {
                    string acmeFolderPath = Path.Combine(Path.GetDirectoryName(projectNode.FullName), Global.AcmeFolderName);
                    string destFilePath = Path.Combine(acmeFolderPath, _FileCopyActionInfo.FileName);

                    if (!Directory.Exists(acmeFolderPath))
                    {
                        Directory.CreateDirectory(acmeFolderPath);
                    }

                    CopyFile(_FileCopyActionInfo.FilePath, destFilePath);

                    // Relative to the project directory: for a FileName "a.xml" this is the folder
                    // name joined with "a.xml".
                    string projectPropertyFilePath = Path.Combine(Global.AcmeFolderName, _FileCopyActionInfo.FileName);
                    DteProjectUtils.SetPropertyValue(projectNode, _projectProperty, projectPropertyFilePath);
                }
            }
            catch (Exception)
            {
                // The caught exception is dropped, and only the source path is reported.
                throw new Exception(string.Format("Failed to copy file {0} to project directory. Reconfiguration may not work", _FileCopyActionInfo.FilePath));
            }
        }
    }
}
