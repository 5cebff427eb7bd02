/*
 * Copies a component's template source files into the project when the component is added, and
 * removes them when it is removed if the settings allow. On add, the whole step is skipped with a
 * warning for projects at version 6.2 or lower or of type "Importer". A main file goes straight
 * into the project folder, and only when it matches the project language; it may then be opened,
 * and an assembly main file becomes the entry file. Other files go into the given subfolder. Each
 * new copy gets its placeholders filled in first, and its content hash is recorded afterwards, so
 * the hash reflects the substituted text.
 */
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Utils;
using System.IO;
using System.Collections.Generic;
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using System.Text;
using System;
using System.Globalization;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class TemplateFileAction : IComponentAction
    {
        public FileCategory Category
        {
            get
            {
                return FileCategory.source;
            }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // Template files add no toolchain options, so an empty list is returned rather than
            // null.
            return new List<string>();
        }

        /// <summary>
        /// Case-insensitive prefix test that matches any language, e.g. "main file (.cpp)" in a C
        /// project; the exact language check is done by IsThisAMainFileForThisProject.
        /// </summary>
        private bool isMainFile(IFileInfo fileInfo)
        {
            return fileInfo.SelectString.IndexOf("Main file (.", StringComparison.OrdinalIgnoreCase) == 0;
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            // If RemoveMainFile is off, a main file falls through to the template-file setting and
            // may be removed the generic way; with neither setting on, nothing happens.
            if (componentAction == ComponentAction.Remove)
            {
                if (settings.RemoveMainFileWhenRemovingComponent && isMainFile(fileInfo))
                {
                    PerformRemoveMainFile(projectHandle, fileInfo, ioManager);
                    return;
                }
                else if (settings.RemoveTemplateFilesWhenRemovingComponent)
                {
                    ComponentActionHelper.GenericFileAddRemove(componentAction, projectHandle, fileInfo, subfolder, ioManager, false);
                    return;
                }
            }
            else
            {
                // Checked before anything else on add, so neither main nor other files are copied
                // into such projects.
                if (IsImport(projectHandle))
                {
                    ATServiceProvider.StatusService.ReportWarning("Skipping add file  " + fileInfo.AbsolutePath);
                    return;
                }
                // Main files return here whether or not they were added, so a main file for
                // another language never lands in the subfolder.
                if (isMainFile(fileInfo))
                {
                    if (settings.AddMainFileWhenAddingComponent && IsThisAMainFileForThisProject(projectHandle, fileInfo))
                    {

                        // The subdirectory is empty, so the main file sits directly in the project
                        // folder whatever subfolder was passed.
                        FileDetails fileDetails = new FileDetails(projectHandle.ProjectFolder, string.Empty, Path.GetFileName(fileInfo.Name));

                        string destinationFile = AddFileToProject(projectHandle, fileInfo, ioManager, fileDetails);

                        // Hashes the destination file; if the copy was skipped because the file
                        // already existed, that existing file is hashed.
                        UpdateHashInfo(fileInfo, fileContentHashCalculator, destinationFile);

                        // Both the per-action setting and the global state must be true to open
                        // the file.
                        if (settings.OpenMainFileWhenAddingComponent && SystemState.GlobalComponentActionStates.OpenMainFileWhenAddingComponent == true)
                        {
                            projectHandle.OpenFile(fileDetails.FileName);
                        }

                        // Passes only the file name, so for "main.asm" EntryFile becomes
                        // "$(MSBuildProjectDirectory)" combined with "main.asm".
                        SetStartupFile(projectHandle, fileDetails.FileName);
                    }
                    return;
                }
                else
                {
                    FileDetails fileDetails = new FileDetails(projectHandle.ProjectFolder, subfolder, Path.GetFileName(fileInfo.Name));
                    string destinationFile = AddFileToProject(projectHandle, fileInfo, ioManager, fileDetails);

                    UpdateHashInfo(fileInfo, fileContentHashCalculator, destinationFile);
                }
            }
        }


        /// <summary>
        /// Does nothing unless the select string exactly matches the project language; the file is
        /// looked up by name directly in the project folder, mirroring where the add path puts it.
        /// </summary>
        private void PerformRemoveMainFile(IProjectHandle projectHandle, IFileInfo fileInfo, IOManager ioManager)
        {
            if (!IsThisAMainFileForThisProject(projectHandle, fileInfo))
            {
                return;
            }
            string fileName = Path.GetFileName(fileInfo.Name);
            if (fileName != null)
            {
                string destinationFilePath = Path.Combine(projectHandle.ProjectFolder, fileName);
                if (ioManager.IsFileExists(destinationFilePath))
                {
                    projectHandle.RemoveFile(fileName, true);
                }
                else
                {
                    ATServiceProvider.StatusService.ReportWarning("File missing. Skipped removing " + destinationFilePath);
                }
            }
        }

        /// <summary>
        /// The as-cast yields null for any other IFileInfo type, so fileInfo must be a
        /// LocalComponentManagement.FileInfo.
        /// </summary>
        private static void UpdateHashInfo(IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string destinationFile)
        {
            string contentHashValue = fileContentHashCalculator.GetFileContentHash(destinationFile);
            (fileInfo as LocalComponentManagement.FileInfo).SetFileContentHash(contentHashValue);
        }


        /// <summary>
        /// Never overwrites an existing file; it only reports it, and still returns the path so the
        /// caller hashes it. Order matters: substitution runs before AddFile, so the project
        /// receives the filled-in text.
        /// </summary>
        private string AddFileToProject(IProjectHandle projectHandle, IFileInfo fileInfo, IOManager ioManager, FileDetails fileDetails)
        {
            // With an empty subdirectory, Path.Combine returns the parent directory unchanged.
            string destinationDirectoryPath = Path.Combine(fileDetails.ParentDirectory, fileDetails.AdditionalSubDirectory);
            string destinationFilePath = Path.Combine(destinationDirectoryPath, fileDetails.FileName);
            if (ioManager.IsFileExists(destinationFilePath))
            {
                ATServiceProvider.StatusService.ReportInformation("Skipping add file  " + destinationFilePath);                
            }
            else
            {
                ioManager.CreateDirectory(destinationDirectoryPath);
                ioManager.CopyFile(fileInfo.AbsolutePath, destinationFilePath);
                UpdateTemplateFileReplacements(projectHandle.Name, destinationFilePath, ioManager);
                
                projectHandle.AddFile(destinationFilePath, fileDetails.AdditionalSubDirectory, false, string.Empty, string.Empty, true);
            }
            return destinationFilePath;
        }

        internal class FileDetails
        {
            public FileDetails(string parentDir, string subDir, string fileName)
            {
                ParentDirectory = parentDir;
                AdditionalSubDirectory = subDir;
                FileName = fileName;
            }
            internal string ParentDirectory { get; private set; }
            internal string AdditionalSubDirectory { get; private set; }
            internal string FileName { get; private set; }
        }

        /// <summary>
        /// Exact, case-sensitive comparison; any other language returns false, so no main file is
        /// added or removed for it.
        /// </summary>
        private bool IsThisAMainFileForThisProject(IProjectHandle projectHandle, IFileInfo fileInfo)
        {
            if (projectHandle.Language == Language.C)
            {
                return fileInfo.SelectString == "Main file (.c)";
            }
            else if (projectHandle.Language == Language.CPP)
            {
                return fileInfo.SelectString == "Main file (.cpp)";
            }
            else if (projectHandle.Language == Language.ASSEMBLY)
            {
                return fileInfo.SelectString == "Main file (.asm)";
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the copied file in place: "$projectname$" becomes the project name, "$date$"
        /// the current time in the current culture's "G" pattern (short date plus long time), and
        /// "$user$" the OS user name.
        /// </summary>
        private void UpdateTemplateFileReplacements(string projectName, string sourceFile, IOManager IoManager)
        {
            StringBuilder content = new StringBuilder(IoManager.ReadAllTextFromFile(sourceFile));

            content = content.Replace("$projectname$", projectName);
            content = content.Replace("$date$", DateTime.Now.ToString("G", CultureInfo.CurrentCulture));
            content = content.Replace("$user$", Environment.UserName);

            IoManager.WriteAllTextToFile(sourceFile, content.ToString());
        }

        private void SetStartupFile(IProjectHandle projectHandle, string destinationFile)
        {
            // EndsWith here is case-sensitive, so "MAIN.ASM" does not set the entry file.
            if (!string.IsNullOrEmpty(destinationFile) && destinationFile.EndsWith(".asm"))
            {
                //Set entry file to asm file if the file ends with asm.
                projectHandle.SetProperty("EntryFile", Path.Combine("$(MSBuildProjectDirectory)", destinationFile));
            }
        }

        private bool IsImport(IProjectHandle projectHandle)
        {
            string projectType = projectHandle.GetProperty("AvrProjectType");
            // The Version constructor throws if ProjectVersion is missing or not in version
            // format.
            Version projectVersion = new Version(projectHandle.GetProperty("ProjectVersion"));
            Version sixDotTwo = new Version("6.2");

            // Version comparison: "6.1" and "6.2" count as import, while "6.2.1" is greater than
            // "6.2" and does not.
            return projectVersion <= sixDotTwo || string.CompareOrdinal(projectType, "Importer") == 0;
        }
    }
}
