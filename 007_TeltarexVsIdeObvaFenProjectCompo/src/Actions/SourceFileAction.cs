/*
 * Handles plain source files. They contribute no toolchain options, and each one is added to or
 * removed from the component folder and registered in the project through the shared add/remove
 * helper.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class SourceFileAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.source; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            return new List<string>();
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            ComponentActionHelper.GenericFileAddRemove(componentAction, projectHandle, fileInfo, subfolder, ioManager);
        }

    }
}
