// The project operations of the pack component actions, through the project's automation object.
using System;
using System.IO;
using EnvDTE;
using ObvaFen.Services;

namespace Acme.Utils
{
    public static class DteProjectUtils
    {
        /// <summary>
        /// The project folder that holds the components' config files.
        /// </summary>
        public const string ProjectConfigFolderName = "config";

        /// <summary>
        /// Closes, without saving, an editor that has the file open, so that writing the file is not undone by it.
        /// </summary>
        public static void CloseImportedDocumentIfOpen(Project project, string filePath)
        {
            if (project == null || project.DTE == null || string.IsNullOrEmpty(filePath))
            {
                return;
            }
            var fullPath = Path.GetFullPath(filePath);
            foreach (Document document in project.DTE.Documents)
            {
                if (string.Equals(Path.GetFullPath(document.FullName), fullPath, StringComparison.OrdinalIgnoreCase))
                {
                    document.Close(vsSaveChanges.vsSaveChangesNo);
                    return;
                }
            }
        }

        /// <summary>
        /// A property of a studio project, or null for another kind of project.
        /// </summary>
        public static string GetProjectProperty(Project project, string propertyName)
        {
            var handle = project == null ? null : project.Object as IProjectHandle;
            return handle == null ? null : handle.GetProperty(propertyName);
        }

        public static void SetPropertyValue(Project project, string propertyName, string value)
        {
            var handle = project == null ? null : project.Object as IProjectHandle;
            if (handle == null)
            {
                throw new InvalidOperationException("The project does not take properties: " + (project == null ? string.Empty : project.Name));
            }
            handle.SetProperty(propertyName, value);
        }

        /// <summary>
        /// The item of the given kind (physical file or folder) and name (any case) among the items, or null.
        /// </summary>
        public static ProjectItem GetProjectItem(string name, ProjectItems projectItems, string kind, out bool found)
        {
            found = false;
            if (projectItems == null)
            {
                return null;
            }
            foreach (ProjectItem item in projectItems)
            {
                if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase) && string.Equals(item.Kind, kind, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    return item;
                }
            }
            return null;
        }
    }
}
