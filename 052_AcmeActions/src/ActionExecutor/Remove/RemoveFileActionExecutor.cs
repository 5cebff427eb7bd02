/*
 * Undoes earlier project changes through the EnvDTE automation model: each executor gets its
 * parameters from the action info passed to its constructor and receives the project as an object
 * in Execute. File and main-file removal look up a project item by name and kind and delete it.
 * File removal first walks the slash-separated path folder by folder, and afterwards deletes
 * folders left empty. Include-path and library removal hand a Modifications callback to the
 * configuration manager's ModifyAllConfigurations; the callback edits the toolchain options it is
 * given and assigns them back. Targets that are not found are mostly reported by setting an INFO
 * log on the action info, and caught exceptions are rethrown as a new Exception that names the
 * item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acme.Actions.ActionExecutor;
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Remove;
using Acme.Utils;
using EnvDTE;

namespace Acme.Actions.ActionExecutor.Remove
{
    #region RemoveFileActionExecutor
    /// <summary>
    /// Deletes one file named by a relative path in the project and then removes any folders on
    /// that path that are empty both in the project and on disk.
    /// </summary>
    public class RemoveFileActionExecutor : ComponentActionExecutor
    {
        private const string PhysicalFolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";

        private readonly RemoveFileActionInfo _removeFileActionInfo;
        /// <summary>
        /// Set to the item of the path's first folder, and only when the path has at least one
        /// folder segment; while it stays null, folder pruning is skipped.
        /// </summary>
        private ProjectItem _rootProjectItem;

        public RemoveFileActionExecutor(RemoveFileActionInfo removeFileActionInfo)
        {
            _removeFileActionInfo = removeFileActionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                
                var project = (Project)projectObject;
                // The name goes through ReplaceWithAltDirectorySeparator before being split on
                // '/'; RemoveEmptyEntries drops leading, trailing and doubled separators, so
                // "/Src//Drivers/uart.c" yields ["Src","Drivers","uart.c"].
                var fileName = _removeFileActionInfo.AcmeFile.Name.ReplaceWithAltDirectorySeparator();
                var projectItems = project.ProjectItems;
                var paths = fileName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                // An empty name, or one made only of separators, yields no segments; the exception
                // thrown here is caught below and rewrapped.
                if (paths.Length == 0)
                {
                    throw new Exception(string.Format("Invalid Path is Specified In DeleteOperation ActionElement {0}", _removeFileActionInfo.AcmeFile.Name ?? string.Empty));
                }

                var filename = paths[paths.Length - 1];

                
                ProjectItem filepathItem = null;
                // Every segment except the last is looked up as a PhysicalFolderKind item in the
                // current collection, and the search then descends into that folder's items.
                if (paths.Length > 1)
                {
                    for (int i = 0; i < paths.Length - 1; i++)
                    {
                        bool folderExists;
                        var ss = paths[i];
                        filepathItem = DteProjectUtils.GetProjectItem(ss, projectItems, PhysicalFolderKind, out folderExists);

                        // If a folder on the path is missing, the file cannot be under it, so this
                        // is logged as INFO and the method returns without deleting anything.
                        if (!folderExists)
                        {
                            var message = string.Format("Could not find the specified Folder {0} ",
                                                                    _removeFileActionInfo.AcmeFile.Name ?? string.Empty, ss);

                            _removeFileActionInfo.Log = new ComponentActionLogInfo
                                                            {
                                                                Status = LogStatus.INFO,
                                                                StatusDescription = message
                                                            };
                            return;
                        }
                        if (i == 0)
                        {
                            _rootProjectItem = filepathItem;
                        }
                        projectItems = filepathItem.ProjectItems;
                    }
                }

                if (projectItems != null)
                {
                    const string physicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
                    bool found;
                    var fileItem = DteProjectUtils.GetProjectItem(filename, projectItems, physicalFile, out found);
                    if (!found)
                    {
                        var message = string.Format("File Not Found {0} ",
                                                                _removeFileActionInfo.AcmeFile.Name ?? string.Empty, _removeFileActionInfo.AcmeFile.Name);
                        _removeFileActionInfo.Log = new ComponentActionLogInfo
                                                        {
                                                            Status = LogStatus.INFO,
                                                            StatusDescription = message
                                                        };
                        return;
                    }
                    // The file item is deleted before any folder is examined, so a folder that
                    // held only this file can now count as empty.
                    fileItem.Delete();

                    if (_rootProjectItem != null)
                    {
                        // For ["Src","Drivers","uart.c"], RemoveLastItem gives ["Src","Drivers"]
                        // and RemoveFirstItem then gives ["Drivers"]; the root item already stands
                        // for "Src", so the list names only the folders below it to descend into.
                        var folderNames = RemoveFirstItem(RemoveLastItem(paths.ToList()));

                        DeleteEmptyFolders(project, _rootProjectItem, folderNames);
                    }
                }
            }
            catch (Exception e)
            {
                // The new exception carries the original message and the inner exception's text in
                // its message, but no inner exception is attached.
                throw new Exception(string.Format("Failed to delete file added from the previous configuration {0} {1} {2}",
                                                _removeFileActionInfo.AcmeFile.Name, e.Message, e.InnerException));
            }
        }
        /// <summary>
        /// Changes the caller's list in place and returns that same list; only an empty input
        /// yields a fresh list. RemoveLastItem below follows the same rule.
        /// </summary>
        private static List<string> RemoveFirstItem(List<string> listItems)
        {
            if (listItems.Count > 0)
            {
                listItems.RemoveAt(0);
                return listItems;
            }
            return new List<string>();
        }

        private static List<string> RemoveLastItem(List<string> listItems)
        {
            if (listItems.Count > 0)
            {
                listItems.RemoveAt(listItems.Count - 1);
                return listItems;
            }

            return new List<string>();
        }


        /// <summary>
        /// Recurses into the matching child folder before testing the current one, so deletion
        /// proceeds from the deepest folder upward. For Src/Drivers, Drivers is checked and
        /// possibly deleted first, which lets Src then see an empty item collection.
        /// </summary>
        private static void DeleteEmptyFolders(Project project, ProjectItem folderProjectItem, List<string> childFolderNames)
        {

            foreach (ProjectItem childItem in folderProjectItem.ProjectItems)
            {
                if (string.Compare(childItem.Kind, PhysicalFolderKind, true) == 0)
                {
                    // Only the child folder whose name equals the head of the list is followed,
                    // using a case-sensitive comparison; other folders are left alone.
                    if (childFolderNames.Count() > 0 && childFolderNames.First() == childItem.Name)
                    {
                        DeleteEmptyFolders(project, childItem, RemoveFirstItem(childFolderNames));
                    }
                }
            }

            // The folder's Object is read dynamically to get its Url, which is treated as the
            // folder's path on disk; with no Object, the folder is kept.
            dynamic item = folderProjectItem.Object;
            if (item == null)
                return;

            string path = item.Url;
            if (!string.IsNullOrEmpty(path))
            {
                // A folder is deleted only if it has no project items and its directory exists and
                // is empty on disk, so files on disk that are outside the project keep it in
                // place.
                if (folderProjectItem.ProjectItems != null && folderProjectItem.ProjectItems.Count == 0)
                {
                    var projectPath = Path.GetDirectoryName(project.FullName);
                    if (projectPath != null)
                    {
                        var folderPath = path.ReplaceWithAltDirectorySeparator();
                        if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath) && Utilities.IsDirectoryEmpty(folderPath))
                        {
                            folderProjectItem.Delete();
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region RemoveIncludeActionExecutor
    /// <summary>
    /// Removes one include folder path from the C compiler settings, and from the assembler and
    /// preprocessing assembler settings when those are present.
    /// </summary>
    public class RemoveIncludeActionExecutor : ComponentActionExecutor
    {
        private readonly RemoveIncludeActionInfo _removeIncludeActionInfo;
        private Project _project;

        public RemoveIncludeActionExecutor(RemoveIncludeActionInfo removeIncludeActionInfo)
        {
            _removeIncludeActionInfo = removeIncludeActionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                _project = (Project)projectObject;
                    // Getting configurations of the project
                    dynamic projectProperties = _project.Object;

                    dynamic configurationManager = projectProperties.ConfigurationManager;
                    // Modifications does the actual edit; this method only wires it into the
                    // configuration manager.
                    configurationManager.ModifyAllConfigurations(new Action<dynamic>(Modifications));
            }
            catch (Exception e)
            {

                // Unlike file removal, the caught exception's own inner exception is passed along
                // as the inner exception of the new one.
                throw new Exception(string.Format("Failed to remove include folder path {0} from the project toolchain settings {1}",
                                               _removeIncludeActionInfo.IncludeFolderPath, e.Message), e.InnerException);
            }
        }
        /// <summary>
        /// Reads the toolchain options, edits their include lists, then assigns the options back to
        /// the configuration properties.
        /// </summary>
        private void Modifications(dynamic configProperties)
        {
            dynamic toolchainOptions = configProperties.ToolchainOptions;
            RemoveIncludeFolderPaths(toolchainOptions);
            configProperties.ToolchainOptions = toolchainOptions;
        }
        /// <summary>
        /// The C compiler list is always checked, while the other two tools are checked only when
        /// they are non-null. Each miss sets Log anew, so only the last missing-path message is
        /// kept.
        /// </summary>
        private void RemoveIncludeFolderPaths(ObvaFen.Extensibility.Toolchain.ProjectToolchainOptions toolchainOptions)
        {
            IList<string> includeDirectories = toolchainOptions.CCompiler.IncludePaths;
            var includeDirectoryPath = _removeIncludeActionInfo.IncludeFolderPath;

            // Presence is tested with DirectoryPathInList before Remove is called with the
            // configured path string.
            if (includeDirectoryPath.DirectoryPathInList(includeDirectories))
            {
                toolchainOptions.CCompiler.IncludePaths.Remove(includeDirectoryPath);
            }
            else
            {
                var message = string.Format("IncludePathNotPresentCannotRemove {0} {1}",
                                    includeDirectoryPath, "compiler.directories.IncludePaths");
                _removeIncludeActionInfo.Log = new ComponentActionLogInfo
                 {
                     Status = LogStatus.INFO,
                     StatusDescription = message
                 };
            }
            if (toolchainOptions.Assembler != null)
            {
                includeDirectories = toolchainOptions.Assembler.IncludePaths;
                if (includeDirectoryPath.DirectoryPathInList(includeDirectories))
                {
                    toolchainOptions.Assembler.IncludePaths.Remove(includeDirectoryPath);
                }
                else
                {
                    var message = string.Format("IncludePathNotPresentCannotRemove {0} {1}",
                                        includeDirectoryPath, "assembler.general.IncludePaths");
                    _removeIncludeActionInfo.Log = new ComponentActionLogInfo
                    {
                        Status = LogStatus.INFO,
                        StatusDescription = message
                    };
                }
            }
            if (toolchainOptions.PreprocessingAssembler != null)
            {
                includeDirectories = toolchainOptions.PreprocessingAssembler.IncludePaths;
                if (includeDirectoryPath.DirectoryPathInList(includeDirectories))
                {
                    toolchainOptions.PreprocessingAssembler.IncludePaths.Remove(includeDirectoryPath);
                }
                else
                {
                    var message = string.Format("IncludePathNotPresentCannotRemove {0} {1}",
                                        includeDirectoryPath, "preprocessingassembler.general.IncludePaths");
                    _removeIncludeActionInfo.Log = new ComponentActionLogInfo
                    {
                        Status = LogStatus.INFO,
                        StatusDescription = message
                    };
                }
            }
        }
    }
    #endregion

    #region RemoveLibrariesActionExecutor
    /// <summary>
    /// Removes one library name from the linker's library list in the project's toolchain settings.
    /// </summary>
    public class RemoveLibraryFileActionExecutor : ComponentActionExecutor
    {
        private readonly RemoveLibraryFileActionInfo _removeLibraryFileActionInfo;

        public RemoveLibraryFileActionExecutor(RemoveLibraryFileActionInfo removeLibraryFileActionInfo)
        {
            _removeLibraryFileActionInfo = removeLibraryFileActionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                var project = (Project)projectObject;
                dynamic projectProperties = project.Object;

                dynamic configurationManager = projectProperties.ConfigurationManager;
                configurationManager.ModifyAllConfigurations(new Action<dynamic>(Modifications));
            }
            catch (Exception com)
            {
                throw new Exception(string.Format("Failed to remove library file {0} from the project toolchain settings {1}",
                                                _removeLibraryFileActionInfo.LibraryName, com.Message), com.InnerException);
            }
        }

        private void Modifications(dynamic configProperties)
        {
            dynamic toolchainOptions = configProperties.ToolchainOptions;
            dynamic linker = toolchainOptions.Linker;
            // The linker's Libraries value is taken through an 'as' cast to List<string>, so the
            // code below relies on it being that type.
            var libraries = linker.Libraries as List<string>;

            // The presence check ignores case; for a missing name, only an INFO log entry is set.
            if (libraries.Contains(_removeLibraryFileActionInfo.LibraryName, StringComparer.InvariantCultureIgnoreCase))
                libraries.Remove(_removeLibraryFileActionInfo.LibraryName);
            else
            {
                var message = string.Format("LibraryNotPresentCannotRemove {0} ",
                                            _removeLibraryFileActionInfo.LibraryName);

                _removeLibraryFileActionInfo.Log = new ComponentActionLogInfo
                {
                    Status = LogStatus.INFO,
                    StatusDescription = message
                };
            }
            // The options, including the edited library list, are assigned back to the
            // configuration properties, as the include-path executor does.
            configProperties.ToolchainOptions = toolchainOptions;
        }
    }
    #endregion

    #region RemoveMainFileActionExecutor
    /// <summary>
    /// Deletes the file "main.c" from the project's top-level items; unlike the other executors, it
    /// throws instead of logging when the file is missing.
    /// </summary>
    public class RemoveMainFileActionExecutor : ComponentActionExecutor
    {
        private RemoveMainFileActionInfo removeMainFileActionInfo;

        public RemoveMainFileActionExecutor(RemoveMainFileActionInfo removeMainFileActionInfo)
        {
            this.removeMainFileActionInfo = removeMainFileActionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                var project = (Project)projectObject;
                // A null projectObject casts to a null Project, and the method then returns
                // without doing anything.
                if (project == null) return;

                var fileName = "main.c";
                ProjectItems projectItems = project.ProjectItems;
                bool found;
                // Only the project's top-level items are searched, so a "main.c" inside a folder
                // is not found.
                ProjectItem fileItem = DteProjectUtils.GetProjectItem(fileName, projectItems, "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}", out found);
                if (!found)
                {
                    throw new Exception(string.Format("Failed to remove main file. File is not present. {0}", fileName));
                }
                fileItem.Delete();
            }
            catch
            {
                throw;
            }
        }
    }
    #endregion
}
