/*
 * Removes one library search folder from the linker's search paths in every build configuration of
 * a project. Execute casts the project object and passes Modifications to ModifyAllConfigurations,
 * which applies it to each configuration. If the folder is absent from a configuration, an INFO
 * log is set on the action info instead of raising an error.
 */
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Remove;
using Acme.Utils;
using EnvDTE;
using System;

namespace Acme.Actions.ActionExecutor.Remove
{
    public class RemoveLibrarySearchPathActionExecutor : ComponentActionExecutor
    {
        private readonly RemoveLibrarySearchPathActionInfo _removeLibraryPathActionInfo;

        public RemoveLibrarySearchPathActionExecutor(RemoveLibrarySearchPathActionInfo removeLibrarySearchPathACtionInfo)
        {
            _removeLibraryPathActionInfo = removeLibrarySearchPathACtionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                var project = (Project)projectObject;
                dynamic projectConfigurations = project.Object;
                projectConfigurations.ConfigurationManager.ModifyAllConfigurations(new Action<dynamic>(Modifications));
            }
            catch (Exception e)
            {
                // Any failure, including a failed cast, is rethrown with the folder path and
                // e.Message; the inner exception attached is e.InnerException.
                throw new Exception($"Failed to remove library search path {_removeLibraryPathActionInfo.LibrarySearchFolderPath} from the project toolchain settings {e.Message}", e.InnerException);
            }
        }

        private void Modifications(dynamic configProperties)
        {
            var toolchainOptions = configProperties.ToolchainOptions;
            // Despite the variable name, these are the linker options, which hold the library
            // search paths.
            var compilerOptions = toolchainOptions.Linker;
            var existingLibSearchPaths = compilerOptions.LibrarySearchPaths;
            var librarySearchPath = _removeLibraryPathActionInfo.LibrarySearchFolderPath;
            if (Utilities.DirectoryPathInList(librarySearchPath, existingLibSearchPaths))
            {
                // The list belongs to the options object, so removing from it edits
                // toolchainOptions, which is then written back below.
                existingLibSearchPaths.Remove(librarySearchPath);
            }
            else
            {
                var description = string.Format("LibrarySearchPathNotPresentCannotRemove {0}", librarySearchPath);
                var log = new ComponentActionLogInfo
                {
                    Status = LogStatus.INFO,
                    StatusDescription = description
                };
                // Each configuration missing the path replaces this Log, so only the most recent
                // not-present entry remains.
                _removeLibraryPathActionInfo.Log = log;
            }
            // Assigning the options back hands the edited object to the configuration, so the
            // removal is stored even if the getter returned a copy.
            configProperties.ToolchainOptions = toolchainOptions;
        }
    }
}
