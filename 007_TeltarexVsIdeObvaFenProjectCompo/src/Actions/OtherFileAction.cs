/*
 * Handles files in the other category that are neither project-property nor debug-hook files. They
 * contribute no toolchain options, and only config-attribute files are added to or removed from
 * the component folder of the project.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class OtherFileAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.other; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // returning empty as other file dont have any alteration in settings
            return new List<string>();
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            // Any other attribute leaves the project untouched on both add and remove.
            if (fileInfo.Attribute != FileAttribute.config.ToString()) return;
            ComponentActionHelper.GenericFileAddRemove(componentAction, projectHandle, fileInfo, subfolder, ioManager);
        }
    }
}
