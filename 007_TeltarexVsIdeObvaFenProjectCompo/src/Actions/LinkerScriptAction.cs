/*
 * Handles linker-script files, which are placed in the project under the component folder and also
 * referenced by a toolchain option pointing at that project location. Removal finds the file by
 * name in that folder and only warns when it is gone.
 */
using System.Collections.Generic;
using System.IO;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class LinkerScriptAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.linkerScript; }
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // Only the file name is kept. For subfolder Device_Startup and name gcc/script.ld the
            // option is $(ProjectDir)\Device_Startup\script.ld, which is the same location the
            // remove branch checks.
            var relativePath = Path.Combine("$(ProjectDir)", subfolder, Path.GetFileName(fileInfo.Name));
            return new List<string> {relativePath};
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            if (componentAction == ComponentAction.Add)
            {
                // A missing pack file only produces a warning, so one absent file does not stop
                // the rest of the component.
                if (ioManager.IsFileExists(fileInfo.AbsolutePath))
                {
                    projectHandle.AddFile(fileInfo.AbsolutePath, subfolder, false);
                }
                else
                {
                    ATServiceProvider.StatusService.ReportWarning("File missing skipping add file from  " + fileInfo.AbsolutePath);
                }
            }
            else
            {
                var filename = Path.GetFileName(fileInfo.Name);
                // GetFileName returns null only for a null name, and nothing is removed in that
                // case.
                if (filename == null)
                {
                    return;
                }
                var combinedPath = Path.Combine(projectHandle.ProjectFolder, subfolder, filename);
                if (ioManager.IsFileExists(combinedPath))
                {
                    // RemoveFile takes the project-relative path, while the existence check above
                    // used the absolute one.
                    projectHandle.RemoveFile(Path.Combine(subfolder, Path.GetFileName(fileInfo.Name)), true);
                }
                else
                {
                    ATServiceProvider.StatusService.ReportWarning("File missing skipping remove file from  " + combinedPath);
                }
            }
        }
    }
}
