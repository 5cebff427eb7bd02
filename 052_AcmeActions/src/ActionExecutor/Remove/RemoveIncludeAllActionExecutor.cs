/*
 * Removes a list of include folders from the project's toolchain settings in every build
 * configuration. Execute casts the project object and passes Modifications to
 * ModifyAllConfigurations, which calls it once per configuration. Modifications reads the
 * toolchain options, strips each folder from the C compiler's include paths and, where those tools
 * exist, from the assembler and preprocessing assembler include paths, then writes the options
 * back. A folder that is not found is not an error: it sets an INFO log on the action info and the
 * loop moves on.
 */
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Remove;
using Acme.Utils;
using ObvaFen.Extensibility;
using ObvaFen.Extensibility.Toolchain;
using EnvDTE;
using System;
using System.Collections.Generic;

namespace Acme.Actions.ActionExecutor.Remove
{
    public class RemoveIncludeAllActionExecutor : ComponentActionExecutor
    {
        private readonly RemoveIncludeAllActionInfo _removeIncludeAllActionInfo;
        /// <summary>
        /// Set in Execute from the cast project object; it is null until Execute runs.
        /// </summary>
        private Project _project;

        public RemoveIncludeAllActionExecutor(RemoveIncludeAllActionInfo removeIncludeAllActionInfo)
        {
            _removeIncludeAllActionInfo = removeIncludeAllActionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                // The cast throws if the object is not a Project; that exception is caught below
                // and rethrown with the folder list in the message.
                _project = (Project)projectObject;
                dynamic projectConfigurations = _project.Object;
                projectConfigurations.ConfigurationManager.ModifyAllConfigurations(new Action<dynamic>(Modifications));
            }
            catch (Exception e)
            {
                // The new message adds e.Message to the folder paths; the inner exception attached
                // is e.InnerException, not e.
                throw new Exception($"Failed to remove include folder paths {_removeIncludeAllActionInfo.IncludeFolderPaths} from the project toolchain settings {e.Message}", e.InnerException);
            }

        }

        private void Modifications(dynamic configProperties)
        {
            var toolchainOptions = configProperties.ToolchainOptions;
            RemoveIncludeFolderPaths(toolchainOptions);
            // The edited options are handed back to the configuration's setter; without this step
            // the changes would persist only if the getter returned a live object.
            configProperties.ToolchainOptions = toolchainOptions;
        }

        private void RemoveIncludeFolderPaths(ProjectToolchainOptions toolchainOptions)
        {
            IList<string> existingIncludeFolderPaths = toolchainOptions.CCompiler.IncludePaths;
            // Each folder is handled against all three tools before the next folder. For example,
            // with folders a and b, where only a is in the C compiler list, a is removed and then
            // b produces a compiler not-present log.
            foreach (string includeFolderPath in _removeIncludeAllActionInfo.IncludeFolderPaths)
            {
                if (Utilities.DirectoryPathInList(includeFolderPath, toolchainOptions.CCompiler.IncludePaths))
                {
                    toolchainOptions.CCompiler.IncludePaths.Remove(includeFolderPath);
                }
                else
                {
                    string description = string.Format("IncludePathNotPresentCannotRemove {0} compiler.directories.IncludePaths", includeFolderPath);
                    // Log is assigned rather than appended to, so after the loop only the last
                    // not-present message is kept.
                    _removeIncludeAllActionInfo.Log = new ComponentActionLogInfo
                    {
                        Status = LogStatus.INFO,
                        StatusDescription = description
                    };
                }

                // The C compiler options are always used, but the assembler and preprocessing
                // assembler are skipped when null, and a missing tool produces no log.
                if (toolchainOptions.Assembler != null)
                {
                    existingIncludeFolderPaths = toolchainOptions.Assembler.IncludePaths;
                    if (Utilities.DirectoryPathInList(includeFolderPath, existingIncludeFolderPaths))
                    {
                        toolchainOptions.Assembler.IncludePaths.Remove(includeFolderPath);
                    }
                    else
                    {
                        string description = string.Format("IncludePathNotPresentCannotRemove {0} assembler.general.IncludePaths", includeFolderPath);
                        _removeIncludeAllActionInfo.Log = new ComponentActionLogInfo
                        {
                            Status = LogStatus.INFO,
                            StatusDescription = description
                        };
                    }
                }

                if (toolchainOptions.PreprocessingAssembler != null)
                {
                    existingIncludeFolderPaths = toolchainOptions.PreprocessingAssembler.IncludePaths;
                    if (Utilities.DirectoryPathInList(includeFolderPath, existingIncludeFolderPaths))
                    {
                        toolchainOptions.PreprocessingAssembler.IncludePaths.Remove(includeFolderPath);
                    }
                    else
                    {
                        string description = string.Format("IncludePathNotPresentCannotRemove {0} preprocessingassembler.general.IncludePaths", includeFolderPath);
                        _removeIncludeAllActionInfo.Log = new ComponentActionLogInfo
                        {
                            Status = LogStatus.INFO,
                            StatusDescription = description
                        };
                    }
                }
            }
        }
    }
}
