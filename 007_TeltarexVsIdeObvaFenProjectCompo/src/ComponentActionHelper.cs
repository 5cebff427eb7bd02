/*
 * Shared helpers for the file handlers. One turns a pack file's absolute path into a toolchain
 * option relative to the $(PackRepoDir) macro. The other adds or removes a file under the
 * project's component folder, either through the project or as a plain disk copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    internal class ComponentActionHelper
    {
        public static IEnumerable<string> GetRelativePathToDefaultPackRepo(IFileInfo fileInfo, string defaultRepoLocation)
        {
            // A null repo location is treated as empty, which leaves the path absolute below.
            if (defaultRepoLocation == null)
            {
                defaultRepoLocation = string.Empty;
            }

            // Both paths go through the same NormalizeSeparator step, so the repo location is
            // matched in the same form as the file path.
            defaultRepoLocation = defaultRepoLocation.NormalizeSeparator();
            var absolutePath = fileInfo.AbsolutePath.NormalizeSeparator();
            // The empty check is needed because string.Replace throws on an empty search string.
            // Every occurrence is replaced, so repo C:\packs and path C:\packs\Foo\1.0\include
            // give $(PackRepoDir)\Foo\1.0\include.
            var relativePackReposMacro = defaultRepoLocation.Length == 0 ? absolutePath : absolutePath.Replace(defaultRepoLocation, "$(PackRepoDir)");
            return new List<string> { relativePackReposMacro };
        }

        public static void GenericFileAddRemove(ComponentAction componentAction, IProjectHandle projectHandle, IFileInfo fileInfo, string subfolder, IOManager ioManager, bool fileHandlingOnly = false)
        {
            if (componentAction == ComponentAction.Add)
            {
                if (ioManager.IsFileExists(fileInfo.AbsolutePath))
                {
                    // File-handling-only mode copies straight into ProjectFolder\subfolder,
                    // creating the folder when needed, without registering the file in the
                    // project. File.Copy throws if the target already exists.
                    if (fileHandlingOnly)
                    {
                        Directory.CreateDirectory(Path.Combine(projectHandle.ProjectFolder, subfolder));
                        File.Copy(fileInfo.AbsolutePath, Path.Combine(projectHandle.ProjectFolder, subfolder, Path.GetFileName(fileInfo.AbsolutePath)));
                    }
                    else
                    {
                        projectHandle.AddFile(fileInfo.AbsolutePath, subfolder, false);
                    }
                }
                else
                {
                    ATServiceProvider.StatusService.ReportWarning("File missing skipping add file from  " + fileInfo.AbsolutePath);
                }
            }
            else
            {
                // Removal works from the file name inside the component folder, so the pack file
                // does not need to exist any more.
                var filename = Path.GetFileName(fileInfo.Name);
                if (filename == null)
                {
                    return;
                }
                var combinedPath = Path.Combine(projectHandle.ProjectFolder, subfolder, filename);
                if (ioManager.IsFileExists(combinedPath))
                {
                    // Files copied in file-handling-only mode are deleted from disk directly.
                    // Otherwise the project removes its own entry by the project-relative path.
                    if (fileHandlingOnly)
                    {
                        File.Delete(combinedPath);
                    }
                    else
                    {
                        projectHandle.RemoveFile(Path.Combine(subfolder, filename), true);
                    }
                }
                else
                {
                    ATServiceProvider.StatusService.ReportWarning("File missing skipping remove file from  " + combinedPath);
                }
            }
        }
    }
}
