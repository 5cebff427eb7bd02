/*
 * Finds what has changed in a component's project output since it was recorded. It reports files
 * whose current content hash differs from the stored hash, and project properties whose current
 * value differs from the value in the component's settings file. Component files are looked up
 * under a subfolder named CClass_CGroup inside the project folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.Utilities;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.ComponentManagerUI
{
    public class ProjectComponentModificationTracker : IProjectComponentModificationTracker
    {
        private readonly IProjectHandle _projectHandle;
        private readonly IFileContentHashCalculator _fileHashCalculator;
        
        public ProjectComponentModificationTracker(IProjectHandle projectHandle, IFileContentHashCalculator fileHashCalculator)
        {
            _projectHandle = projectHandle;
            _fileHashCalculator = fileHashCalculator;
        }

        /// <summary>
        /// Only files with a stored hash and the config attribute are checked. For CClass "Foo",
        /// CGroup "Bar" and a file named "src/conf.h", the path checked is
        /// ProjectFolder/Foo_Bar/conf.h, or ProjectFolder/conf.h when SelectString is DebugHooks.
        /// The full path is returned when the hashes differ by ordinal comparison.
        /// </summary>
        public IEnumerable<String> GetListOfModifiedFiles(IProjectComponent projectComponent)
        {
            var modifiedFiles = new List<String>();
            var subFolder = projectComponent.CClass + "_" + projectComponent.CGroup;

            foreach (var fileInfo in projectComponent.Files)
            {
                if (Ignore(fileInfo)) continue;

                var fileName = Path.GetFileName(fileInfo.Name);
                if (fileName == null) continue;

                var filePath = IgnoreSubFolder(fileInfo) ? Path.Combine(_projectHandle.ProjectFolder, fileName) : 
                                Path.Combine(_projectHandle.ProjectFolder, subFolder, fileName);
                var newFileContentHash = _fileHashCalculator.GetFileContentHash(filePath);

                if (!string.Equals(fileInfo.FileContentHash, newFileContentHash))
                {
                    modifiedFiles.Add(filePath);
                }
            }

            return modifiedFiles;
        }

        /// <summary>
        /// Reads each file marked ProjectProperties from the component subfolder, with no hash or
        /// attribute filter and no DebugHooks exception. Each stored setting is compared, ignoring
        /// case, with the project's unevaluated value for the same configuration. A name is added
        /// once per differing entry, so a property that differs in two configurations appears
        /// twice.
        /// </summary>
        public IEnumerable<string> GetListOfModifiedProperties(IProjectComponent projectComponent, IProjectHandle projectHandle)
        {
            var modifiedProperties = new List<string>();
            var subFolder = projectComponent.CClass + "_" + projectComponent.CGroup;

            foreach (var fileInfo in projectComponent.Files)
            {
                var fileName = Path.GetFileName(fileInfo.Name);

                if ((fileName != null) && (fileInfo.SelectString == "ProjectProperties"))
                {
                    ProjectSettingsFileParser.GetProjectProperties(Path.Combine(_projectHandle.ProjectFolder, subFolder, fileName)).ForEach
                    (
                        oldSetting =>
                        {
                            // The settings file path comes from the handle given to the
                            // constructor, while the current property values come from the handle
                            // passed to this method.
                            if(!projectHandle.GetPropertyUnevaluated(oldSetting.Item1, oldSetting.Item2.ConfigName).Equals(oldSetting.Item2.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                modifiedProperties.Add(oldSetting.Item1);
                            }
                        }
                    );
                }
            }

            return modifiedProperties;
        }

        /// <summary>
        /// True only when SelectString is exactly DebugHooks; such files are expected directly in
        /// the project folder instead of the component subfolder.
        /// </summary>
        private bool IgnoreSubFolder(IFileInfo file)
        {
            return (!string.IsNullOrEmpty(file.SelectString) && file.SelectString.Equals("DebugHooks"));
        }

        /// <summary>
        /// Ignore files :
        /// 1. If they are not supposed to get overridden.
        /// 2. If the hash information is missing
        /// </summary>
        /// <param name="fileInfo">file info to check for ignore</param>
        private bool Ignore(IFileInfo fileInfo)
        {
            return fileInfo.FileContentHash == null || fileInfo.Attribute != "config";
        }
    }
}
