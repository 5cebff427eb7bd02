/*
 * Adds a library folder path to an EnvDTE project's linker search paths, skipping it when already
 * listed. Execute casts the project and passes AddLibraryPath as a callback to
 * ModifyAllConfigurations. Any failure is rethrown as a new exception naming the path. A duplicate
 * path is recorded as an INFO log on the shared action info.
 */
using System;
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Add;
using Acme.Utils;
using EnvDTE;

namespace Acme.Actions.ActionExecutor.Add
{
    public class AddLibraryPathActionExecutor : ComponentActionExecutor
    {
        private readonly AddLibraryPathActionInfo _addLibraryPathActionInfo;
        private Project _project;

        public AddLibraryPathActionExecutor(AddLibraryPathActionInfo addLibraryPathActionInfo)
        {
            _addLibraryPathActionInfo = addLibraryPathActionInfo;
        }

        public override void Execute(object project)
        {
            try
            {
                _project = (Project)project;
                // The project's Object is resolved only at runtime, so it is accessed through
                // dynamic.
                dynamic vcProject = _project.Object;
                vcProject.ConfigurationManager.ModifyAllConfigurations(new Action<object>(AddLibraryPath));
            }

            catch (Exception ex)
            {
                throw new Exception($"Failed to add library search path {_addLibraryPathActionInfo.LibraryFolderPath} to the project toolchain settings. " + ex.Message,
                    ex.InnerException);
            }
        }

        private void AddLibraryPath(dynamic projectConfigProperties)
        {
            var toolchainOptions = projectConfigProperties.ToolchainOptions;
            var linker = toolchainOptions.Linker;
            var librarySearchPaths = linker.LibrarySearchPaths;
            string libraryFolderPath = _addLibraryPathActionInfo.LibraryFolderPath;
            // Utilities.DirectoryPathInList decides whether the folder is already listed, so a
            // repeated run does not add it twice.
            if (!Utilities.DirectoryPathInList(libraryFolderPath, librarySearchPaths))
            {
                librarySearchPaths.Add(libraryFolderPath);
            }
            else
            {
                var log = "Cannot not add library search path . " +
                                        "Already present" + libraryFolderPath;
                _addLibraryPathActionInfo.Log = new ComponentActionLogInfo { Status = LogStatus.INFO, StatusDescription = log };
            }
            // The options are assigned back to the configuration whether or not a path was added.
            projectConfigProperties.ToolchainOptions = toolchainOptions;
        }
    }
}
