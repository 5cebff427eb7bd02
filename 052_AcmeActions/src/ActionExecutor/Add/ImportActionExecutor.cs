/*
 * Copies a source file into the project and adds it as a project item. Files with the Config
 * attribute go to the project config folder under their own file name, and other files go to the
 * destination path from the action info. Execute closes any open document for the target, copies
 * the file over it and registers it through the item collection that GetProjectItemsObject
 * returns.
 */
using Acme.Actions.ActionInfo.Add;
using Acme.DataModel.Model;
using Acme.Utils;
using EnvDTE;
using System;
using System.IO;

namespace Acme.Actions.ActionExecutor.Add
{
    public class ImportActionExecutor : ComponentActionExecutor
    {
        /// <summary>
        /// Public and readonly, so callers can read the action info after construction.
        /// </summary>
        public readonly ImportActionInfo _ImportActionInfo;
        public ImportActionExecutor(ImportActionInfo importActionInfo)
        {
            _ImportActionInfo = importActionInfo;
        }

        public override void Execute(Object projectObject)
        {
            try
            {
                // Direct cast: an object that is not a Project throws here, and the catch below
                // wraps the error.
                Project project = (Project)projectObject;
                if (project != null)
                {
                    string fileToAdd = _ImportActionInfo.SourcePath;
                    string projectItemToAdd = _ImportActionInfo.DestinationPath.ReplaceWithAltDirectorySeparator();

                    if (_ImportActionInfo.File.Attribute == AcmeFileAttributeEnum.Config)
                    {
                        // For example, a config file at C:\src\board.h goes to the config folder
                        // as board.h, and DestinationPath is ignored.
                        projectItemToAdd = Path.Combine(DteProjectUtils.ProjectConfigFolderName, new FileInfo(_ImportActionInfo.SourcePath).Name).ReplaceWithAltDirectorySeparator();
                    }

                    string pathOfFileInProject;
                    var projectItemsObject = GetProjectItemsObject(project, projectItemToAdd, out pathOfFileInProject);

                    string sourceFilePath = fileToAdd;

                    DteProjectUtils.CloseImportedDocumentIfOpen(project, pathOfFileInProject);

                    CopyFile(sourceFilePath, pathOfFileInProject);
                    projectItemsObject.AddFromFile(pathOfFileInProject);
                }
            }
            catch (Exception ex)
            {
                // Passes on the inner exception of the caught exception, not the caught exception
                // itself.
                throw new Exception(string.Format("Import file Operation failed {0}", ex.Message), ex.InnerException);
            }
        }
    }
}
