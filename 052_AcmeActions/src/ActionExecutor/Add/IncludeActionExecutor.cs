/*
 * Adds one include folder path, taken from an IncludeActionInfo, to a project's toolchain
 * settings. Execute casts the given object to an EnvDTE Project and hands Modifications to its
 * ConfigurationManager.ModifyAllConfigurations. Modifications reads ToolchainOptions, lets
 * AddToIncludeFolderPaths update each non-null tool section, then assigns the options back. A path
 * already listed for a tool is not added again, and an INFO log is recorded instead.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Acme.Utils;
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Add;

namespace Acme.Actions.ActionExecutor.Add
{
    public class IncludeActionExecutor : ComponentActionExecutor
    {
        #region MemberVariables

        private readonly IncludeActionInfo _addIncludeActionInfo;
        private Project _project;
        #endregion
        #region Constructor

        public IncludeActionExecutor(IncludeActionInfo includeActionInfo)
        {
            _addIncludeActionInfo = includeActionInfo;
        }

        #endregion

        #region Public_Methods

        public override void Execute(Object projectObject)
        {
            try
            {
                // An object that is not a Project makes this cast throw, which the catch below
                // rewraps with the failure message.
                _project = (Project)projectObject;
                dynamic avrProject = _project.Object;               

                avrProject.ConfigurationManager.ModifyAllConfigurations((Action<object>)Modifications);
            }
            catch (Exception e)
            {
                throw new Exception($"Failed to add include folder path : {e.Message}", e.InnerException);
            }
        }

        private void Modifications(dynamic avrProjectConfigProperties)
        {
            var toolchainOptions = avrProjectConfigProperties.ToolchainOptions;

            AddToIncludeFolderPaths(toolchainOptions);

            avrProjectConfigProperties.ToolchainOptions = toolchainOptions;
        }

        private void AddToIncludeFolderPaths(dynamic toolchainOptions)
        {
            string path = _addIncludeActionInfo.IncludeFolderPath;

            // Each tool section is checked separately, so a configuration without an assembler
            // still gets the path added for its C and C++ compilers.
            if (toolchainOptions.CCompiler != null)
            {
                UpdateIncludePaths(toolchainOptions.CCompiler, path);
            }

            if (toolchainOptions.CppCompiler != null)
            {
                UpdateIncludePaths(toolchainOptions.CppCompiler, path);
            }

            if (toolchainOptions.Assembler != null)
            {
                UpdateIncludePaths(toolchainOptions.Assembler, path);
            }

            if (toolchainOptions.PreprocessingAssembler != null)
            {
                UpdateIncludePaths(toolchainOptions.PreprocessingAssembler, path);
            }
        }

        public void UpdateIncludePaths(dynamic compiler, string path)
        {
            IList<string> includePathList = compiler.IncludePaths;

            // When the path is already present, Log is replaced for each such tool. If both
            // compilers hold it, only the entry from the later tool remains.
            if (!Utilities.DirectoryPathInList(path, includePathList))
            {
                compiler.IncludePaths.Add(path);
            }
            else
            {
                string status = $"IncludeFolderPathAlreadyPresentCannotAdd {_addIncludeActionInfo.IncludeFolderPath} compiler.directories.IncludePaths";
                _addIncludeActionInfo.Log = new ComponentActionLogInfo { Status = LogStatus.INFO, StatusDescription = status };
            }
        }

        #endregion
    }
}
