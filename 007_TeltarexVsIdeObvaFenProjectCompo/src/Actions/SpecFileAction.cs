/*
 * Handles library-prefix files from a component: its toolchain options are the file's path
 * relative to the default pack repository, and adding or removing the component leaves the project
 * file untouched.
 */
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;
using System.Collections.Generic;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class SpecFileAction : IComponentAction
    {
        public FileCategory Category
        {
            get
            {
                return FileCategory.libraryPrefix;
            }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // The subfolder argument plays no part in the result.
            return ComponentActionHelper.GetRelativePathToDefaultPackRepo(fileInfo, defaultRepoLocation);
        }
        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
        }
    }
}
