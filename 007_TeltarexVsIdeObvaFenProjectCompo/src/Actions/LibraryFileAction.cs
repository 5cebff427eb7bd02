/*
 * Handles library entries, which touch no project files. Each one contributes its absolute path,
 * with the default pack repo location replaced by $(PackRepoDir), as a toolchain option collected
 * under the library category.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class LibraryFileAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.library; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // Returns a one-item list. The path stays absolute when no repo location is known.
            return ComponentActionHelper.GetRelativePathToDefaultPackRepo(fileInfo, defaultRepoLocation);

        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            //do nothing as library files do not require any project folder action
        }
    }
}
