using System;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    public static class ObjProjectUtilities
    {
        private const string DefaultProjectName = "ObjProject";

        /// <summary>
        /// The user's documents folder.
        /// </summary>
        public static string GetDefaultBaseFolderForProjectCreation()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// ObjProject, ObjProject1, ... : the first name with no folder of that name in the base folder.
        /// </summary>
        public static string GetDefaultProjectNameForProjectCreation()
        {
            string baseFolder = GetDefaultBaseFolderForProjectCreation();
            string name = DefaultProjectName;
            for (int i = 1; Directory.Exists(Path.Combine(baseFolder, name)); i++)
            {
                name = DefaultProjectName + i;
            }
            return name;
        }
    }
}
