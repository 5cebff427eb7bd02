/*
 * Handles debug-hook files in the other category. They contribute no toolchain options, and only
 * files with the config attribute are put into or taken out of the project.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class DebugHooksAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.other; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // returning empty as debug hooks dont have any alteration in settings
            return new List<string>();
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            var fileHandlingOnly = false;

            // Non-config debug-hook files are ignored on both add and remove.
            if (fileInfo.Attribute != FileAttribute.config.ToString()) return;
            // Clearing the subfolder places the file at the project root instead of the component
            // folder, and removal looks for it at the root as well.
            subfolder = "";
            ComponentActionHelper.GenericFileAddRemove(componentAction, projectHandle, fileInfo, subfolder, ioManager, fileHandlingOnly);
        }
    }
}
