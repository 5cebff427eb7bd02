using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Services;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    /// <summary>
    /// Adds the files that copy infos describe to a project, keeping each file's folder below its
    /// source folder under the info's destination path.
    /// </summary>
    internal class ArduinoSourceFilesManager
    {
        private readonly IProjectHandle projectHandle;

        internal ArduinoSourceFilesManager(IProjectHandle projectHandle)
        {
            this.projectHandle = projectHandle;
        }

        internal static IEnumerable<ArduinoFileCopyResult> Copy(IProjectHandle projectHandle, IEnumerable<ArduinoFileCopyInfo> copyInfos)
        {
            var results = new ArduinoSourceFilesManager(projectHandle).Copy(copyInfos);
            // The destination folder of each copied header info is an include path, of each linker
            // script info a library search path, in every configuration.
            var lookupInfos = copyInfos.Where(info => info.SetupLookupPaths && Directory.Exists(info.SourceFolder));
            foreach (var configName in projectHandle.GetConfigNames())
            {
                var options = ProjectImportHelper.GetToolchainOptions(projectHandle, configName);
                options = ProjectImportHelper.SetIncludePaths(options, lookupInfos.Where(info => info.Type == ArduinoFileType.Header).Select(LookupPath));
                foreach (var path in lookupInfos.Where(info => info.Type == ArduinoFileType.LinkerScript).Select(LookupPath).Where(path => !options.Linker.LibrarySearchPaths.Contains(path)))
                {
                    options.Linker.LibrarySearchPaths.Add(path);
                }
                ProjectImportHelper.Commit(projectHandle, options, configName);
            }
            return results;
        }

        private static string LookupPath(ArduinoFileCopyInfo info)
        {
            // Below the project folder, joined with the platform's separator and without the trailing
            // one that would end a quoted -I"..." argument.
            return Path.Combine("$(ProjectDir)", info.DestinationPath.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar));
        }

        internal IEnumerable<ArduinoFileCopyResult> Copy(IEnumerable<ArduinoFileCopyInfo> copyInfos)
        {
            var results = new List<ArduinoFileCopyResult>();
            foreach (var info in copyInfos)
            {
                if (string.IsNullOrEmpty(info.SourceFolder) || !Directory.Exists(info.SourceFolder))
                {
                    continue;
                }
                var sourceRoot = Path.GetFullPath(info.SourceFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (var file in Directory.EnumerateFiles(info.SourceFolder, info.Filter, info.SearchOption).Select(Path.GetFullPath))
                {
                    var destination = Path.Combine(info.DestinationPath, file.Substring(sourceRoot.Length));
                    projectHandle.AddFile(file, Path.GetDirectoryName(destination), info.Link, null, null, info.Overwrite);
                    results.Add(new ArduinoFileCopyResult { CreatedPath = destination, FileType = info.Type });
                }
            }
            return results;
        }
    }
}
