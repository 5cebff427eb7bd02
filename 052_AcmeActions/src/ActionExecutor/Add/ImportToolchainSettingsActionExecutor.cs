/*
 * Loads a toolchain settings file into the project by setting its "ToolchainSettings" property to
 * the file's full text. The file name without its extension is passed as the third argument.
 */
using Acme.Actions.ActionInfo.Add;
using ObvaFen.Services;
using EnvDTE;
using System;
using System.IO;

namespace Acme.Actions.ActionExecutor.Add
{
    public class ImportToolchainSettingsActionExecutor : ComponentActionExecutor
    {
        private ImportToolchainSettingsActionInfo _actionInfo;

        public ImportToolchainSettingsActionExecutor(ImportToolchainSettingsActionInfo useNewlibActionInfo)
        {
            _actionInfo = useNewlibActionInfo;
        }

        public override void Execute(Object projectObject)
        {
            try
            {
                Project project = (Project)projectObject;
                // The 'as' cast gives null when the project object is not an IProjectHandle; the
                // next call then throws, and the catch wraps the error.
                IProjectHandle projectHandle = project.Object as IProjectHandle;
                projectHandle.SetProperty("ToolchainSettings", File.ReadAllText(_actionInfo.FilePath), Path.GetFileNameWithoutExtension(_actionInfo.FilePath));
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to load toolchain settings."+ ex.Message);
            }
        }
    }
}
