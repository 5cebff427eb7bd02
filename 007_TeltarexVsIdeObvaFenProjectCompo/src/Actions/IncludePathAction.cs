/*
 * Handles include entries, which touch no project files. Each one contributes its absolute path,
 * with the default pack repo location replaced by $(PackRepoDir), as a toolchain option collected
 * under the include category.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class IncludePathAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.include; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // Returns a one-item list. The path stays absolute when no repo location is known.
            return ComponentActionHelper.GetRelativePathToDefaultPackRepo(fileInfo, defaultRepoLocation);

        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            //do nothing as include paths do not require any project folder action
        }
    }
}
