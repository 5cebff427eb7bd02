/*
 * Writes RTE_Components.h into the project's config folder from an embedded template and adds it
 * to the project. Execute finds the file's path and the item collection that owns it, fills the
 * template with GetRteFileContents, closes any open document for the file, overwrites the file on
 * disk and registers it. GetRteFileContents reads the project from the field that Execute sets, so
 * it must run only after that assignment.
 */
using Acme.Actions.ActionInfo.Add;
using Acme.Utils;
using EnvDTE;
using System;
using System.Collections.Generic;
using System.IO;

namespace Acme.Actions.ActionExecutor.Add
{
    public class AddRteComponentDotHExecutor : ComponentActionExecutor
    {
        private readonly AddRteComponentsDotHInfo _addRteComponentsDotHInfo;
        /// <summary>
        /// Set by Execute and read by GetRteFileContents.
        /// </summary>
        private Project project;

        public AddRteComponentDotHExecutor(AddRteComponentsDotHInfo addRteComponentsDotHInfo)
        {
            _addRteComponentsDotHInfo = addRteComponentsDotHInfo;
        }
        public override void Execute(Object projectObject)
        {
            try
            {
                project = (Project)projectObject;
                // The direct cast throws for an object that is not a Project; only a null argument
                // reaches this return.
                if(project == null)
                {
                    return;
                }

                // The project-relative item path, with its separators switched by
                // ReplaceWithAltDirectorySeparator.
                string itemInProject = Path.Combine(DteProjectUtils.ProjectConfigFolderName, "RTE_Components.h").ReplaceWithAltDirectorySeparator();

                string pathOfFileInProject;
                var projectItemsObject = this.GetProjectItemsObject(project, itemInProject, out pathOfFileInProject);

                string fileContents = GetRteFileContents();

                // Closed before the write, because the next step replaces the file on disk.
                DteProjectUtils.CloseImportedDocumentIfOpen(project, pathOfFileInProject);
                File.WriteAllText(pathOfFileInProject, fileContents);
                projectItemsObject.AddFromFile(pathOfFileInProject);
            }
            catch ( Exception ex)
            {
                throw new Exception(string.Format("Creating RTE_Components.h Failed {0}", ex.Message), ex.InnerException);
            }
            
        }

        private string GetRteFileContents()
        {

            // Each $...$ token in the template is replaced by its value: the project name, the
            // project's avrdevice property, and the RTE content carried by the action info.
            var replacementDictionary = new Dictionary<string, string>()
            {
                { "$PROJECT_NAME$",     project.Name},
                { "$PROJECT_DEVICE_NAME$", DteProjectUtils.GetProjectProperty(project,"avrdevice")},
                { "$RTE_CONTENTS$", _addRteComponentsDotHInfo.RteContentFromComponent }
            };

            // Resource name of the template, looked up in the assembly that holds
            // IComponentActionExecutor.
            string artifactFileName = "Acme.Actions.ActionExecutor.Add.Template.RTE_Components";
            var contents = Utilities.GetEmbeddedResource<IComponentActionExecutor>(artifactFileName);

            return contents.Replace(replacementDictionary);
        }

    }
}
