/*
 * Supplies the project navigation tree with build outputs and header dependencies by inspecting
 * the output directory that the caller sets through OutputDirectory, OutputFile and OutputType.
 * Output files are listed only if they exist on disk: the main output first, then the same name
 * with each extra extension, skipped for static libraries. Dependencies come from make-style .d
 * files, whose target lines are parsed twice: once keeping absolute paths, once keeping relative
 * ones resolved against the output directory. Entries are then classified by whether they sit
 * under the parent of the default toolchain package's folder. Both passes append to one shared
 * list that is returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Toolchain.XC8ToolchainProvider.Toolchain.C.ToolchainOptionsHelper;

namespace Toolchain.XC8ToolchainProvider.NavigationView
{
    public class XC8NavigationView : INavigationViewInformation
    {
        /// <summary>
        /// Extensions substituted for the main output's extension to find companion files produced
        /// next to it.
        /// </summary>
        private static readonly string[] AdditionalOutputFilesExtension = new string[] { ".eep", ".hex", ".map", ".lss" };
        /// <summary>
        /// Collects the results of both dependency passes; it is created empty in the constructor
        /// and only ever appended to.
        /// </summary>
        private List<DependenciesNavigationViewData> _extDependencyFile;


        /// <summary>
        /// Defines default constructor
        /// </summary>
        public XC8NavigationView()
        {
            _extDependencyFile = new List<DependenciesNavigationViewData>();
        }

        /// <summary>
        /// Returns the List of LabelsNavigationViewData
        /// </summary>
        /// <returns></returns>
        public IList<LabelsNavigationViewData> GetLabels()
        {
            return new List<LabelsNavigationViewData>();
        }

        /// <summary>
        /// Returns Dependencies Navigation View Data
        /// </summary>
        /// <returns></returns>
        public IList<DependenciesNavigationViewData> GetExternalDependencyFiles()
        {
            // Include files are added first and external dependencies second, so the returned list
            // keeps that order.
            GetProjectIncludeFileList(FileType.IncludeFile);
            GetProjectIncludeFileList(FileType.ExternalDependencyFile);
            return _extDependencyFile;
        }

        /// <summary>
        /// Returns List of OutputNavigationViewData
        /// </summary>
        /// <returns></returns>
        public IList<OutputNavigationViewData> GetOutputFiles()
        {
            var info = new List<OutputNavigationViewData>();

            var mainOut = GetOutputFileNavigationInfo();
            if (mainOut != null)
                info.Add(mainOut);

            // Any failure while probing the extra files is reported inside
            // GetAdditionalOutputFiles, so this call still returns the main output.
            var additionalOuts = GetAdditionalOutputFiles();
            if (additionalOuts.Count() > 0)
                info.AddRange(additionalOuts);
            
            return info;
        }


        /// <summary>
        /// Gets Additional Output Files
        /// </summary>
        /// <returns></returns>
        private IEnumerable<OutputNavigationViewData> GetAdditionalOutputFiles()
        {
            var info = new List<OutputNavigationViewData>();
            try
            {
                //For library file (.a) only elf and a file will be generated and in this case other types of out 
                //will not be present, hence return empty list to display in the output
                if (BuildOutputArtifactType.StaticLibrary.ToString() == OutputType)
                    return info;

                // Each extension is tried through GetOutputFileNavigationInfo, and files that do
                // not exist come back null and are dropped.
                info.AddRange(AdditionalOutputFilesExtension.Select(GetOutputFileNavigationInfo).Where(info1 => info1 != null));
            }
            catch (Exception)
            {
                XC8ToolchainStatusReportService.ReportStatus(ObvaFen.Services.StatusSeverity.Error, "Could not get the additional output files");
            }

            return info;
        }


        /// <summary>
        /// Output Navigation View Information
        /// </summary>
        /// <param name="newExtension"></param>
        /// <returns></returns>
        private OutputNavigationViewData GetOutputFileNavigationInfo(string newExtension="")
        {
            OutputNavigationViewData outInfo = null;
            // With no output file name there is nothing to probe, so null is returned and callers
            // skip the entry.
            if (!string.IsNullOrEmpty(OutputFile))
            {
                string outFileWithNewExt = OutputFile;

                // The default empty extension means the main output itself; for example OutputFile
                // "app.elf" with ".hex" becomes "app.hex".
                if (!string.IsNullOrEmpty(newExtension))
                {
                    //Change extension from .elf to xyz
                    outFileWithNewExt = Path.ChangeExtension(OutputFile, newExtension);
                }

                var outFilePath = Path.Combine(OutputDirectory, outFileWithNewExt);

                // Only files actually present in the output directory produce an entry.
                if (File.Exists(outFilePath))
                {
                    outInfo = new OutputNavigationViewData
                    {
                        File = Path.GetFileName(outFileWithNewExt),
                        AbsolutePath = outFilePath
                    };
                }
            }

            return outInfo;
        }


        /// <summary>
        /// This function get the navigation view object list of given filetype
        /// </summary>
        /// <param name="fileType"></param>
        private void GetProjectIncludeFileList(FileType fileType)
        {
            // A missing or unset output directory yields no dependencies rather than an exception;
            // every .d file below it, in subfolders too, is read.
            if (!string.IsNullOrEmpty(OutputDirectory) && Directory.Exists(OutputDirectory))
            {
                foreach (var file in Directory.GetFiles(OutputDirectory, "*.d", SearchOption.AllDirectories))
                {
                    _extDependencyFile.AddRange(GetDependencyfileDetails(file, fileType));
                }
            }
        }

        /// <summary>
        /// This function do all string formatting
        /// </summary>
        /// <param name="strInput"></param>
        private string FormatInputString(string strInput)
        {
            // Joins a backslash followed by whitespace into one space, so "C:/My\ Dir/a.h:"
            // becomes "C:/My Dir/a.h" once the trailing colon is also removed and the rest
            // trimmed.
            string pattern = @"\\\s+";
            string replacement = " ";
            Regex rgx = new Regex(pattern);
            string formatedString = rgx.Replace(strInput, replacement);

            if (formatedString.EndsWith(":"))
            {
                formatedString = formatedString.Remove(formatedString.Length - 1).Trim();
            }
            return formatedString;
        }


        /// <summary>
        /// This function gets the navigation views for the required dependency file type
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <param name="fileType"></param>
        private List<DependenciesNavigationViewData> GetDependencyfileDetails(string strFilePath, FileType fileType)
        {
            List<DependenciesNavigationViewData> _tempDepFileList = new List<DependenciesNavigationViewData>();
            string strLine;
            using (System.IO.StreamReader file = new System.IO.StreamReader(strFilePath))
            {
                while ((strLine = file.ReadLine()) != null)
                {
                    // Only lines ending in a colon are treated as file entries; other lines in the
                    // .d file are ignored.
                    if (!string.IsNullOrEmpty(strLine) && strLine.EndsWith(":"))
                    {
                        string newinputLine = FormatInputString(strLine);
                        // The include pass keeps absolute paths only, while the external pass
                        // keeps relative paths only, so each path is handled by exactly one of the
                        // two passes.
                        if (fileType == FileType.IncludeFile)
                        {
                            // Picking up rooted files only
                            if (Path.IsPathRooted(newinputLine) == false)
                                continue;
                        }
                        else
                        {
                            // Skipping rooted files
                            // Relative files are resolved against the output directory
                            if (Path.IsPathRooted(newinputLine) == true)
                                continue;
                            newinputLine = Path.Combine(OutputDirectory, newinputLine);
                        }

                        // Normalises segments such as ".." so the same file reached by different
                        // relative routes yields one absolute path.
                        newinputLine = Path.GetFullPath(newinputLine);
                        var dependencyInfo = new DependenciesNavigationViewData
                        {
                            File = Path.GetFileName(newinputLine),
                            AbsolutePath = newinputLine,
                            FileType = fileType

                        };

                        var defaultXc8FolderPath = this.DefaultToolChainBasePath();
                        // The parent of the default package's folder is used as the boundary, so
                        // headers from any sibling version folder beside it still count as
                        // toolchain headers; with no default package or no parent, no
                        // reclassification happens.
                        defaultXc8FolderPath = string.IsNullOrEmpty(defaultXc8FolderPath) ? null
                            : Directory.GetParent(defaultXc8FolderPath) == null ? null : Directory.GetParent(defaultXc8FolderPath).FullName;

                        // A path not containing that boundary, compared case-insensitively, is
                        // turned into an external dependency; for example with boundary
                        // "C:\tools\tc", "D:\lib\x.h" becomes external while
                        // "C:\tools\tc\v1\include\io.h" keeps its pass's type.
                        dependencyInfo = defaultXc8FolderPath == null
                            ? dependencyInfo
                            : (newinputLine.ToLower().Contains(defaultXc8FolderPath.ToLower()))
                                ? dependencyInfo
                                : new DependenciesNavigationViewData
                                {
                                    File = Path.GetFileName(newinputLine),
                                    AbsolutePath = newinputLine,
                                    FileType = FileType.ExternalDependencyFile
                                };

                        // Uses the entry type's equality to skip adding an entry already collected
                        // from this .d file.
                        if (!_tempDepFileList.Contains(dependencyInfo))
                            _tempDepFileList.Add(dependencyInfo);
                    }
                }
            }
            return _tempDepFileList;
        }


        public string OutputFile { get; set; }


        public string ProjectName { get; set; }


        public string OutputDirectory { get; set; }


        public string OutputType { get; set; }


        /// <summary>
        /// For xc8 toolchain version will be considered as base path 
        /// </summary>
        /// <returns></returns>
        protected string DefaultToolChainBasePath()
        {
            // Stays empty when the toolchain service, its package manager or a default package is
            // missing, which disables the classification above.
            string defaultToolChainBasePath = string.Empty;
            IToolchainService toolChainPackageService = ATServiceProvider.ToolchainService;
            if (toolChainPackageService != null)
            {
                IToolchainPackagesManager packageManager = toolChainPackageService.GetPackagesManager("com.norvador.xc8");
                if (packageManager != null)
                {
                    ToolchainPackage package = packageManager.DefaultPackage;
                    if (package != null)
                    {
                        defaultToolChainBasePath = package.BasePath;
                    }
                }
            }
            return defaultToolChainBasePath;
        }
    }
}
