using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    /// <summary>
    /// Header files change the include options only; no file is added to the project.
    /// </summary>
    class HeaderFileScriptAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.header; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // The header's full path, with the repo replaced by the macro, becomes the option
            // value.
            return ComponentActionHelper.GetRelativePathToDefaultPackRepo(fileInfo, defaultRepoLocation);
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            //add or remove header direct header file path but not adding the component folder as it is already involved in the component build with some configuration which may vary from owner to owner basis. do nothing.
        }
    }
}
