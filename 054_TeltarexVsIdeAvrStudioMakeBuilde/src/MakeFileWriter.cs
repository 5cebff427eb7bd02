using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    /// Defines the interface to write the dependency file, makefile and other utilities
    /// </summary>
    class MakeFileWriter: IDisposable
    {
        private const string OutputFileDependencyFileName = "makedep.mk";
        private const string Header = "################################################################################\r\n" +
                                      "# Automatically-generated file. Do not edit or delete the file\r\n" +
                                      "################################################################################";
        private const string MakeFileName = "Makefile";
        private readonly string _outputDirectory;

        public MakeFileWriter(string outputDirectory)
        {
            this._outputDirectory = outputDirectory;
        }

        /// <summary>
        /// Writes the given contents to our Makefile
        /// </summary>
        /// <param name="contents">the Makefile contents</param>
        internal void Write(string contents)
        {
            string outputDirectory = this._outputDirectory;
            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }

            string makefilePath = Path.Combine(outputDirectory, MakeFileName);
            if (File.Exists(makefilePath))
            {
                File.Delete(makefilePath);
            }

            File.WriteAllText(makefilePath, contents);
        }

        /// <summary>
        /// Creates subdirectories needed for output files, log files, archives
        /// </summary>
        /// <param name="subDirectories">Target Subdirectories being created.</param>
        internal void CreateOutputFolders(IEnumerable<string> subDirectories)
        {
            if (subDirectories != null)
            {
                string outputDirectory = this._outputDirectory;
                foreach (string folder in subDirectories)
                {
                    string path = Path.Combine(outputDirectory, folder);
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Unable to create output Directory {0}. Failure Reason {1}", path, ex.ToString()));
                    }
                }
            }

        }

        /// <summary>
        /// Writes the dependencies information
        /// </summary>
        /// <param name="dependentFiles">the dependent files</param>
        /// <param name="supportedExtensions">the supported extensions</param>
        /// <param name="language">the language of the files</param>
        internal void WriteMakeFileDependencyInformation(IEnumerable<string> dependentFiles, IEnumerable<string> supportedExtensions, string language)
        {
            try
            {
                StringBuilder dependentFilesContentsBuilder = new StringBuilder();

                dependentFilesContentsBuilder.AppendLine(Header);
                dependentFilesContentsBuilder.AppendLine();

                if (dependentFiles != null)
                {
                    foreach (string file in dependentFiles)
                    {
                        string fileExtension = Path.GetExtension(file);

                        if (supportedExtensions.Contains(fileExtension) || supportedExtensions.Contains(".*"))
                        {
                            dependentFilesContentsBuilder.AppendLine(file);
                            dependentFilesContentsBuilder.AppendLine();
                        }
                    }

                    // Create Makefile dependency file
                    string outputDirectory = this._outputDirectory;
                    string target = Path.Combine(outputDirectory, OutputFileDependencyFileName);

                    // Read the existing file.
                    string currentDependencyInformation = null;
                    if (File.Exists(target))
                    {
                        using (StreamReader reader = new StreamReader(target))
                        {
                            currentDependencyInformation = reader.ReadToEnd();
                        }
                    }

                    // Update the file only if it's modified.
                    if (string.IsNullOrEmpty(currentDependencyInformation) || (!currentDependencyInformation.Equals(dependentFilesContentsBuilder.ToString())))
                    {
                        using (StreamWriter outFileStream = new StreamWriter(target))
                        {
                            outFileStream.Write(dependentFilesContentsBuilder.ToString());
                        }
                    }
                }
            }
            catch
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Error, "Failed to Create Target Dependency file"));
            }
        }

        #region IDisposable Support
        public void Dispose()
        {
        }
        #endregion
    }
}
