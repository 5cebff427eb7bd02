/*
 * Implements the import helpers on the local file system and the shell: it lists template
 * subfolders, builds the installed and per-user template paths, copies a template and passes zip
 * validation to ImportProjectTemplateValidation. The methods keep no state of their own, so they
 * can be called in any order.
 */
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Teltarex.ImportProjectTemplate
{
    public class ProjectImporterUtils : IImportProjectUtils
    {
        private const int ShellFolderPropertyId = -9038;

        public IEnumerable<string> GetProjectTemplateSubFolders(string projectTemplateFolder)
        {
            DirectoryInfo parentDirectoryInfo = new DirectoryInfo(projectTemplateFolder);
            // A missing folder yields an empty list rather than an exception; otherwise only the
            // names of the direct subfolders are returned, not their full paths.
            if (parentDirectoryInfo.Exists)
            {
                return parentDirectoryInfo.GetDirectories("*", SearchOption.TopDirectoryOnly)
                                          .Select(dir => dir.Name);
            }
            else
            {
                return new List<string>();
            }
        }

        public string GetInstalledProjectTemplateFolder()
        {
            string rootDir = GetCurrentInstallationDirectory();

            // An empty or relative install directory is rejected, so the returned path is always
            // absolute.
            if (string.IsNullOrEmpty(rootDir) || !Path.IsPathRooted(rootDir))
            {
                throw new Exception("Unable to retrive Installation directory");
            }

            return Path.Combine(rootDir, "ProjectTemplates");
        }

        public string GetMyDoumentsProjectTemplateFolder()
        {
            string rootFolder = string.Empty;
            string myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            
            IVsShell vsShell = ShellServices.IVsShell();
            object installDirectoryObject = null;
            // The result code of GetProperty is ignored; when the shell is unavailable or returns
            // null, the path stops at the branded folder under Documents.
            if (vsShell != null) 
                vsShell.GetProperty(ShellFolderPropertyId, out installDirectoryObject);
            
            rootFolder = Path.Combine(myDocPath, Branding.DisplayName);

            if (installDirectoryObject != null)
                rootFolder = Path.Combine(rootFolder, installDirectoryObject.ToString());

            return rootFolder;
        }

        public string GetCurrentInstallationDirectory()
        {
            return Installation.GetInstallDirectory();
        }

        public bool FileCopy(string projectTemplateFilePath, string destinationFilePath)
        {
            if (!File.Exists(projectTemplateFilePath))
            {
                throw new FileNotFoundException(projectTemplateFilePath);
            }

            FileInfo destinationFileInfo = new FileInfo(destinationFilePath);

            // Missing destination folders are created first, and an existing file is overwritten,
            // because ProjectTemplateImporter asks the user before it calls this.
            if (!Directory.Exists(destinationFileInfo.DirectoryName))
            {
                Directory.CreateDirectory(destinationFileInfo.DirectoryName);
            }

            File.Copy(projectTemplateFilePath, destinationFilePath, true);

            return true;
        }

        public bool ValidateProjectTemplate(string projectTemplateFilePath)
        {
            ImportProjectTemplateValidation validation = new ImportProjectTemplateValidation(projectTemplateFilePath);
            return validation.IsValid();
        }
    }
}
