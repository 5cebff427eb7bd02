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
            return new ArduinoSourceFilesManager(projectHandle).Copy(copyInfos);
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
                    projectHandle.AddFile(file, destination, info.Link, null, null, info.Overwrite);
                    results.Add(new ArduinoFileCopyResult { CreatedPath = destination, FileType = info.Type });
                }
            }
            return results;
        }
    }
}
