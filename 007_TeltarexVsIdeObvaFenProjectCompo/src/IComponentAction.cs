/*
 * Contract for each per-category file action: Category names the files it handles, plus the
 * toolchain options it contributes for a file and the project-file work it does on add or remove.
 */
using System.Collections.Generic;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    interface IComponentAction
    {
        FileCategory Category { get; }

        IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder);

        void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager);
    }
}
