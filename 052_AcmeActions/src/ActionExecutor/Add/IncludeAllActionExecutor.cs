/*
 * Adds a list of include folder paths to a project's toolchain settings. Execute casts the
 * argument to an EnvDTE Project and passes Modifications to the configuration manager's
 * ModifyAllConfigurations, which calls it with configuration properties. Modifications reads
 * ToolchainOptions, appends the missing paths to each tool that is present, then assigns the
 * options back. A path already present leaves an INFO entry on the action info's Log instead.
 */
#region

using System;
using System.Collections.Generic;
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Add;
using Acme.Utils;
using EnvDTE;

#endregion

namespace Acme.Actions.ActionExecutor.Add
{
    public class IncludeAllActionExecutor : ComponentActionExecutor
    {
        private readonly IncludeAllActionInfo _addIncludeAllActionInfo;
        /// <summary>
        /// Assigned in Execute and null before it runs.
        /// </summary>
        private Project _project;

        public IncludeAllActionExecutor(IncludeAllActionInfo includeAllActionInfo)
        {
            _addIncludeAllActionInfo = includeAllActionInfo;
        }

        public override void Execute(object projectObject)
        {
            try
            {
                _project = (Project) projectObject;

                // re-cast object into actual avr project configuration properties
                dynamic avrProjectConfigProperties = _project.Object;

                // invoke 'ModifyAllConfigurations' and pass Modifications as a delegate.
                dynamic con = avrProjectConfigProperties.ConfigurationManager;
                // A method group cannot be passed as an argument to a dynamic call, so
                // Modifications is wrapped in an explicit Action<dynamic>.
                con.ModifyAllConfigurations(new Action<dynamic>(Modifications));
            }
            catch (Exception exception)
            {
                const string ErrorFormat = "Failed to add include folder path : {0}";
                // Any failure, including a failed cast or a missing dynamic member, surfaces as
                // one Exception carrying the caught message and that exception's InnerException.
                throw new Exception(string.Format(ErrorFormat, exception.Message), exception.InnerException);
            }
        }

        private void Modifications(dynamic avrProjectConfigProperties)
        {
            dynamic toolchainOptions = avrProjectConfigProperties.ToolchainOptions;
            AddToIncludeFolderPaths(toolchainOptions);
            avrProjectConfigProperties.ToolchainOptions = toolchainOptions;
        }

        private void AddToIncludeFolderPaths(dynamic toolchainOptions)
        {
            List<string> fullPaths = _addIncludeAllActionInfo.IncludeFolderPaths;
            // A tool whose option object is null is skipped; each present tool gets the same full
            // path list.
            if (toolchainOptions.CCompiler != null)
                UpdateIncludePaths(toolchainOptions.CCompiler, fullPaths);

            if (toolchainOptions.CppCompiler != null)
                UpdateIncludePaths(toolchainOptions.CppCompiler, fullPaths);

            if (toolchainOptions.Assembler != null)
                UpdateIncludePaths(toolchainOptions.Assembler, fullPaths);

            if (toolchainOptions.PreprocessingAssembler != null)
                UpdateIncludePaths(toolchainOptions.PreprocessingAssembler, fullPaths);
        }

        public void UpdateIncludePaths(dynamic compiler, List<string> paths)
        {
            IList<string> includePaths = compiler.IncludePaths;
            foreach (string path in paths)
            {
                bool exists = Utilities.DirectoryPathInList(path, includePaths);
                if (!exists)
                {
                    // Add it
                    compiler.IncludePaths.Add(path);
                }
                else
                {
                    const string STATUS_DESCRIPTION_FORMAT = "IncludeFolderPathAlreadyPresentCannotAdd {0} {1}";
                    var statusDescription
                        = string.Format(STATUS_DESCRIPTION_FORMAT, path, "compiler.directories.IncludePaths");
                    // Log is replaced, not appended. With two existing paths A then B, it ends up
                    // describing B, and later tools or configurations overwrite it again.
                    _addIncludeAllActionInfo.Log = new ComponentActionLogInfo
                    {
                        Status = LogStatus.INFO,
                        StatusDescription = statusDescription
                    };
                }
            }
        }
    }
}
