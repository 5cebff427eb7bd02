/*
 * Carries the external-makefile choice of one AS4 GCC configuration into AS5 settings and copies
 * the makefile into the converted project's folder. Convert reads the flag and path from the
 * configuration, copies the file only when the flag is set, and always returns the flag together
 * with the path as written in the project. The copy keeps the makefile's relative subfolder under
 * the target folder. It is skipped for rooted paths, for paths that resolve outside the target
 * folder, and when the source and target files are the same.
 */
using System;
using AvrProjectManagement.Interfaces;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using System.IO;
using ProjectImporter.Core.ProjectConfig;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    public class ExternalMakeFileConverter: IConverter<AVRStudio5ExternalMakeFileSettings>
    {
        private readonly AvrStudio4GccProjectConfigProperties gccProjectProperties;
        private string SourceFolder;
        private string TargetFolder;
        
        /// <summary>
        /// Constructor of ExternalMakeFileConverter
        /// </summary>
        /// <param name="gccProjectProperties">GCC Project properties.</param>
        /// <param name="sourceFolder">Folder of the project to be converted.</param>
        /// <param name="targetFolder">Folder of the converted project.</param>
        public ExternalMakeFileConverter(AvrStudio4GccProjectConfigProperties gccProjectProperties, String sourceFolder, String targetFolder)
        {
            this.gccProjectProperties = gccProjectProperties;
            SourceFolder = sourceFolder;
            TargetFolder = targetFolder;
        }

        /// <summary>
        /// Converts AS4 projects containing external make flies to AS5 projects
        /// </summary>
        /// <returns>External Make file settings including its path.</returns>
        public AVRStudio5ExternalMakeFileSettings Convert()
        {
            bool externalMakeFileOption = IsExternalMakeFileOptionEnabled();
            string externalMakeFilePath = string.Empty;
            // When the option is off, the path stays empty and no file is touched.
            if (externalMakeFileOption == true)
            {
                externalMakeFilePath = GetExternalMakeFilePath();
                CopyExternalMakeFile(externalMakeFilePath);
            }
            return new AVRStudio5ExternalMakeFileSettings(externalMakeFileOption, externalMakeFilePath);
        }

        private bool IsExternalMakeFileOptionEnabled()
        {
            return this.gccProjectProperties.UseExternalMakeFile;
        }

        private string GetExternalMakeFilePath()
        {
            return this.gccProjectProperties.ExternalMakeFile;
        }

        private void CopyExternalMakeFile(string externalMakeFilePath)
        {
            if (!String.IsNullOrEmpty(SourceFolder) || !String.IsNullOrEmpty(TargetFolder))
            {
                // Rooted paths are not copied, but the returned settings still carry them
                // unchanged.
                if (!String.IsNullOrEmpty(externalMakeFilePath) && !Path.IsPathRooted(externalMakeFilePath))
                {
                    // GetDirectoryName keeps the relative subfolder: "build/Makefile" gives
                    // "build", so the file lands in TargetFolder/build, while a bare "Makefile"
                    // gives an empty string and therefore the target folder itself.
                    string targetPath = Path.Combine(TargetFolder, Path.GetDirectoryName(externalMakeFilePath));
                    // Relative paths that climb upward, such as "../tools/Makefile", resolve
                    // outside the target folder, so nothing is created or copied.
                    if (IsInsideFolder(targetPath, TargetFolder))
                    {
                        string sourceFile = Path.Combine(SourceFolder, externalMakeFilePath);
                        Directory.CreateDirectory(targetPath);
                        string targetFile = Path.Combine(targetPath, Path.GetFileName(externalMakeFilePath));
                        // The full paths are compared. When source and target are the same folder,
                        // this prevents copying a file onto itself.
                        if (Path.GetFullPath(sourceFile) != Path.GetFullPath(targetFile))
                        {
                            // Overwrite is on, so an existing target file is replaced; if the
                            // source file is missing, File.Copy throws and the exception leaves
                            // Convert.
                            File.Copy(sourceFile, targetFile, true);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Both paths are made absolute and given exactly one trailing separator before the prefix
        /// test, so "C:\out2" does not count as inside "C:\out", while "C:\out" and "C:\out\build"
        /// do. The comparison ignores case, and an empty argument stands for the current directory.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(String.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
