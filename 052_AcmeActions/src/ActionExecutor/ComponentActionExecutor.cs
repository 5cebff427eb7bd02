using System;
using System.IO;
using Acme.DataModel.Model;
using Acme.Utils;
using Acme.Utils.AcmeDebugStatus;
using EnvDTE;

namespace Acme.Actions.ActionExecutor
{
    /// <summary>
    /// Contains common functionality to perform operations on EDTE project
    /// </summary>
    public abstract class ComponentActionExecutor : IComponentActionExecutor
    {
        /// <summary>
        /// Kind identifier that marks a physical folder; it is compared without regard to case.
        /// </summary>
        private const string PhysicalFolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";

        public abstract void Execute(object project);

        /// <summary>
        /// Overwrites dst if it already exists; a missing src throws before dst is created or
        /// touched.
        /// </summary>
        protected void CopyFile(string src, string dst)
        {
            using (FileStream srcfileStream = new FileStream(src, FileMode.Open, FileAccess.Read))
            {
                using (FileStream dstFileStream = new FileStream(dst, FileMode.Create))
                {
                    srcfileStream.CopyTo(dstFileStream);
                }
            }
        }

        /// <summary>
        /// Returns the existing folder of this name, case-insensitive, or creates it; alreadyExists
        /// tells which. Null arguments throw.
        /// </summary>
        public static ProjectItem CreateFolder(string folderName, ProjectItems projectItems, out bool alreadyExists)
        {
            if (folderName == null)
                throw new ArgumentNullException("folderName");

            if (projectItems == null)
                throw new ArgumentNullException("projectItems");

            ProjectItem res = null;
            alreadyExists = false;
            foreach (ProjectItem projectItem in projectItems)
            {
                if (String.Compare(projectItem.Kind, PhysicalFolderKind, true) == 0 && String.Compare(projectItem.Name, folderName, true) == 0)
                {
                    res = projectItem;
                    alreadyExists = true;
                    break;
                }
            }
            if (!alreadyExists)
                res = projectItems.AddFolder(folderName, PhysicalFolderKind);

            return res;
        }

        /// <summary>
        /// Creates the directories on disk and the matching project folders for a path relative to
        /// the project; it returns the items collection that receives the file.
        /// </summary>
        protected ProjectItems GetProjectItemsObject(Project project, string destinationRelativePath, out string destinationPathInProjectFolder)
        {
            // For copying to folder, we need to start at project folder
            string projectFolderPath = Path.GetDirectoryName(project.FullName);
            // The absolute destination path, as "C:/proj/src/a.c" for "src/a.c".
            destinationPathInProjectFolder = Path.Combine(projectFolderPath, destinationRelativePath).ReplaceWithAltDirectorySeparator();

            //Create directory if it does not exist
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(destinationPathInProjectFolder));

            ProjectItems projectItems = project.ProjectItems;

            // Only '/' separates folders here, so a relative path that uses '\' is not split into
            // project folders.
            string[] pathElements = destinationRelativePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // For "src/drv/a.c" the folders src and drv are created and a.c is left out; a bare
            // file name creates no folders.
            if (pathElements.Length > 1)
            {
                // The last element is the file name itself, and we don't want to create a folder out of it.
                for (int i = 0; i < pathElements.Length - 1; i++)
                {
                    bool dummyValue;
                    // Create the folder if it does not exist, get it otherwise
                    projectItems = CreateFolder(pathElements[i], projectItems, out dummyValue).ProjectItems;
                }
            }

            // This object is used to add the specific file into project items
            return projectItems;
        }
    }
}
