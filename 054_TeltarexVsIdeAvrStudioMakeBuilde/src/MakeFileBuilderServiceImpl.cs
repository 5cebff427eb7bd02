/*
 * Generates a makefile for one project build from an AVRTaskInfo and a toolchain. GenerateMakeFile
 * picks a C or C++ generate manager by language, deserializes the toolchain settings and adds
 * referenced projects' outputs to the linker lists. It then fills a MakeFileProperties object with
 * options, tool paths, versions, output flags, custom activities and file and folder paths. A
 * template from Resources is loaded into a StringBuilder, and its $$$...$$$ placeholders are
 * replaced with those values and with pattern and per-file rules for the compiler, preprocessing
 * assembler, assembler, linker and archiver. Options longer than the command-line limit are
 * written to .mk files that the rules pass to the tool. The private steps share instance fields
 * and rely on the order GenerateMakeFile calls them in.
 */
namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    #region Import Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Library.Toolchain;
    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Build;
    using global::ObvaFen.Toolchain.Interfaces;
    using global::ObvaFen.Utilities;
    using global::ObvaFen.Utilities.Shell;
    using Teltarex.VsIde.AvrStudio.Utils;
    using EnvDTE;
    using Microsoft.Build.Framework;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
    using Language = global::ObvaFen.Extensibility.Toolchain.Language;

    #endregion

    #region Class Declaration

    /// <summary>
    /// Implements both builder service interfaces over one set of per-run fields. Each
    /// GenerateMakeFile call overwrites those fields, and GetMakeFileContent returns the text left
    /// by the most recent run.
    /// </summary>
    public sealed class MakeFileBuilderServiceImpl : IMakeFileBuilderService, SMakeFileBuilderService
    {
        #region Constants

        /// <summary>
        /// Limit used by the two-argument GenerateMakeFile overload. With it, per-file compiler
        /// options of 7168 characters stay inline in the rule, while 7169 characters move them into
        /// a .mk options file.
        /// </summary>
        private const long DefaultMaxCommandlineLength = 7168;

        #endregion

        #region Fields

        /// <summary>
        /// Compared with the option string length in per-file compile and assemble rules, and with
        /// the whole assembled command for the linker and archiver rules; set at the start of each
        /// run.
        /// </summary>
        private long _maxCommandLineLength;
        /// <summary>
        /// Build inputs of the current run: project directory, configuration, language, device,
        /// toolchain settings, content, misc and folder lists, output type and replaceable project
        /// properties.
        /// </summary>
        private AVRTaskInfo _taskInfo;
        /// <summary>
        /// Read only for the device support provider that turns the device into its
        /// toolchain-friendly name.
        /// </summary>
        private IToolchain _toolchain;
        /// <summary>
        /// Deserialized options after referenced projects' libraries and search paths are merged
        /// in; read again for library dependencies and for validating compiler commands.
        /// </summary>
        private ProjectToolchainOptions _projecttoolchainOptions;
        /// <summary>
        /// Language-specific manager set by InitializeMakeFileGenerateManager; every tool lookup,
        /// display name, version and custom activity comes through it.
        /// </summary>
        private MakeFileGenerateManager _makeFileGenerateManager;
        /// <summary>
        /// Holds the template and then the substituted makefile text; stays null until a run loads
        /// the template, which GetMakeFileContent checks for.
        /// </summary>
        private StringBuilder _makeFileContentBuilder;
        /// <summary>
        /// Created fresh per run; collects every value substituted into the template, plus the
        /// post-build and clean command lists that option files add clean commands to.
        /// </summary>
        private MakeFileProperties _substitutableProperties;
        /// <summary>
        /// Paths of every .mk options file written during generation; ReplaceProjectProperties
        /// rewrites each one. Entries are only added by this class, never removed.
        /// </summary>
        private List<string> _makeDependencyFiles; 
        #endregion

        #region Properties

        /// <summary>
        /// Folder holding the generated makefile and the options files: for Directory "C:\p" and
        /// Configuration "Debug" it is "C:\p\Debug". Source paths in rules get a ".." prefix
        /// because the makefile sits one level below the project directory.
        /// </summary>
        private string MakeFileDirectory
        {
            get { return Path.Combine(_taskInfo.Directory, _taskInfo.Configuration); }
        }

        /// <summary>
        /// Source of the make executable and shell utility paths returned by FullPathToBuilder and
        /// ShellUtilsPath; generation itself does not read it.
        /// </summary>
        private readonly MakeFileBuilderOptions _provider;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the MakeFileBuilderServiceImpl class
        /// </summary>
        public MakeFileBuilderServiceImpl(MakeFileBuilderOptions provider)
        {
            _provider = provider;
            _makeDependencyFiles = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the MakeFileBuilderServiceImpl class
        /// </summary>
        internal MakeFileBuilderServiceImpl()
        {
            // The option-file list starts empty, as with the public constructor.
            _provider = new MakeFileBuilderOptions();
            _makeDependencyFiles = new List<string>();
        }

        #endregion

        #region Methods

        #region Interface Implementations

        /// <summary>
        /// Generate Make File for the given input
        /// </summary>
        /// <param name="toolchain">Chosen Toolchain.</param>
        /// <param name="avrTaskInfo">All the build properties in that object.</param>
        public void GenerateMakeFile(IToolchain toolchain, AVRTaskInfo avrTaskInfo)
        {
            // Delegates with DefaultMaxCommandlineLength, 7168, as the limit.
            GenerateMakeFile(toolchain, avrTaskInfo, MakeFileBuilderServiceImpl.DefaultMaxCommandlineLength);
        }

        /// <summary>
        /// Generate Make File for the given input
        /// </summary>
        /// <param name="toolchain">Chosen Toolchain.</param>
        /// <param name="avrTaskInfo">All the build properties in that object.</param>
        /// <param name="maxCommandLineLength">maximum command line length (platform default limit: windows 8K; Unix 128K)</param>
        public void GenerateMakeFile(IToolchain toolchain, AVRTaskInfo avrTaskInfo, long maxCommandLineLength)
        {
            // A null argument raises ArgumentException, not ArgumentNullException, naming the
            // parameter; no field has been changed at that point.
            if (toolchain == null)
            {
                throw new ArgumentException(
                    string.Format("Argument cannot be null"),
                    "toolchain");
            }

            if (avrTaskInfo == null)
            {
                throw new ArgumentException(
                    string.Format("Argument cannot be null"),
                    "avrTaskInfo");
            }

            // Stored in fields because every later step reads them from there instead of taking
            // parameters.
            _toolchain = toolchain;
            _taskInfo = avrTaskInfo;
            _maxCommandLineLength = maxCommandLineLength;

            // Runs outside the try block, so anything thrown here is neither reported to the
            // status service nor wrapped. It must run before the deserialize call, which goes
            // through the manager.
            InitializeMakeFileGenerateManager(toolchain);
            
            try
            {
                // Reset per run so values and clean commands collected by an earlier call do not
                // carry over into this makefile.
                _substitutableProperties = new MakeFileProperties();
                ProjectToolchainOptions toolchainOptions = _makeFileGenerateManager.DeserializeToolchainSettings(_taskInfo.ToolchainSettings, _taskInfo.Device);
                // References are merged before properties are built, so ConstructCommandLine and
                // GenerateLibraryDependencies see the referenced projects' outputs.
                _projecttoolchainOptions = IncludeProjectReferences(toolchainOptions);
                ConstructMakeFileProperties();
                // The template is loaded only after every property exists, because substitution
                // reads them all at once.
                InitializeMakeFileTemplate();
                // Besides replacing placeholders, this builds the rules and writes any .mk options
                // files, filling _makeDependencyFiles and the clean list as a side effect.
                SubstituteParametersInMakeFileContents();
                // Must follow substitution: the options files it rewrites are created there, and
                // $(...) tokens brought in by template and rule text are resolved only now.
                ReplaceProjectProperties();
                // Runs last so the file written to disk matches what GetMakeFileContent returns
                // afterwards.
                CreateMakeFile();
            }
            catch (Exception ex)
            {
                // Any failure inside the try is reported as status 13000 with severity Error,
                // naming the project and the exception message, and then rethrown as
                // MakeFileGenFailureException with the caught exception as its inner exception.
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                                                 13000,
                                                                 StatusSeverity.Error,
                                                                 string.Format(Resources.FailedToGenerateMakeFileForBuildingProject, _taskInfo.Project, ex.Message),
                                                                 ex.InnerException));
                throw new MakeFileGenFailureException("Error in generating MakeFile", ex);
            }
        }

        /// <summary>
        /// C gets CMakeFileGenerateManager and CPP gets CppMakeFileGenerateManager. For any other
        /// language, ASSEMBLY included, the field keeps its previous value, which is null on a new
        /// instance; the first use inside GenerateMakeFile's try block then throws and is reported
        /// as a generation failure.
        /// </summary>
        private void InitializeMakeFileGenerateManager(IToolchain toolchain)
        {
            switch (_taskInfo.Language)
            {
                case Language.C:
                    _makeFileGenerateManager = new CMakeFileGenerateManager(toolchain);
                    break;

                case Language.CPP:
                    _makeFileGenerateManager = new CppMakeFileGenerateManager(toolchain);
                    break;
            }
        }

        /// <summary>
        /// Replace Tokens "$(TokenName)" by Actual content(Property value)
        /// </summary>
        private void ReplaceProjectProperties()
        {
            // Each key is replaced literally wherever it appears, so a pair such as
            // ("$(PackRepoDir)", path) swaps every occurrence. Pairs are applied in the
            // collection's enumeration order, one pass each.
            foreach (KeyValuePair<string, string> replaceableProjectProperty in _taskInfo.ReplaceableProjectProperties)
            {
                // StringBuilder.Replace edits the builder in place and returns the same instance,
                // so the assignment keeps the field unchanged.
                _makeFileContentBuilder = _makeFileContentBuilder.Replace(replaceableProjectProperty.Key, replaceableProjectProperty.Value);
                // Options files are rewritten once per property pair, so with P pairs and F files
                // each file is read and written P times.
                if (_makeDependencyFiles.Any())
                {
                    ReplaceProjectPropertiesInMakeDependencyFiles(replaceableProjectProperty);
                }
            }
        }

        /// <summary>
        /// Applies one property pair to every options file on disk and also turns backslashes into
        /// forward slashes in its text. A path whose file no longer exists is skipped rather than
        /// recreated.
        /// </summary>
        private void ReplaceProjectPropertiesInMakeDependencyFiles(KeyValuePair<string, string> replaceableProjectProperty)
        {
            foreach (string makeDependencyFile in _makeDependencyFiles)
            {
                if (!File.Exists(makeDependencyFile))
                {
                    continue;
                }

                string content = File.ReadAllText(makeDependencyFile);
                content = content.Replace(replaceableProjectProperty.Key, replaceableProjectProperty.Value);
                content = content.Replace('\\', '/');
                File.WriteAllText(makeDependencyFile, content);
            }
        }

        /// <summary>
        /// Generate the content and Output the MakeFile to the path provided.
        /// </summary>
        private void CreateMakeFile()
        {
            // Read once; output folders are created only when this list is non-null and has at
            // least one entry.
            ITaskItem[] folderList = _taskInfo.FolderList;
            // The writer is disposed at the end of the block, after the makefile text, the
            // dependency information and any output folders have been written.
            using (MakeFileWriter makeFileWriter = new MakeFileWriter(MakeFileDirectory))
            {
                string makeFileContent = _makeFileContentBuilder.ToString();

                makeFileWriter.Write(makeFileContent);
                // The content items' string forms become the file list, and
                // GetAllSupportedExtensions supplies every extension the tools accept for this
                // language; both go to the writer together with the language name.
                IEnumerable<string> supportedFileExtensions = _taskInfo.ContentList.Select(x => x.ToString());
                IEnumerable<string> supportedFileExtensionsForAtool = GetAllSupportedExtensions();
                makeFileWriter.WriteMakeFileDependencyInformation(supportedFileExtensions, supportedFileExtensionsForAtool, _taskInfo.Language.ToString());


                if ((folderList != null) && folderList.Any())
                {
                    IEnumerable<string> folderListContent = _taskInfo.FolderList.Select(x => x.ToString());
                    makeFileWriter.CreateOutputFolders(folderListContent);
                }
            }
        }


        /// <summary>
        /// Concatenates the tool extension lists for the language: C gets the C compiler, assembler
        /// and preprocessing assembler lists; CPP puts the C++ compiler's list first; ASSEMBLY gets
        /// only the assembler's. Duplicates across tools are kept. Any other language throws
        /// InvalidOperationException, which GenerateMakeFile's catch wraps.
        /// </summary>
        private IEnumerable<string> GetAllSupportedExtensions()
        {
            List<string> supportedExtensions = new List<string>();

            switch (_taskInfo.Language)
            {
                case Language.C:
                {
                    supportedExtensions.AddRange(GetCCompilerSupportedFileExtensions());
                    supportedExtensions.AddRange(GetAssemblerInfoSupportedFileExtensions());
                    supportedExtensions.AddRange(GetPreprocessingAssemblerSupportedFileExtensions());
                    return supportedExtensions;
                }

                case Language.CPP:
                {
                    supportedExtensions.AddRange(GetCppCompilerSupportedFileExtensions());
                    supportedExtensions.AddRange(GetCCompilerSupportedFileExtensions());
                    supportedExtensions.AddRange(GetAssemblerInfoSupportedFileExtensions());
                    supportedExtensions.AddRange(GetPreprocessingAssemblerSupportedFileExtensions());
                    return supportedExtensions;
                }

                case Language.ASSEMBLY:
                {
                    supportedExtensions.AddRange(GetAssemblerInfoSupportedFileExtensions());
                    return supportedExtensions;
                }

                default:
                    throw new InvalidOperationException(string.Format("The language is not supported by the Makefile builder {0}", _taskInfo.Language));
            }
        }

        /// <summary>
        /// Initializes the make file content builder with the contents of the template file.
        /// </summary>
        private void InitializeMakeFileTemplate()
        {
            // The whole template is held in memory, and every later step edits this one builder.
            string makeFileTemplate = Resources.MakeFileTemplate;
            _makeFileContentBuilder = new StringBuilder(makeFileTemplate);
        }

        /// <summary>
        /// Gets the C Compiler command line template.
        /// </summary>
        /// <returns>Returns C Compiler command line template</returns>
        private static string GetCCompilerCommandLineTemplate()
        {
            // Template for one C compile rule; its $$$...$$$ slots are filled by
            // ConstructCFileCompilerCommand.
            string cCompilerCommand = Resources.CCompilerCommandString;
            return cCompilerCommand;
        }

        /// <summary>
        /// Gets Linker command line template.
        /// </summary>
        /// <returns>Returns linker command line template</returns>
        private static string GetLinkerCommandLineTemplate()
        {
            // Template for the link rule, filled by GetLinkerCommand.
            string linkerCommand = Resources.LinkerCommandString;
            return linkerCommand;
        }

        /// <summary>
        /// Gets Archiver command line template.
        /// </summary>
        /// <returns>Returns archiver command template</returns>
        private static string GetArchiverCommandLineTemplate()
        {
            // Template for the archive rule, filled by GetArchiverCommand.
            string archiverCommand = Resources.ArchiverCommandString;
            return archiverCommand;
        }

        /// <summary>
        /// Gets Preprocessing Assembler command line template.
        /// </summary>
        /// <returns>Returns Pre processing assembler command template</returns>
        private static string GetPreprocessingAssemblerCommandLineTemplate()
        {
            // Template for one preprocessing assembler rule, filled by
            // ConstructPreprocessingAssemblerCommand.
            string preProcessingAssemblerCommand = Resources.PreprocessingAssemblerCommandString;
            return preProcessingAssemblerCommand;
        }

        /// <summary>
        /// Gets Assembler command line template.
        /// </summary>
        /// <returns>Returns assembler command template</returns>
        private static string GetAssemblerCommandLineTemplate()
        {
            // Template for one assembler rule, filled by ConstructAssemblerCommand.
            string preProcessingAssemblerCommand = Resources.AssemblerCommandString;
            return preProcessingAssemblerCommand;
        }

        /// <summary>
        /// Check if the file type is handled by preprocesssor
        /// </summary>
        /// <param name="fileExtension">file type as found in the project</param>
        /// <returns>True if supported by preprocessor</returns>
        private bool IsFileTypeHandledByPreprocessingAssembler(string fileExtension)
        {
            // The comparison is case-sensitive, so ".S" and ".s" are different extensions here; a
            // missing preprocessing assembler gives an empty list and so false.
            return GetPreprocessingAssemblerSupportedFileExtensions().Any(x => x.Equals(fileExtension, StringComparison.InvariantCulture));
        }

        /// <summary>
        /// Check if the file type is handled by assembler
        /// </summary>
        /// <param name="fileExtension">file type as found in the project</param>
        /// <returns>True if supported by assembler</returns>
        private bool IsFileTypeHandledByAssembler(string fileExtension)
        {
            // Case-sensitive like the preprocessing check; false when the manager has no
            // assembler.
            return GetAssemblerInfoSupportedFileExtensions().Any(x => x.Equals(fileExtension, StringComparison.InvariantCulture));
        }

        /// <summary>
        /// Get the Make File Content and return it as a string.
        /// </summary>
        /// <returns>Returns make file content</returns>
        public string GetMakeFileContent()
        {
            // Returns "" until some run has loaded the template; after a failed run it returns
            // whatever text the builder had reached.
            if (_makeFileContentBuilder == null)
            {
                return string.Empty;
            }

            return _makeFileContentBuilder.ToString();
        }

        #endregion

        #region MakeFile Construction

        /// <summary>
        /// Construct all the Properties in the Make File
        /// </summary>
        private void ConstructMakeFileProperties()
        {
            // Fills _substitutableProperties step by step from _makeFileGenerateManager, _taskInfo
            // and the merged options; the file and folder population comes last, after tool
            // information and custom activities are known.
            try
            {
                ConstructCommandLine(_projecttoolchainOptions);

                ConstructToolVersionInformation();

                var project = _taskInfo.Project;

                // Only the project file's name is kept, with spaces escaped; later steps test this
                // value for a space to decide whether files need explicit rules.
                _substitutableProperties.ProjectFileName = MakeFileUtils.EscapeSpaceCharacter(Path.GetFileName(_taskInfo.ProjectFile));
                // Two forms of the output path: one with escaped spaces for make targets, and one
                // quoted when it has a space, used in the linker and archiver length checks.
                _substitutableProperties.OutputFilePath = MakeFileUtils.EscapeSpaceCharacter(_taskInfo.OutputFile);
                _substitutableProperties.OutputFilePathAsArgs = MakeFileUtils.QuoteStringIfSpacePresent(_taskInfo.OutputFile);

                ConstructToolchainInfo();

                PopulateCustomActivities();

                PopulateFilePaths();

                PopulateFolderPaths();
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception with a prefixed message; its inner exception is
                // e's inner exception, not e itself.
                throw new Exception(string.Format("Could not construct the make file properties. {0}", e.Message), e.InnerException);
            }
        }

        /// <summary>
        /// Get the compiler information from the IToolchain interface
        /// </summary>
        private void ConstructToolchainInfo()
        {
            // Each full tool path is copied only when the manager provides that tool; a missing
            // tool leaves its property at the MakeFileProperties starting value.
            CCompilerToolInformation cCompiler = _makeFileGenerateManager.GetCCompiler();
            if (cCompiler != null)
            {
                _substitutableProperties.FullPathToCCompilerTool = cCompiler.FullPath;
            }

            CppCompilerToolInformation cppCompiler = _makeFileGenerateManager.GetCppCompiler();
            if (cppCompiler != null)
            {
                _substitutableProperties.FullPathToCppCompilerTool = cppCompiler.FullPath;
            }

            LinkerToolInformation linkerCompiler = _makeFileGenerateManager.GetLinker();
            if (linkerCompiler != null)
            {
                _substitutableProperties.FullPathToLinkerTool = linkerCompiler.FullPath;
            }

            AssemblerToolInformation assembler = _makeFileGenerateManager.GetAssemblerInfo();
            if (assembler != null)
            {
                _substitutableProperties.FullPathToAssemblerTool = assembler.FullPath;
            }

            PreprocessingAssemblerToolInformation preProcAssbembler = _makeFileGenerateManager.GetPreprocessingAssembler();
            if (preProcAssbembler != null)
            {
                _substitutableProperties.FullPathToPreprocessingAssemblerTool = preProcAssbembler.FullPath;
            }

            ArchiverToolInformation archiver = _makeFileGenerateManager.GetArchiver();
            if (archiver != null)
            {
                _substitutableProperties.FullPathToArchiverTool = archiver.FullPath;
            }
        }

        /// <summary>
        /// Construct the Tool Version Information.
        /// </summary>
        private void ConstructToolVersionInformation()
        {
            string toolchainFlavour = _taskInfo.ToolchainFlavour;
            // Each version is "" when the manager has no such tool; otherwise the manager's
            // GetVersion is asked with the tool's Name.
            _substitutableProperties.CCompilerVersion = _makeFileGenerateManager.GetCCompiler() != null
                                                            ? _makeFileGenerateManager.GetVersion(_makeFileGenerateManager.GetCCompiler().Name)
                                                            : string.Empty;

            _substitutableProperties.CppCompilerVersion = _makeFileGenerateManager.GetCppCompiler() != null
                                                              ? _makeFileGenerateManager.GetVersion(_makeFileGenerateManager.GetCppCompiler().Name)
                                                              : string.Empty;

            _substitutableProperties.LinkerVersion = _makeFileGenerateManager.GetLinker() != null
                                                         ? _makeFileGenerateManager.GetVersion(_makeFileGenerateManager.GetLinker().Name)
                                                         : string.Empty;

            _substitutableProperties.ArchiverVersion = _makeFileGenerateManager.GetArchiver() != null
                                                           ? _makeFileGenerateManager.GetVersion(_makeFileGenerateManager.GetArchiver().Name)
                                                           : string.Empty;

            _substitutableProperties.PreprocessingAssemblerVersion = _makeFileGenerateManager.GetPreprocessingAssembler() != null
                                                                         ? _makeFileGenerateManager.GetVersion(_makeFileGenerateManager.GetPreprocessingAssembler().Name)
                                                                         : string.Empty;

            _substitutableProperties.AssemblerVersion = _makeFileGenerateManager.GetAssemblerInfo() != null
                                                            ? _makeFileGenerateManager.GetVersion(_makeFileGenerateManager.GetAssemblerInfo().Name)
                                                            : string.Empty;
        }

        /// <summary>
        /// This method sets the compiler, linker and archiver command line option properties.
        /// </summary>
        private void ConstructCommandLine(ProjectToolchainOptions toolchainOptions)
        {
            // Per tool: the options come from the deserialized settings, "" when that tool has no
            // settings; the display name comes from the manager; the output flag comes from the
            // tool information, falling back to "-o" when the manager has no such tool.
            _substitutableProperties.CCompilerCommandOptions = toolchainOptions.CCompiler != null ? toolchainOptions.CCompiler.CommandLine : string.Empty;
            _substitutableProperties.CCompilerFriendlyName = _makeFileGenerateManager.GetCCompilerDisplayName();
            _substitutableProperties.CCompilerOutputFileFlag = _makeFileGenerateManager.GetCCompiler() != null
                                                                   ? _makeFileGenerateManager.GetCCompiler().OutputFileCommandLineFlag
                                                                   : "-o";

            _substitutableProperties.CppCompilerCommandOptions = toolchainOptions.CppCompiler != null ? toolchainOptions.CppCompiler.CommandLine : string.Empty;
            _substitutableProperties.CppCompilerFriendlyName = _makeFileGenerateManager.GetCppCompilerDisplayName();
            _substitutableProperties.CppCompilerOutputFileFlag = _makeFileGenerateManager.GetCppCompiler() != null
                                                                     ? _makeFileGenerateManager.GetCppCompiler().OutputFileCommandLineFlag
                                                                     : "-o";

            _substitutableProperties.LinkerCommandOptions = toolchainOptions.Linker != null ? toolchainOptions.Linker.CommandLine : string.Empty;
            _substitutableProperties.LinkerFriendlyName = _makeFileGenerateManager.GetLinkerDisplayName();
            _substitutableProperties.LinkerOutputFileFlag = _makeFileGenerateManager.GetLinker() != null
                                                                ? _makeFileGenerateManager.GetLinker().OutputFileCommandLineFlag
                                                                : "-o";

            _substitutableProperties.ArchiverCommandOptions = toolchainOptions.Archiver != null ? toolchainOptions.Archiver.CommandLine : string.Empty;
            _substitutableProperties.ArchiverFriendlyName = _makeFileGenerateManager.GetArchiverDisplayName();
            _substitutableProperties.ArchiverOutputFileFlag = _makeFileGenerateManager.GetArchiver() != null
                                                                  ? _makeFileGenerateManager.GetArchiver().OutputFileCommandLineFlag
                                                                  : "-o";

            _substitutableProperties.PreprocessingAssemblerCommandOptions =
                toolchainOptions.PreprocessingAssembler != null
                    ? toolchainOptions.PreprocessingAssembler.CommandLine
                    : string.Empty;

            _substitutableProperties.PreprocessingAssemblerFriendlyName = _makeFileGenerateManager.GetPreprocessingAssemblerDisplayName();
            _substitutableProperties.PreprocessingAssemblerOutputFileFlag =
                _makeFileGenerateManager.GetPreprocessingAssembler() != null
                    ? _makeFileGenerateManager.GetPreprocessingAssembler().OutputFileCommandLineFlag
                    : "-o";

            _substitutableProperties.AssemblerCommandOptions = toolchainOptions.Assembler != null
                                                                                     ? toolchainOptions.Assembler.CommandLine
                                                                                     : string.Empty;

            _substitutableProperties.AssemblerFriendlyName = _makeFileGenerateManager.GetAssemblerDisplayName();
            _substitutableProperties.AssemblerOutputFileFlag =
                _makeFileGenerateManager.GetAssemblerInfo() != null
                    ? _makeFileGenerateManager.GetAssemblerInfo().OutputFileCommandLineFlag
                    : "-o";

        }

        /// <summary>
        /// Resolves the libraries and library search paths of referenced projects by extracting the output file and path
        /// </summary>
        /// <returns>ProjectToolchain options.</returns>
        private ProjectToolchainOptions IncludeProjectReferences(ProjectToolchainOptions projectToolchainOptions)
        {
            // The as casts return the very lists held by the options, so the Add calls below
            // change projectToolchainOptions directly. If either list is not a List<string>,
            // references are ignored and the options return unchanged. Linker itself must be
            // non-null here.
            List<string> librariesList = projectToolchainOptions.Linker.Libraries as List<string>;
            List<string> libraryPathList = projectToolchainOptions.Linker.LibrarySearchPaths as List<string>;

            if ((librariesList == null) || (libraryPathList == null))
            {
                return projectToolchainOptions;
            }

            // Without references, or without a DTE giving a project collection, the options come
            // back unchanged.
            IEnumerable<ITaskItem> projects = _taskInfo.ProjectReferences;

            if (projects == null)
            {
                return projectToolchainOptions;
            }

            // The Visual Studio services supply the solution's projects and each project's GUID;
            // when IVsSolution is null no project can match, so nothing is added.
            DTE dte = ShellServices.DTE();
            IVsSolution solution = ShellServices.IVsSolution();

            string outputFileName = string.Empty;
            string outputDirectory = string.Empty;
            Projects projectsList = null;
            if (dte != null)
            {
                projectsList = dte.Solution.Projects;
            }

            if (projectsList == null)
            {
                return projectToolchainOptions;
            }

            foreach (ITaskItem project in projects)
            {
                // The reference's "Project" metadata carries the GUID of the referenced project.
                string projectGuid = project.GetMetadata("Project");
                // DTE project collections are 1-based, so the index runs from 1 to Count
                // inclusive.
                for (int i = 1;
                     i <= projectsList.Count;
                     i++)
                {
                    string projectReferenceGuid = string.Empty;
                    if (solution != null)
                    {
                        IVsHierarchy vsHierarchy;
                        // Maps the project's unique name to its hierarchy so the project GUID can
                        // be read from the root item.
                        solution.GetProjectOfUniqueName(projectsList.Item(i).FullName, out vsHierarchy);
                        if (vsHierarchy != null)
                        {
                            Guid guid;
                            // ThrowOnFailure turns a failed HRESULT into an exception, which ends
                            // the whole generation through GenerateMakeFile's catch.
                            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsHierarchy.GetGuidProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out guid));
                            // Guid.ToString() gives the 36-character form without braces, so the
                            // Contains test below also matches metadata written with braces around
                            // the GUID.
                            projectReferenceGuid = guid.ToString();
                        }
                    }

                    // On a match, the active configuration's OutputDirectory and OutputFile
                    // properties become the library search path and library name to add.
                    if (!string.IsNullOrEmpty(projectReferenceGuid) && projectGuid.Contains(projectReferenceGuid))
                    {
                        outputDirectory = projectsList.Item(i).ConfigurationManager.ActiveConfiguration.Properties.Item("OutputDirectory").Value.ToString();
                        outputFileName = projectsList.Item(i).ConfigurationManager.ActiveConfiguration.Properties.Item("OutputFile").Value.ToString();
                    }
                }

                // Empty values are not added, so a reference that never matched leaves the lists
                // as they were when nothing was found before it.
                if (!string.IsNullOrEmpty(outputFileName))
                {
                    librariesList.Add(outputFileName);                    
                }

                if (!string.IsNullOrEmpty(outputDirectory))
                {
                    libraryPathList.Add(outputDirectory);
                }
            }

            projectToolchainOptions.Linker.Libraries = librariesList;
            projectToolchainOptions.Linker.LibrarySearchPaths = libraryPathList;

            return projectToolchainOptions;
        }

        /// <summary>
        /// Sorts custom activities into three lists by build order: post-link, post-archive and
        /// post-clean. Other orders are handled by the AddPost... methods. Any exception, including
        /// one from GetCustomActivities, is swallowed, keeping whatever was added before it.
        /// </summary>
        private void PopulateCustomActivities()
        {
            try
            {
                var buildActivities = _makeFileGenerateManager.GetCustomActivities(_taskInfo.ToolchainSettings, _taskInfo.Device);
                foreach (BuildActivity buildActivity in buildActivities)
                {
                    switch (buildActivity.BuildOrder)
                    {
                        case BuildOrder.PostLink:
                            _substitutableProperties.LinkerCustomPostBuild.Add(buildActivity.GetActivityAsExecutableCommand());
                            break;
                        case BuildOrder.PostArchive:
                            _substitutableProperties.ArchiverCustomPostBuild.Add(buildActivity.GetActivityAsExecutableCommand());
                            break;
                        case BuildOrder.PostClean:
                            _substitutableProperties.CleanCustomPostBuild.Add(buildActivity.GetActivityAsExecutableCommand());
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Substitute parameters in MakeFile. Make the entries in all the Placeholders
        /// </summary>
        private void SubstituteParametersInMakeFileContents()
        {
            // Each Replace swaps every occurrence of its token across the whole makefile text; a
            // token that no line here handles stays in the output unchanged.
            _makeFileContentBuilder.Replace("$$$LIBRARIES$$$", _substitutableProperties.Libraries);
            _makeFileContentBuilder.Replace("$$$SUBDIRECTORY_PATHS$$$", _substitutableProperties.SubDirectoryPaths);
            _makeFileContentBuilder.Replace("$$$CFILE_PATHS$$$", _substitutableProperties.CFilePaths);
            _makeFileContentBuilder.Replace("$$$PREPROCESSING_ASSEMBLY_FILE_PATHS$$$", _substitutableProperties.PreprocessingAssemblyFilePaths);
            _makeFileContentBuilder.Replace("$$$ASSEMBLY_FILE_PATHS$$$", _substitutableProperties.AssemblyFilePaths);
            _makeFileContentBuilder.Replace("$$$OBJFILE_PATHS$$$", _substitutableProperties.ObjFilePaths);
            _makeFileContentBuilder.Replace("$$$OBJFILE_PATHS_AS_ARGS$$$", _substitutableProperties.ObjFilePathsPassedAsArgs);
            _makeFileContentBuilder.Replace("$$$DEPFILE_PATHS$$$", _substitutableProperties.DepFilePaths);
            _makeFileContentBuilder.Replace("$$$DEPFILE_PATHS_AS_ARGS$$$", _substitutableProperties.DepFilePathsAsArgs);
            _makeFileContentBuilder.Replace("$$$LINKER_COMMAND_OPTIONS$$$", _substitutableProperties.LinkerCommandOptions);
            _makeFileContentBuilder.Replace("$$$ARCHIVER_COMMAND_OPTIONS$$$", _substitutableProperties.ArchiverCommandOptions);

            // The device written into the makefile is the toolchain's friendly name for
            // _taskInfo.Device, not the raw device string.
            string projectDevice =
                _toolchain.GetDeviceSupportInformationProvider()
                          .GetToolchainFriendlyDeviceName(_taskInfo.Device);
            _makeFileContentBuilder.Replace("$$$AVR_DEVICE$$$", projectDevice);

            _makeFileContentBuilder.Replace(PlaceHolders.AdditionalFiles, _substitutableProperties.AdditionalFiles);
            _makeFileContentBuilder.Replace("$$$OUTPUT_FILE_PATH$$$", _substitutableProperties.OutputFilePath);
            _makeFileContentBuilder.Replace("$$$OUTPUT_FILE_PATH_AS_ARGS$$$", _substitutableProperties.OutputFilePathAsArgs);
            // These calls build rule text and, for over-long options, write .mk files and add
            // their clean commands; they must run before SubstituteCustomActivities so those clean
            // commands reach the clean list.
            _makeFileContentBuilder.Replace("$$$COMPILER_COMMAND_ALL$$$", GetCompilerCommand());
            _makeFileContentBuilder.Replace("$$$COMPILER_COMMAND_FILE_LEVEL$$$", GetCompilerFileLevelCommand());
            _makeFileContentBuilder.Replace("$$$PREPROCESSING_ASSEMBLER_COMMAND_ALL$$$", GetPreprocessingAssemblerCommand());
            _makeFileContentBuilder.Replace("$$$PREPROCESSING_ASSEMBLER_COMMAND_FILE_LEVEL$$$", GetPreprocessingAssemblerFileLevelCommand());
            _makeFileContentBuilder.Replace("$$$ASSEMBLER_COMMAND_ALL$$$", GetAssemblerCommand());
            _makeFileContentBuilder.Replace("$$$ASSEMBLER_COMMAND_FILE_LEVEL$$$", GetAssemblerFileLevelCommand());
            // Only one of the link and archive rules is produced, chosen by OutputType: Executable
            // gets the linker rule, StaticLibrary the archiver rule, any other value neither.
            _makeFileContentBuilder.Replace(
                "$$$LINKER_COMMAND_ALL$$$",
                _taskInfo.OutputType.Equals(BuildOutputArtifactType.Executable.ToString()) ? GetLinkerCommand() : string.Empty);
            _makeFileContentBuilder.Replace(
                "$$$ARCHIVER_COMMAND_ALL$$$",
                _taskInfo.OutputType.Equals(BuildOutputArtifactType.StaticLibrary.ToString()) ? GetArchiverCommand() : string.Empty);

            // $$$SHELL$$$ is replaced only when Directory is non-empty: a UNC directory gets "",
            // any other gets Resources.Shell. With an empty Directory the token stays in the text.
            if (!string.IsNullOrEmpty(_taskInfo.Directory))
            {                
                _makeFileContentBuilder.Replace("$$$SHELL$$$", new Uri(_taskInfo.Directory).IsUnc ? "" : Resources.Shell);
            }

            // The additional-dependencies slot is always emptied.
            string postBuildCommandLines = string.Empty;

            _makeFileContentBuilder.Replace("$$$ADDITIONAL_DEPENDENCIES$$$", postBuildCommandLines);
            _makeFileContentBuilder.Replace("$$$LIBRARY_DEPENDENCIES$$$", GenerateLibraryDependencies());
            _makeFileContentBuilder.Replace("$$$LINKER_SCRIPT_DEPENDENCIES$$$", GenerateLinkerScriptDependencies());

            _makeFileContentBuilder.Replace(PlaceHolders.FullPathToCompilerTool, _substitutableProperties.FullPathToCCompilerTool);
            _makeFileContentBuilder.Replace(PlaceHolders.FullPathToAssemblerTool, _substitutableProperties.FullPathToAssemblerTool);
            _makeFileContentBuilder.Replace(PlaceHolders.FullPathToCppCompilerTool, _substitutableProperties.FullPathToCppCompilerTool);
            _makeFileContentBuilder.Replace(PlaceHolders.FullPathToLinkerTool, _substitutableProperties.FullPathToLinkerTool);
            _makeFileContentBuilder.Replace(PlaceHolders.FullPathToPreprocessingAssemblerTool, _substitutableProperties.FullPathToPreprocessingAssemblerTool);
            _makeFileContentBuilder.Replace(PlaceHolders.FullPathToArchiverTool, _substitutableProperties.FullPathToArchiverTool);

            _makeFileContentBuilder.Replace(PlaceHolders.CompilerFriendlyName, _substitutableProperties.CCompilerFriendlyName);
            _makeFileContentBuilder.Replace(PlaceHolders.LinkerFriendlyName, _substitutableProperties.LinkerFriendlyName);
            _makeFileContentBuilder.Replace(PlaceHolders.AssemblerFriendlyName, _substitutableProperties.AssemblerFriendlyName);
            _makeFileContentBuilder.Replace(PlaceHolders.PreProcessingAssemblerFriendlyName, _substitutableProperties.PreprocessingAssemblerFriendlyName);
            _makeFileContentBuilder.Replace(PlaceHolders.ArchiverFriendlyName, _substitutableProperties.ArchiverFriendlyName);

            _makeFileContentBuilder.Replace(PlaceHolders.CompilerVersion, _substitutableProperties.CCompilerVersion);
            _makeFileContentBuilder.Replace(PlaceHolders.LinkerVersion, _substitutableProperties.LinkerVersion);
            _makeFileContentBuilder.Replace(PlaceHolders.AssemblerVersion, _substitutableProperties.AssemblerVersion);
            _makeFileContentBuilder.Replace(PlaceHolders.PreprocessingAssemblerVersion, _substitutableProperties.PreprocessingAssemblerVersion);
            _makeFileContentBuilder.Replace(PlaceHolders.ArchiverVersion, _substitutableProperties.ArchiverVersion);

            _makeFileContentBuilder.Replace("$$$CCOMPILER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.CCompilerOutputFileFlag);
            _makeFileContentBuilder.Replace("$$$CPPCOMPILER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.CppCompilerOutputFileFlag);
            _makeFileContentBuilder.Replace("$$$ASSEMBLER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.AssemblerOutputFileFlag);
            _makeFileContentBuilder.Replace("$$$LINKER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.LinkerOutputFileFlag);
            _makeFileContentBuilder.Replace("$$$ARCHIVER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.ArchiverOutputFileFlag);
            _makeFileContentBuilder.Replace("$$$PPASSEMBLER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.PreprocessingAssemblerOutputFileFlag);

            // Rules that moved their options into a file filled their own warning slot earlier;
            // any slot still left, such as one in the template, is cleared here.
            _makeFileContentBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", string.Empty);

            // Runs after all rule generation above, so clean commands for options files written
            // there are part of the post-clean text.
            SubstituteCustomActivities();

            // Runs last so $(ProjectDir) and $(PackRepoDir) brought in by template or rule text
            // are replaced.
            SubstituteAdditionalPaths();
        }


        /// <summary>
        /// Replaces $(PackRepoDir) when the task defines it, then $(ProjectDir) with the project
        /// directory relative to the makefile folder. For Directory "C:\p" and Configuration
        /// "Debug", base "C:\p\Debug\" and target "C:\p\" give "../". The relative form is left
        /// unescaped.
        /// </summary>
        private void SubstituteAdditionalPaths()
        {
            if (_taskInfo.ReplaceableProjectProperties.ContainsKey("$(PackRepoDir)"))
            {
                _makeFileContentBuilder.Replace("$(PackRepoDir)", _taskInfo.ReplaceableProjectProperties["$(PackRepoDir)"]);
            }
            string baseUri = MakeFileDirectory;
            baseUri = (baseUri).AddEndingSeparator();
            string targetUri = _taskInfo.Directory;
            targetUri = (targetUri).AddEndingSeparator();
            //do not escape it is needed as is by import
            string projectDirAditionalPath = _taskInfo.Directory;
            try
            {
                // Uri construction throws for a relative or malformed path and MakeRelativeUri
                // needs absolute URIs; on any failure the absolute Directory set above is used
                // instead.
                projectDirAditionalPath = new Uri(baseUri).MakeRelativeUri(new Uri(targetUri)).ToString().NormalizeSeparator();
            }
            catch
            {
                // Only a warning is reported; generation carries on with the absolute directory.
                ATServiceProvider.StatusService.ReportWarning("MakeFileGenerator - Couldnot find the relative path for $(ProjectDir)");
            }

            _makeFileContentBuilder.Replace("$(ProjectDir)", projectDirAditionalPath);
        }


        /// <summary>
        /// Builds make dependencies on library files: each name gets the archiver prefix and
        /// extension, then the search paths are tried in order and the first existing file wins. A
        /// library found in no path is left out. Example: names ["m"], paths ["a","b"], with only b
        /// holding the resolved file, give one entry for b.
        /// </summary>
        private string GenerateLibraryDependencies()
        {
            List<string> librariesList = _projecttoolchainOptions.Linker.Libraries as List<string>;
            List<string> libraryPathList = _projecttoolchainOptions.Linker.LibrarySearchPaths as List<string>;
            StringBuilder linkLibraryDependencies = new StringBuilder();

            if ((librariesList == null) || (libraryPathList == null))
            {
                return string.Empty;
            }

            foreach (string libraryName in librariesList)
            {
                string libFileName = GetFileNameFromLibraryName(libraryName);
                foreach (string libraryPath in libraryPathList)
                {
                    string resolvedLibPath = Path.Combine(libraryPath, libFileName);
                    if (File.Exists(resolvedLibPath))
                    {
                        MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref resolvedLibPath);
                        // Each entry is a space, a backslash and a newline before the path, so the
                        // list continues the make line that holds the placeholder.
                        linkLibraryDependencies.AppendFormat(" \\\n{0}", resolvedLibPath);
                        break;
                    }
                }
            }

            // No resolved file gives "", leaving the placeholder empty.
            if (linkLibraryDependencies.Length > 0)
            {
                return linkLibraryDependencies.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Linker script paths collected by LinkerFilePathsPopulator become dependencies of the
        /// link rule.
        /// </summary>
        private string GenerateLinkerScriptDependencies()
        {
            return _substitutableProperties.LinkerFilePaths;
        }

        /// <summary>
        /// Adds the archiver's output prefix unless the name already starts with it, and its
        /// extension unless the name contains it anywhere. With prefix "lib" and extension ".a",
        /// "m" becomes "libm.a" while "libm.a" stays as it is. An empty prefix or extension is not
        /// added.
        /// </summary>
        private string GetFileNameFromLibraryName(string libraryName)
        {
            ArchiverToolInformation archiverToolInformation = _makeFileGenerateManager.GetArchiver();

            if (!string.IsNullOrEmpty(archiverToolInformation.OutputFilePrefix) && (libraryName.IndexOf(archiverToolInformation.OutputFilePrefix, StringComparison.InvariantCulture) != 0))
            {
                libraryName = archiverToolInformation.OutputFilePrefix + libraryName;
            }

            if (!string.IsNullOrEmpty(archiverToolInformation.SupportedOutputFileExtension) && !libraryName.Contains(archiverToolInformation.SupportedOutputFileExtension))
            {
                libraryName = libraryName + archiverToolInformation.SupportedOutputFileExtension;
            }

            return libraryName;
        }

        /// <summary>
        /// Fills the post-link, post-archive and post-clean slots from the lists built by
        /// PopulateCustomActivities and SetCleanUpforFile.
        /// </summary>
        private void SubstituteCustomActivities()
        {
            _makeFileContentBuilder.Replace(PlaceHolders.PostLinkerCommand, GetCustomActivityCommandString(_substitutableProperties.LinkerCustomPostBuild));
            _makeFileContentBuilder.Replace(PlaceHolders.PostArchiverCommand, GetCustomActivityCommandString(_substitutableProperties.ArchiverCustomPostBuild));
            _makeFileContentBuilder.Replace(PlaceHolders.PostCustomCleanCommand, GetCustomActivityCommandString(_substitutableProperties.CleanCustomPostBuild));
        }

        /// <summary>
        /// Gets the command string to be substituted for the given parameters
        /// </summary>
        /// <param name="customActivitys">List of user defined Custom Activities configured in the project</param>
        /// <returns>Custom Activity command string with proper statements</returns>
        private static string GetCustomActivityCommandString(IEnumerable<string> customActivitys)
        {
            // An empty list gives "". Otherwise each command is followed by a newline and a tab,
            // so the next command starts its own tab-indented recipe line: ["a","b"] gives
            // "a\n\tb\n\t".
            if (customActivitys.Count() <= 0)
            {
                return string.Empty;
            }
            StringBuilder customActivityCommandStringBuilder = new StringBuilder();
            foreach (string customActivity in customActivitys)
            {
                customActivityCommandStringBuilder.Append(customActivity);
                customActivityCommandStringBuilder.Append("\n\t");
            }
            return customActivityCommandStringBuilder.ToString();
        }

        /// <summary>
        /// Builds make pattern rules, with "%" as the file name, per source folder pair: for each
        /// extension actually present in that folder, one rule for the C compiler and then one for
        /// the C++ compiler.
        /// </summary>
        private string GetCompilerCommand()
        {
            //get all the cCpp supported extensions
            IEnumerable<string> cCompilerSupportedExtensions = GetCCompilerSupportedFileExtensions();
            IEnumerable<string> cppCompilerSupportedExtensions = GetCppCompilerSupportedFileExtensions();

            // Extensions both compilers accept go to the C compiler only: with C [".c"] and C++
            // [".cpp", ".c"] the C++ set is [".cpp"].
            IEnumerable<string> cCompilerSupportedExtensionsForThisProject = GetCCompilerSupportedFileExtensionsForThisProject(cCompilerSupportedExtensions);
            IEnumerable<string> cppCompilerSupportedExtensionsForThisProject = GetCppCompilerSupportedFileExtensionsForThisProject(cCompilerSupportedExtensionsForThisProject,
                                                                                                                                   cppCompilerSupportedExtensions);

            string cOutputFileExtension = GetCCompilerSupportedOutputFileExtension();
            string cppOutputFileExtension = GetCppCompilerSupportedOutputFileExtension();
            StringBuilder compilerCompleteCommandBuilder = new StringBuilder();

            foreach (FolderPair cSrcAndObjFolder in _substitutableProperties.SourceCFileFolderPaths)
            {
                //from the c src folder path we get all the Extensions
                string objFolderPath = Path.Combine(_taskInfo.Directory, cSrcAndObjFolder.ObjFolderPath);
                // The folder is compared with each content item's directory; see
                // GetSupportedExtensionsInThisFolder for how linked items are placed.
                List<string> cCompilerSupportedFileExtensionsinthisFolder = GetSupportedExtensionsInThisFolder(objFolderPath, cCompilerSupportedExtensionsForThisProject);

                ConstructCompilerCommand(cSrcAndObjFolder, cCompilerSupportedFileExtensionsinthisFolder, cOutputFileExtension, cppOutputFileExtension, "C", compilerCompleteCommandBuilder);

                List<string> cppCompilerSupportedFileExtensionsinthisFolder = GetSupportedExtensionsInThisFolder(objFolderPath, cppCompilerSupportedExtensionsForThisProject);

                ConstructCompilerCommand(cSrcAndObjFolder,
                                         cppCompilerSupportedFileExtensionsinthisFolder,
                                         cOutputFileExtension,
                                         cppOutputFileExtension,
                                         "CPP",
                                         compilerCompleteCommandBuilder);
            }

            string content = compilerCompleteCommandBuilder.ToString();
            // Post-compile activities fill $$$POST_COMPILE$$$; leftover tokens are removed, so
            // with no activity the rules end without a chained command.
            content = AddPostCompileCommand(content);
            content = content.Replace("$$$POST_COMPILE$$$", string.Empty); 
            return content;
        }

        /// <summary>
        /// Modifies the content by adding the post complie command.
        /// </summary>
        /// <param name="compilerCommand">The actual compiler command</param>
        /// <returns>The compiler command with the post compile command included</returns>
        private string AddPostCompileCommand(string compilerCommand)
        {
            // Empty text gets no activities. Because Replace swaps every occurrence, the first
            // matching activity fills the token in all rules and later matching activities find
            // nothing left. PostCompile joins with " & ", the success variant with " && " and the
            // failure variant with " || ".
            if (!string.IsNullOrEmpty(compilerCommand))
            {
                var postBuildActivities = _makeFileGenerateManager.GetCustomActivities(_taskInfo.ToolchainSettings, _taskInfo.Device);

                foreach (BuildActivity buildActivity in postBuildActivities)
                {
                    switch (buildActivity.BuildOrder)
                    {
                        case BuildOrder.PostCompile:
                            string command = " & " + buildActivity.GetActivityAsExecutableCommand();
                            compilerCommand = compilerCommand.Replace("$$$POST_COMPILE$$$", command);
                            break;

                        case BuildOrder.PostCompileOnCompileSuccessful:
                            string command1 = " && " + buildActivity.GetActivityAsExecutableCommand();
                            compilerCommand = compilerCommand.Replace("$$$POST_COMPILE$$$", command1);
                            break;

                        case BuildOrder.PostCompileOnCompileFailure:
                            string command2 = " || " + buildActivity.GetActivityAsExecutableCommand();
                            compilerCommand = compilerCommand.Replace("$$$POST_COMPILE$$$", command2);
                            break;
                    }
                }
            }

            return compilerCommand;
        }


        /// <summary>
        /// Appends one pattern rule per extension, each followed by a blank line, for the compiler
        /// chosen by lang ("C" or "CPP"). Extensions with no lowercase letter, like ".S", get no
        /// pattern rule; GetCompilerFileLevelCommandForFile gives such files explicit rules
        /// instead.
        /// </summary>
        private void ConstructCompilerCommand(FolderPair folderPair,
                                              List<string> CompilerSupportedFileExtensionsinthisFolder,
                                              string cOutputFileExtension,
                                              string cppOutputFileExtension,
                                              string lang,
                                              StringBuilder compilerCompleteCommandBuilder)
        {
            if (CompilerSupportedFileExtensionsinthisFolder.Count > 0)
            {
                foreach (string extensionfound in CompilerSupportedFileExtensionsinthisFolder)
                {
                    //Dont handle capital extensions S or SPP and .AS
                    if (IsThisACapitalCaseFileExtesnion(extensionfound)) 
                    {
                        continue;
                    }

                    if (lang.Equals("C"))
                    {
                        compilerCompleteCommandBuilder.AppendLine(
                            ConstructCFileCompilerCommand(folderPair, "%", string.Empty, extensionfound, cOutputFileExtension));
                    }

                    if (lang.Equals("CPP"))
                    {
                        compilerCompleteCommandBuilder.AppendLine(
                            ConstructCppFileCompilerCommand(folderPair, "%", string.Empty, extensionfound, cppOutputFileExtension));
                    }

                    compilerCompleteCommandBuilder.AppendLine(); //Blank Line Added for proper readability in the make file.
                }
            }
        }

        /// <summary>
        /// Feeds both the C pattern rules and IsCppCompilerSupportedFile, so the wildcard expansion
        /// below affects language choice as well.
        /// </summary>
        private IEnumerable<string> GetCCompilerSupportedFileExtensionsForThisProject(IEnumerable<string> cCompilerSupportedExtensions)
        {
            //If the match is any then extension is all, let it come for any, there is no need of further breaking down
            if (!cCompilerSupportedExtensions.Contains(".*"))
            {
                return cCompilerSupportedExtensions;
            }

            return ExtractAllFileExtensionsFromContentlist();
        }

        /// <summary>
        /// C++ gets only what the C set lacks. When the C++ list holds ".*", the project's own
        /// extensions are used first: with content ".c" and ".cpp" and C set [".c"], the result is
        /// [".cpp"].
        /// </summary>
        private IEnumerable<string> GetCppCompilerSupportedFileExtensionsForThisProject(IEnumerable<string> cCompilerSupportedExtensions,
                                                                                        IEnumerable<string> cppCompilerSupportedExtensions)
        {
            if (cppCompilerSupportedExtensions.Contains(".*"))
            {
                IEnumerable<string> FileExtensionsinThisProject = ExtractAllFileExtensionsFromContentlist();
                return FileExtensionsinThisProject.Except(FileExtensionsinThisProject.Intersect(cCompilerSupportedExtensions));
            }
            return cppCompilerSupportedExtensions.Except(cppCompilerSupportedExtensions.Intersect(cCompilerSupportedExtensions));
        }

        /// <summary>
        /// Distinct extensions of the content items in first-seen order, compared case-sensitively;
        /// an item without an extension contributes "".
        /// </summary>
        private IEnumerable<string> ExtractAllFileExtensionsFromContentlist()
        {
            List<string> FileExtensionsinThisProject = new List<string>();
            foreach (ITaskItem Content in _taskInfo.ContentList)
            {
                string FileExtension = Path.GetExtension(Content.ItemSpec);
                if (!FileExtensionsinThisProject.Contains(FileExtension))
                {
                    FileExtensionsinThisProject.Add(FileExtension);
                }
            }
            return FileExtensionsinThisProject;
        }

        /// <summary>
        /// A missing tool gives an empty list, so later Contains and Any calls return false; the
        /// three getters below behave the same way for their tools.
        /// </summary>
        private IEnumerable<string> GetCCompilerSupportedFileExtensions()
        {
            CCompilerToolInformation cCompiler = _makeFileGenerateManager.GetCCompiler();
            if (cCompiler != null)
            {
                return cCompiler.SupportedInputFileExtensions;
            }
            IEnumerable<string> tempCCompSupp = new List<string>();
            return tempCCompSupp;
        }

        /// <summary>
        /// Linker scripts are recognized by these two fixed extensions, compared with the
        /// lowercased file extension in Create.
        /// </summary>
        private IEnumerable<string> GetLinkerScriptFileExtension()
        {
            return new List<string> { ".ld", ".lds" };
        }

        private IEnumerable<string> GetPreprocessingAssemblerSupportedFileExtensions()
        {
            PreprocessingAssemblerToolInformation preProcAssembler = _makeFileGenerateManager.GetPreprocessingAssembler();
            if (preProcAssembler != null)
            {
                return preProcAssembler.SupportedInputFileExtensions;
            }
            IEnumerable<string> tempPreProcSupp = new List<string>();
            return tempPreProcSupp;
        }

        private IEnumerable<string> GetAssemblerInfoSupportedFileExtensions()
        {
            AssemblerToolInformation assembler = _makeFileGenerateManager.GetAssemblerInfo();
            if (assembler != null)
            {
                return assembler.SupportedInputFileExtensions;
            }
            IEnumerable<string> tempAsmSupp = new List<string>();
            return tempAsmSupp;
        }

        private IEnumerable<string> GetCppCompilerSupportedFileExtensions()
        {
            CppCompilerToolInformation cppCompiler = _makeFileGenerateManager.GetCppCompiler();

            if (cppCompiler != null)
            {
                return cppCompiler.SupportedInputFileExtensions;
            }

            IEnumerable<string> temp = new List<string>();
            return temp;
        }

        /// <summary>
        /// Falls back to Resources.DefaultOutputExtension when the tool is missing or reports no
        /// output extension; the linker, assembler and preprocessing assembler getters below do the
        /// same.
        /// </summary>
        private string GetCCompilerSupportedOutputFileExtension()
        {
            CCompilerToolInformation cCompiler = _makeFileGenerateManager.GetCCompiler();
            if ((cCompiler != null) && !string.IsNullOrEmpty(cCompiler.SupportedOutputFileExtension))
            {
                return cCompiler.SupportedOutputFileExtension;
            }

            return Resources.DefaultOutputExtension;
        }

        private string GetCppCompilerSupportedOutputFileExtension()
        {
            CppCompilerToolInformation cppCompiler = _makeFileGenerateManager.GetCppCompiler();

            if ((cppCompiler != null) && !string.IsNullOrEmpty(cppCompiler.SupportedOutputFileExtension))
            {
                return cppCompiler.SupportedOutputFileExtension;
            }

            return Resources.DefaultOutputExtension;
        }

        private string GetLinkerSupportedOutputFileExtension()
        {
            LinkerToolInformation linkerCompiler = _makeFileGenerateManager.GetLinker();

            if ((linkerCompiler != null) && !string.IsNullOrEmpty(linkerCompiler.SupportedOutputFileExtension))
            {
                return linkerCompiler.SupportedOutputFileExtension;
            }

            return Resources.DefaultOutputExtension;
        }

        private string GetAssemblerSupportedOutputFileExtension()
        {
            AssemblerToolInformation assembler = _makeFileGenerateManager.GetAssemblerInfo();
            if ((assembler != null) && !string.IsNullOrEmpty(assembler.SupportedOutputFileExtension))
            {
                return assembler.SupportedOutputFileExtension;
            }
            return Resources.DefaultOutputExtension;
        }

        private string GetPreprocessingAssemblerSupportedOutputFileExtension()
        {
            PreprocessingAssemblerToolInformation preProcAssembler = _makeFileGenerateManager.GetPreprocessingAssembler();
            if ((preProcAssembler != null) && !string.IsNullOrEmpty(preProcAssembler.SupportedOutputFileExtension))
            {
                return preProcAssembler.SupportedOutputFileExtension;
            }
            return Resources.DefaultOutputExtension;
        }

        /// <summary>
        /// Collects, in content-list order, the distinct extensions of items whose directory equals
        /// folderPath ignoring case and whose extension is in the given set, matched
        /// case-sensitively.
        /// </summary>
        private List<string> GetSupportedExtensionsInThisFolder(string folderPath, IEnumerable<string> SupportedFileExtensionsForthisProject)
        {
            List<string> CompilerSupportedFileExtensions = new List<string>();
            foreach (ITaskItem content in _taskInfo.ContentList)
            {
                string fileExtension = Path.GetExtension(content.ItemSpec);
                string fullPathToItem = Path.GetDirectoryName(content.GetMetadata("fullpath"));
                // A linked item is placed by its Link directory under Directory instead of by its
                // full path, so pattern rules follow the item's location in the project tree.
                string link = content.GetMetadata("Link");
                if(!string.IsNullOrEmpty(link))
                {
                    fullPathToItem = Path.Combine(_taskInfo.Directory, Path.GetDirectoryName(link));
                }

                // Path.GetDirectoryName returns null for a root path, hence the null test before
                // comparing.
                if (fullPathToItem != null && ((fullPathToItem.Equals(folderPath, StringComparison.OrdinalIgnoreCase)) 
                    && (SupportedFileExtensionsForthisProject.Contains(fileExtension)) 
                    && (!CompilerSupportedFileExtensions.Contains(fileExtension))))
                {
                    CompilerSupportedFileExtensions.Add(Path.GetExtension(content.ItemSpec));
                }
            }

            return CompilerSupportedFileExtensions;
        }

        /// <summary>
        /// True when upper-casing changes nothing: ".S" counts as capital and ".c" does not, and an
        /// extension with no letters, such as ".1" or "", also counts as capital. Null gives false.
        /// </summary>
        private bool IsThisACapitalCaseFileExtesnion(string fileExtension)
        {
            bool bIsCapitalCaseExtesnion = false;
            if (fileExtension != null)
            {
                string temp = fileExtension.ToUpper();
                bIsCapitalCaseExtesnion = (string.Equals(fileExtension, temp, StringComparison.Ordinal));
            }
            return bIsCapitalCaseExtesnion;
        }

        /// <summary>
        /// Decides whether a content file needs an explicit rule beside the pattern rules. A space
        /// in its path always gets the space-handling command. Otherwise custom settings, a space
        /// in the project file name, options at or over the limit, or an all-capital extension each
        /// lead to the plain language-aware command; in any other case the result is "".
        /// </summary>
        private string GetCompilerFileLevelCommandForFile(string sourceFilePath, string pathRelativeToProjectFile, string customCompilationSetting, ITaskItem taskItem)
        {
            bool bHasCustomSettings = !string.IsNullOrEmpty(customCompilationSetting);
            bool bHasSpaceInProjectName = _substitutableProperties.ProjectFileName.Contains(" ");
            // Tests the C++ options when the extension is C++-only for this project, else the C
            // options; here a length equal to the limit already counts as exceeding it.
            bool bExceedsMaxLength = IsCppCompilerSupportedFile(sourceFilePath) ? (_substitutableProperties.CppCompilerCommandOptions.Length >= _maxCommandLineLength) : (_substitutableProperties.CCompilerCommandOptions.Length >= _maxCommandLineLength);
            bool hasWhiteSpace = sourceFilePath.Contains(" ");
            string fileExtension = Path.GetExtension(sourceFilePath);
            bool bCapitalCaseExtension = IsThisACapitalCaseFileExtesnion(fileExtension);
            string compileCommand = string.Empty;

            if (hasWhiteSpace)
            {
                // A path with a space gets the space-safe command. Only paths without a space get
                // the plain command when one of the conditions below holds.
                compileCommand = GetCompilerFileLevelCommandForFileWithWhiteSpace(sourceFilePath, pathRelativeToProjectFile, customCompilationSetting, taskItem, bHasCustomSettings);
            }
            else if (bHasCustomSettings || bHasSpaceInProjectName || bExceedsMaxLength || bCapitalCaseExtension)
            {
                // Called without bHandleSpacesInFilePath, so the -MT and dependency-file forms in
                // the template stay as they are.
                compileCommand = GetLanguageAwareCompilerCommand(sourceFilePath, pathRelativeToProjectFile, customCompilationSetting, taskItem);
            }

            return compileCommand;
        }

        /// <summary>
        /// Runs the finished command through ProcessCommandLineOptions of the C or C++ option set
        /// and returns its result; the chosen option set must exist in the deserialized settings.
        /// </summary>
        private string ValidateCompilerCommand(string command, bool isCPPCompiler)
        {
            OptionsBase option;
            if (!isCPPCompiler)
            {
                option = _projecttoolchainOptions.CCompiler;
            }
            else
            {
                option = _projecttoolchainOptions.CppCompiler;
            }
            return option.ProcessCommandLineOptions(command);
        }

        /// <summary>
        /// Splits the path into folder and bare name, takes the object folder from the Link path or
        /// item path, and builds the command with space handling on, passing whether the item is
        /// linked.
        /// </summary>
        private string GetCompilerFileLevelCommandForFileWithWhiteSpace(string sourceFilePath, string pathRelativeToProjectFile, string customCompilationSetting, ITaskItem taskItem, bool hasCustomCompilationSettings)
        {
            string srcFolder;
            string fileNameWithoutExtensionSrc;
            string fileExtension = Path.GetExtension(sourceFilePath);

            GetParentFolderAndFileNameWithoutExtn(sourceFilePath, out srcFolder, out fileNameWithoutExtensionSrc);

            // A null or empty setting becomes "", so the placeholder it replaces is removed.
            if (!hasCustomCompilationSettings)
            {
                customCompilationSetting = string.Empty;
            }

            // An empty project-relative path gives "" as object folder, which the command builders
            // turn into ".".
            FolderPair folderPair = new FolderPair
            {
                SourceFolderPath = srcFolder,
                ObjFolderPath = string.IsNullOrEmpty(pathRelativeToProjectFile) ? string.Empty : Path.GetDirectoryName(pathRelativeToProjectFile)
            };
            
            if (IsCppCompilerSupportedFile(sourceFilePath))
            {
                return ConstructCppFileCompilerCommand(
                    folderPair,
                    fileNameWithoutExtensionSrc,
                    customCompilationSetting,
                    fileExtension,
                    GetCppCompilerSupportedOutputFileExtension(),
                    true,
                    !string.IsNullOrEmpty(taskItem.GetMetadata("Link")));
            }
            else
            {
                return ConstructCFileCompilerCommand(
                    folderPair,
                    fileNameWithoutExtensionSrc,
                    customCompilationSetting,
                    fileExtension,
                    GetCCompilerSupportedOutputFileExtension(),
                    true,
                    !string.IsNullOrEmpty(taskItem.GetMetadata("Link")));
            }   
        }
        
        /// <summary>
        /// Construct the compiler command
        /// </summary>
        /// <returns>Returns compiler command</returns>
        private string GetCompilerFileLevelCommand()
        {
            // Walks every content item whose extension either compiler accepts, ignoring case, and
            // appends its explicit rule, or an empty line, plus a blank line; post-compile
            // activities are then applied as in GetCompilerCommand.
            StringBuilder compilerCompleteCommandBuilder = new StringBuilder();
            IEnumerable<string> cCompilerSupportedExtensions = GetCCompilerSupportedFileExtensions();
            IEnumerable<string> cppCompilerSupportedExtensions = GetCppCompilerSupportedFileExtensions();
            if (_taskInfo.ContentList != null)
            {
                foreach (ITaskItem taskItem in _taskInfo.ContentList)
                {
                    string fileExtension = Path.GetExtension(taskItem.ItemSpec);
                    // Path.GetExtension returns null only for a null item spec, and such an item
                    // is let through here.
                    if ((fileExtension == null) || IsFileExtensionsupported(cCompilerSupportedExtensions, fileExtension) ||
                        IsFileExtensionsupported(cppCompilerSupportedExtensions, fileExtension))
                    {
                        string sourceFilePath;
                        string pathRelativeToProjectFile;
                        GetItemPaths(taskItem, out sourceFilePath, out pathRelativeToProjectFile);

                        // Per-file extra options come from the item's CustomCompilationSetting
                        // metadata; a non-empty value forces an explicit rule.
                        string customCompilationSetting = taskItem.GetMetadata("CustomCompilationSetting");

                        string compileCommandForFile = GetCompilerFileLevelCommandForFile(sourceFilePath, pathRelativeToProjectFile, customCompilationSetting, taskItem);

                        // Appended even when empty, so every accepted item adds at least two line
                        // breaks to the text.
                        compilerCompleteCommandBuilder.AppendLine(compileCommandForFile);
                        compilerCompleteCommandBuilder.AppendLine();
                        
                    }
                }
            }

            string content = compilerCompleteCommandBuilder.ToString();
            content = AddPostCompileCommand(content);
            content = content.Replace("$$$POST_COMPILE$$$", string.Empty);


            return content;
        }

        /// <summary>
        /// Case-insensitive, unlike GetSupportedExtensionsInThisFolder and the assembler checks;
        /// ".S" passes here when ".s" is listed.
        /// </summary>
        private bool IsFileExtensionsupported(IEnumerable<string> supportedFiles, string fileExtension)
        {
            return supportedFiles.Contains(fileExtension, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the language aware compiler command.
        /// </summary>
        /// <param name="sourceFilePath">Absoulte path to the source file.</param>
        /// <param name="pathRelativeToProjectFile">Path to the source file relative to project.</param>
        /// <param name="customCompilationSetting">The custom compilation setting.</param>
        /// <param name="taskItem">The task item corresponding to the source file.</param>
        /// <param name="bHandleSpacesInFilePath">if set to <c>true</c> [b handle spaces in file path].</param>
        /// <returns>
        /// Compiler Command as string value
        /// </returns>
        public string GetLanguageAwareCompilerCommand(string sourceFilePath, string pathRelativeToProjectFile, string customCompilationSetting, ITaskItem taskItem, bool bHandleSpacesInFilePath = false)
        {
            //Get the supported Extensions for C Compiler and CPP Compiler
            //Use CPPCompiler if extension is supported
            //else use CCompiler

            string sourceFileFolderPath = Path.GetDirectoryName(sourceFilePath);
            // Object folder is the directory of the Link path or, without a link, of the item
            // path; a bare file name gives "", which the builders turn into ".".
            string objFolderPath = string.IsNullOrEmpty(pathRelativeToProjectFile) ? string.Empty : Path.GetDirectoryName(pathRelativeToProjectFile);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourceFilePath);
            string fileExtension = Path.GetExtension(sourceFilePath);

            FolderPair folderPair = new FolderPair
            {
                SourceFolderPath = sourceFileFolderPath,
                ObjFolderPath = objFolderPath
            };

            // The C++ compiler is used only for extensions that are C++-only in this project;
            // everything else, unknown extensions included, goes to the C compiler.
            if (IsCppCompilerSupportedFile(sourceFilePath))
            {
                return ConstructCppFileCompilerCommand(folderPair,
                                                       fileNameWithoutExtension,
                                                       customCompilationSetting,
                                                       fileExtension,
                                                       GetCppCompilerSupportedOutputFileExtension(),
                                                       bHandleSpacesInFilePath,
                                                       !string.IsNullOrEmpty(taskItem.GetMetadata("Link")));
            }
            else
            {
                return ConstructCFileCompilerCommand(folderPair,
                                                     fileNameWithoutExtension,
                                                     customCompilationSetting,
                                                     fileExtension,
                                                     GetCCompilerSupportedOutputFileExtension(),
                                                     bHandleSpacesInFilePath,
                                                     !string.IsNullOrEmpty(taskItem.GetMetadata("Link")));
            }
        }

        /// <summary>
        /// Construct the command for the file type file which in turn has to be complied
        /// </summary>
        /// <param name="sourceAndObjFolderPaths">Folder Paths.</param>
        /// <param name="fileName">file name without extension.</param>
        /// <param name="additionalParameters">All the additional parameters.</param>
        /// <param name="fileExtension">extension of the file.</param>
        /// <returns>Gets a C file compiler String</returns>
        private string ConstructCFileCompilerCommand(FolderPair sourceAndObjFolderPaths, string fileName, string additionalParameters, string fileExtension, string outputExtension, bool bHandleSpaces = false, bool bLinkFile = false)
        {
            // The source folder is run through PathConverter.GetShortPath twice; an empty result
            // becomes "." so the joined paths below stay well formed.
            string relativeSourceFolder = PathConverter.GetShortPath(PathConverter.GetShortPath(sourceAndObjFolderPaths.SourceFolderPath));
            if (string.IsNullOrEmpty(relativeSourceFolder))
            {
                relativeSourceFolder = ".";
            }

            StringBuilder cCompilerCompleteCommandBuilder = new StringBuilder(MakeFileBuilderServiceImpl.GetCCompilerCommandLineTemplate());

            // For paths with spaces, -MT becomes -MQ and the dependency-file argument built from
            // the target by a make substitution is replaced by one built straight from the file
            // name.
            if (bHandleSpaces)
            {
                cCompilerCompleteCommandBuilder.Replace("-MT", "-MQ");
                cCompilerCompleteCommandBuilder.Replace("-MF\"$(@:$$$FILE_NAME_COMPILER_ARGS$$$.o=$$$FILE_NAME_COMPILER_ARGS$$$.d)\"", "-MF\"$$$FILE_NAME_COMPILER_ARGS$$$.d\"");
            }

            // A rooted name keeps the folder unchanged; otherwise ".." is prepended because the
            // makefile sits in Directory/Configuration, so source folder "src" becomes "..\src"
            // before separators are adjusted.
            string fileSourceFolderPath = Path.IsPathRooted(fileName) ? relativeSourceFolder : Path.Combine("..", relativeSourceFolder);
            string objFilePath = sourceAndObjFolderPaths.ObjFolderPath;
            if (string.IsNullOrEmpty(objFilePath))
            {
                objFilePath = ".";
            }

            string fileNameForShellCommand; //next statement initializes it
            string commandLineFileName;     //name of file, if the command is moved to file for processing
            // Pattern rules named "%" always count as within the limit, so only per-file rules can
            // move their options into a file.
            bool bIsCommandWithInLimit = IsCommandOptionsWithInLimit(fileName, _substitutableProperties.CCompilerCommandOptions);
            if (bIsCommandWithInLimit)
            {
                // Within the limit the options go inline, and the output flag is followed by "$@"
                // and "$<", make's target and first prerequisite.
                cCompilerCompleteCommandBuilder.Replace("$$$COMPILER_COMMAND_OPTIONS$$$", _substitutableProperties.CCompilerCommandOptions);
                cCompilerCompleteCommandBuilder.Replace("$$$CCOMPILER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.CCompilerOutputFileFlag + " \"$@\" \"$<\"");
            }
            else
            {
                // Over the limit, options, output flag and concrete paths go into <fileName>.mk,
                // passed with the compiler's arguments-from-file flag. Example: limit 7168,
                // options of 8000 characters, name "main", extension ".c", object folder "src":
                // main.mk gets output "src/main" plus the output extension and input
                // "../src/main.c".
                string outputDataFilePath = objFilePath + "/" + fileName + outputExtension;
                string inputDataFilePath = fileSourceFolderPath + "/" + fileName + fileExtension;

                string commandLineOptions = _substitutableProperties.CCompilerCommandOptions + " " + _substitutableProperties.CCompilerOutputFileFlag + " \"$@\" \"$<\"";
                commandLineFileName = CreateCommandLineFileForCompilerAndAssembler(sourceAndObjFolderPaths, fileName, inputDataFilePath, outputDataFilePath, outputExtension, bLinkFile, commandLineOptions);
                cCompilerCompleteCommandBuilder.Replace("$$$COMPILER_COMMAND_OPTIONS$$$", _makeFileGenerateManager.GetCCompiler().ArgumentsFromFileCommandLineFlag + "\"" + commandLineFileName + "\"");
                // The output flag slot is emptied because the flag and both paths now live in the
                // options file.
                cCompilerCompleteCommandBuilder.Replace("$$$CCOMPILER_OUTPUT_FILE_FLAG$$$", string.Empty);
                cCompilerCompleteCommandBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", Resources.CommandLineExceedsWarningCompilerAssembler);
            }

            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref objFilePath);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref relativeSourceFolder);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref fileSourceFolderPath);
            // Any escaping from the caller is undone first, so the name is escaped afresh below
            // for make while the unescaped form goes to the compiler arguments.
            fileName = MakeFileUtils.UnEscapeSpaceCharacter(fileName);
            fileName = fileName.Replace('\\', '/');


            fileNameForShellCommand = fileName; // used as is, except for separator normalization    
            fileName = MakeFileUtils.EscapeSpaceCharacter(fileName);                // same, escaped for makefile exec command with spaces (handle "whitespace files)

            cCompilerCompleteCommandBuilder.Replace("$$$FILE_NAME$$$", fileName);
            cCompilerCompleteCommandBuilder.Replace("$$$FILE_NAME_COMPILER_ARGS$$$", fileNameForShellCommand);
            cCompilerCompleteCommandBuilder.Replace("$$$CFILE_SRC_FOLDER_PATH$$$", fileSourceFolderPath);
            cCompilerCompleteCommandBuilder.Replace("$$$OBJFILE_OUTPUT_FOLDER_PATH$$$", objFilePath);
            cCompilerCompleteCommandBuilder.Replace("$$$EXTENSION$$$", fileExtension);
            cCompilerCompleteCommandBuilder.Replace("$$$COMPILE_OUTPUT_FILE_EXTENSION$$$", outputExtension);
            cCompilerCompleteCommandBuilder.Replace("$$$COMPILER_ADDITIONAL_COMMAND_OPTIONS$$$", additionalParameters);
            string resultString = cCompilerCompleteCommandBuilder.ToString();
            // Only the extension matters for the check, so it is added to the name.
            bool bIsCpp = IsCppCompilerSupportedFile(fileName + fileExtension);
            // An empty template result is returned without validation.
            if (!string.IsNullOrEmpty(resultString))
            {
                resultString = ValidateCompilerCommand(resultString, bIsCpp);
            }
            return resultString;
        }

        /// <summary>
        /// True for the "%" pattern name or when the option string is at most _maxCommandLineLength
        /// characters: with the default, 7168 passes and 7169 fails.
        /// </summary>
        private bool IsCommandOptionsWithInLimit(string fileName, string commandOptions)
        {
            return fileName == "%" || commandOptions.Length <= _maxCommandLineLength;
        }


        /// <summary>
        /// Writes one tool's argument list to &lt;fileName&gt;.mk and returns its path. The file
        /// goes under the makefile folder in the source folder, or, for linked files with a source
        /// folder set, in the object folder.
        /// </summary>
        private string CreateCommandLineFileForCompilerAndAssembler(FolderPair sourceAndObjFolderPaths, string fileName, string sourceFileReplacement, string outputFileReplacement, string outputExtension, bool bLinkFile, string fileContent)
        {
            string directory = MakeFileDirectory;
            if (!bLinkFile)
            {
                if (!string.IsNullOrEmpty(sourceAndObjFolderPaths.SourceFolderPath))
                {
                    directory = Path.Combine(directory, sourceAndObjFolderPaths.SourceFolderPath);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(sourceAndObjFolderPaths.SourceFolderPath))
                {
                    directory = Path.Combine(directory, sourceAndObjFolderPaths.ObjFolderPath);
                }
            }
            
            // Creates the target folder when missing, since the makefile folder tree may not exist
            // yet.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // Each options file gets a clean command and is recorded in _makeDependencyFiles, so
            // ReplaceProjectProperties later fills $(...) tokens in it.
            directory = Path.Combine(directory, fileName + ".mk");
            SetCleanUpforFile(directory);
            _makeDependencyFiles.Add(directory);
            // make's $< and $@ are replaced by concrete paths because the tool reads this file
            // directly and make never expands its contents.
            fileContent = fileContent.Replace("$<", sourceFileReplacement);
            fileContent = fileContent.Replace("$@", outputFileReplacement);
            // Example: object folder "src", name "main", output extension ".o": the object
            // substitution becomes "src/main.o" and the dependency substitution "src/main.d",
            // after backslashes turn into "/".
            string objFilePath = string.IsNullOrEmpty(sourceAndObjFolderPaths.ObjFolderPath)
                                     ? fileName + outputExtension
                                     : Path.Combine(sourceAndObjFolderPaths.ObjFolderPath, fileName + outputExtension);
            fileContent = fileContent.Replace("$(@:%.o=%.o)", objFilePath);
            string depFilePath = string.IsNullOrEmpty(sourceAndObjFolderPaths.ObjFolderPath)
                            ? fileName + ".d"
                            : Path.Combine(sourceAndObjFolderPaths.ObjFolderPath, fileName + ".d");
            fileContent = fileContent.Replace("$(@:%.o=%.d)", depFilePath);
            // All backslashes become forward slashes, including any in the options text itself.
            fileContent = fileContent.Replace('\\', '/');
            File.WriteAllText(directory, fileContent);
            return directory;
        }

        /// <summary>
        /// Construct the command for the file type file which in turn has to be complied
        /// </summary>
        /// <param name="sourceAndObjFolderPaths">Physical Paths.</param>
        /// <param name="fileName">file name without extension</param>
        /// <param name="additionalParameters">All the additional parameters</param>
        /// <param name="fileExtension">extension of the file</param>
        /// <returns>Gets a Cpp file compiler String</returns>
        private string ConstructCppFileCompilerCommand(FolderPair sourceAndObjFolderPaths, string fileName, string additionalParameters, string fileExtension, string outputExtension, bool bHandleSpaces = false, bool bLinkFile = false)
        {
            // Same steps as ConstructCFileCompilerCommand, but with
            // Resources.CppCompilerCommandString and the C++ placeholders, options, output flag
            // and arguments-from-file flag.
            string relativeSourceFolder = PathConverter.GetShortPath(PathConverter.GetShortPath(sourceAndObjFolderPaths.SourceFolderPath));
            if (string.IsNullOrEmpty(relativeSourceFolder))
            {
                relativeSourceFolder = ".";
            }

            StringBuilder cppCompilerCompleteCommandBuilder = new StringBuilder(Resources.CppCompilerCommandString);

            if (bHandleSpaces)
            {
                cppCompilerCompleteCommandBuilder.Replace("-MT", "-MQ");
                cppCompilerCompleteCommandBuilder.Replace("-MF\"$(@:$$$FILE_NAME_COMPILER_ARGS$$$.o=$$$FILE_NAME_COMPILER_ARGS$$$.d)\"", "-MF\"$$$FILE_NAME_COMPILER_ARGS$$$.d\"");
            }

            string fileSourceFolderPath = Path.IsPathRooted(fileName) ? relativeSourceFolder : Path.Combine("..", relativeSourceFolder);
            string objFilePath = sourceAndObjFolderPaths.ObjFolderPath;
            if (string.IsNullOrEmpty(objFilePath))
            {
                objFilePath = ".";
            }

            string fileNameForShellCommand; //next statement initializes it
            string commandLineFileName;     //name of file, if the command is moved to file for processing

            // The limit is checked against the C++ options.
            bool bIsCommandWithInLimit = IsCommandOptionsWithInLimit(fileName, _substitutableProperties.CppCompilerCommandOptions);
            if (bIsCommandWithInLimit)
            {
                cppCompilerCompleteCommandBuilder.Replace("$$$CPP_COMPILER_COMMAND_OPTIONS$$$", _substitutableProperties.CppCompilerCommandOptions);
                cppCompilerCompleteCommandBuilder.Replace("$$$CPPCOMPILER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.CppCompilerOutputFileFlag + " \"$@\" \"$<\"");
            }
            else
            {
                string outputDataFilePath = objFilePath + "/" + fileName + outputExtension;
                string inputDataFilePath = fileSourceFolderPath + "/" + fileName + fileExtension;

                string commandLineOptions = _substitutableProperties.CppCompilerCommandOptions + " " + _substitutableProperties.CppCompilerOutputFileFlag + " \"$@\" \"$<\"";
                commandLineFileName = CreateCommandLineFileForCompilerAndAssembler(sourceAndObjFolderPaths, fileName, inputDataFilePath, outputDataFilePath, outputExtension, bLinkFile, commandLineOptions);
                cppCompilerCompleteCommandBuilder.Replace("$$$CPP_COMPILER_COMMAND_OPTIONS$$$", _makeFileGenerateManager.GetCppCompiler().ArgumentsFromFileCommandLineFlag + "\"" + commandLineFileName + "\"");
                cppCompilerCompleteCommandBuilder.Replace("$$$CPPCOMPILER_OUTPUT_FILE_FLAG$$$", string.Empty);
                cppCompilerCompleteCommandBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", Resources.CommandLineExceedsWarningCompilerAssembler);
            }

            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref objFilePath);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref relativeSourceFolder);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref fileSourceFolderPath);
            fileName = MakeFileUtils.UnEscapeSpaceCharacter(fileName);
            fileName = fileName.Replace('\\', '/');

            fileNameForShellCommand = fileName; // used as is, except for separator normalization    
            fileName = MakeFileUtils.EscapeSpaceCharacter(fileName);                // same, escaped for makefile exec command with spaces (handle "whitespace files)
            
            cppCompilerCompleteCommandBuilder.Replace("$$$FILE_NAME$$$", fileName);
            cppCompilerCompleteCommandBuilder.Replace("$$$FILE_NAME_COMPILER_ARGS$$$", fileNameForShellCommand);
            cppCompilerCompleteCommandBuilder.Replace("$$$CFILE_SRC_FOLDER_PATH$$$", fileSourceFolderPath);
            cppCompilerCompleteCommandBuilder.Replace("$$$OBJFILE_OUTPUT_FOLDER_PATH$$$", objFilePath);
            cppCompilerCompleteCommandBuilder.Replace("$$$EXTENSION$$$", fileExtension);
            cppCompilerCompleteCommandBuilder.Replace("$$$COMPILE_OUTPUT_FILE_EXTENSION$$$", outputExtension);
            cppCompilerCompleteCommandBuilder.Replace("$$$COMPILER_ADDITIONAL_COMMAND_OPTIONS$$$", additionalParameters);

            string resultString = cppCompilerCompleteCommandBuilder.ToString();
            bool bIsCpp = IsCppCompilerSupportedFile(fileName + fileExtension);
            if (!string.IsNullOrEmpty(resultString))
            {
                resultString = ValidateCompilerCommand(resultString, bIsCpp);
            }
            return resultString;
        }

        /// <summary>
        /// Preprocessing assembler pattern rules: one per source folder pair and per supported
        /// extension, whether or not files with that extension exist in the folder.
        /// </summary>
        private string GetPreprocessingAssemblerCommand()
        {
            StringBuilder PreprocessingAssemblerCompleteCommandBuilder = new StringBuilder();
            IEnumerable<string> preProcessingAssemblerSupportedExtensions = GetPreprocessingAssemblerSupportedFileExtensions();

            foreach (FolderPair preProcAsemSrcAndObjFolder in _substitutableProperties.SourcePreprocessingAssemblyFolderPaths)
            {
                foreach (string preProcessingAssemblerSupportedExtension in preProcessingAssemblerSupportedExtensions)
                {
                    PreprocessingAssemblerCompleteCommandBuilder.AppendLine(
                        ConstructPreprocessingAssemblerCommand(preProcAsemSrcAndObjFolder, "%", string.Empty, preProcessingAssemblerSupportedExtension));
                    PreprocessingAssemblerCompleteCommandBuilder.AppendLine(); //Blank Line Added for proper readability in the make file.
                }
            }
            string content = PreprocessingAssemblerCompleteCommandBuilder.ToString();
            // Post-assembler activities fill $$$POST_ASSEMBLY$$$; leftover tokens are removed.
            content = AddPostAssemblerCommand(content);
            content = content.Replace("$$$POST_ASSEMBLY$$$", string.Empty); 
            return content;
        }

        /// <summary>
        /// Modifies the content by adding the post Assembler command.
        /// </summary>
        /// <param name="assemblerCommand">The actual assembler command</param>
        /// <returns>The assembler command with the post assembler command included</returns>
        private string AddPostAssemblerCommand(string assemblerCommand)
        {
            // Works like AddPostCompileCommand for the assembler orders: the first matching
            // activity fills every $$$POST_ASSEMBLY$$$ token, joined with " & ", " && " or " || ".
            // All preprocessing and plain assembler rule texts go through it.
            if (!string.IsNullOrEmpty(assemblerCommand))
            {
                var postBuildActivities = _makeFileGenerateManager.GetCustomActivities(_taskInfo.ToolchainSettings, _taskInfo.Device);

                foreach (BuildActivity buildActivity in postBuildActivities)
                {
                    switch (buildActivity.BuildOrder)
                    {
                        case BuildOrder.PostAssembler:
                            string command = " & " + buildActivity.GetActivityAsExecutableCommand();
                            assemblerCommand = assemblerCommand.Replace("$$$POST_ASSEMBLY$$$", command);
                            break;

                        case BuildOrder.PostAssemblerOnAssemblerSuccessful:
                            string command1 = " && " + buildActivity.GetActivityAsExecutableCommand();
                            assemblerCommand = assemblerCommand.Replace("$$$POST_ASSEMBLY$$$", command1);
                            break;

                        case BuildOrder.PostAssemblerOnAssemblerFailure:
                            string command2 = " || " + buildActivity.GetActivityAsExecutableCommand();
                            assemblerCommand = assemblerCommand.Replace("$$$POST_ASSEMBLY$$$", command2);
                            break;
                    }
                }
            }

            return assemblerCommand;
        }
        /// <summary>
        /// Construct the Preprocessing Assembler Command for existing file level commands
        /// </summary>
        /// <returns>Returns Pre-processing Assembler command</returns>
        private string GetPreprocessingAssemblerFileLevelCommand()
        {
            // Explicit rules only for preprocessed assembly files that have a space in their path,
            // custom settings, or a space in the project file name; others rely on the pattern
            // rules.
            StringBuilder preprocessingAssemblerCompleteCommandBuilder = new StringBuilder();

            if (_taskInfo.ContentList != null)
            {
                foreach (ITaskItem taskItem in _taskInfo.ContentList)
                {
                    bool bProjectnameHasSpace = _substitutableProperties.ProjectFileName.Contains(" ");
                    string customAssemblyOptions = taskItem.GetMetadata("CustomCompilationSetting");
                    bool bHasCustomSettings = !string.IsNullOrEmpty(customAssemblyOptions);
                    string fileExtension = Path.GetExtension(taskItem.ToString());

                    // The extension comes from the item's string form and is matched
                    // case-sensitively.
                    if (IsFileTypeHandledByPreprocessingAssembler(fileExtension))
                    {
                        string sourceFilePath;
                        string pathRelativeToProjectFile;
                        GetItemPaths(taskItem, out sourceFilePath, out pathRelativeToProjectFile);

                        string objFolderPath = string.IsNullOrEmpty(pathRelativeToProjectFile) ? string.Empty : Path.GetDirectoryName(pathRelativeToProjectFile);
                        bool bHasSpaceInSourceFilePath = sourceFilePath.Contains(" ");
                        // The space branch drops empty settings and splits the path through
                        // GetParentFolderAndFileNameWithoutExtn; the other branch splits it
                        // directly and passes the settings as read.
                        if (bHasSpaceInSourceFilePath || bHasCustomSettings || bProjectnameHasSpace)
                        {
                            if (bHasSpaceInSourceFilePath)
                            {
                                string srcFolder;
                                string fileNameWithoutExtensionSrc;
                                GetParentFolderAndFileNameWithoutExtn(sourceFilePath, out srcFolder, out fileNameWithoutExtensionSrc);

                                if (!bHasCustomSettings)
                                {
                                    customAssemblyOptions = string.Empty;
                                }

                                FolderPair folderPair = new FolderPair
                                {
                                    SourceFolderPath = srcFolder,
                                    ObjFolderPath = objFolderPath
                                };

                                preprocessingAssemblerCompleteCommandBuilder.AppendLine(
                                    ConstructPreprocessingAssemblerCommand(folderPair,
                                                                           fileNameWithoutExtensionSrc,
                                                                           customAssemblyOptions,
                                                                           fileExtension,
                                                                           !string.IsNullOrEmpty(taskItem.GetMetadata("Link"))));
                                preprocessingAssemblerCompleteCommandBuilder.AppendLine(); //Blank Line Added for proper readability in the make file.
                            }
                            else
                            {
                                string srcFolder = Path.GetDirectoryName(sourceFilePath);
                                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourceFilePath);

                                FolderPair folderPair = new FolderPair
                                {
                                    SourceFolderPath = srcFolder,
                                    ObjFolderPath = objFolderPath
                                };

                                string command = ConstructPreprocessingAssemblerCommand(folderPair,
                                                                                        fileNameWithoutExtension,
                                                                                        customAssemblyOptions,
                                                                                        fileExtension,
                                                                                        !string.IsNullOrEmpty(taskItem.GetMetadata("Link")));

                                preprocessingAssemblerCompleteCommandBuilder.AppendLine(command);
                                preprocessingAssemblerCompleteCommandBuilder.AppendLine(); //Blank Line Added for proper readability in the make file.
                            }
                        }
                    }
                }
            }

            string content = preprocessingAssemblerCompleteCommandBuilder.ToString();
            content = AddPostAssemblerCommand(content);
            content = content.Replace("$$$POST_ASSEMBLY$$$", string.Empty);
            return content;
        }

        /// <summary>
        /// Construct the command for the file type file which in turn has to be complied
        /// </summary>
        /// <param name="folderPair">Source and object folder paths.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="additionalParameters">The additional parameters.</param>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns>Gets the preprocessing Assembler command</returns>
        private string ConstructPreprocessingAssemblerCommand(FolderPair folderPair, string fileName, string additionalParameters, string fileExtension, bool bLinkFile = false)
        {
            // Unlike the compiler builders, GetShortPath is applied once, and the finished command
            // is not validated through ProcessCommandLineOptions.
            string relativeSourceFolder = PathConverter.GetShortPath(folderPair.SourceFolderPath);
            if (string.IsNullOrEmpty(relativeSourceFolder))
            {
                relativeSourceFolder = ".";
            }

            StringBuilder preprocessingAssemblerCompleteCommandBuilder = new StringBuilder(MakeFileBuilderServiceImpl.GetPreprocessingAssemblerCommandLineTemplate());
            
            // The preprocessing assembler must exist here; its output extension falls back to
            // Resources.DefaultOutputExtension.
            string preprocessingAssemblerOutputFileExtension =
                _makeFileGenerateManager.GetPreprocessingAssembler().SupportedOutputFileExtension;
           
            if (string.IsNullOrEmpty(preprocessingAssemblerOutputFileExtension))
            {
                preprocessingAssemblerOutputFileExtension = Resources.DefaultOutputExtension;
            }

            // An empty input extension falls back to Resources.DefaultPreprocessingExtension.
            if (string.IsNullOrEmpty(fileExtension))
            {
                fileExtension = Resources.DefaultPreprocessingExtension;
            }

            string objFilePath = folderPair.ObjFolderPath;
            if (string.IsNullOrEmpty(objFilePath))
            {
                objFilePath = ".";
            }
            string fileSourceFolderPath = Path.IsPathRooted(fileName) ? relativeSourceFolder : Path.Combine("..", relativeSourceFolder);

            // Same limit rule as the compilers: the "%" pattern rule never moves to an options
            // file.
            bool bIsCommandWithInLimit = IsCommandOptionsWithInLimit(fileName, _substitutableProperties.PreprocessingAssemblerCommandOptions);
            if (bIsCommandWithInLimit)
            {
                preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PREPROCESSING_ASSEMBLER_COMMAND_OPTIONS$$$",
                                                                     _substitutableProperties.PreprocessingAssemblerCommandOptions);
                preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PPASSEMBLER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.PreprocessingAssemblerOutputFileFlag + " \"$@\" \"$<\"");
            }
            else
            {
                string outputDataFilePath = objFilePath + "/" + fileName + preprocessingAssemblerOutputFileExtension;
                string inputDataFilePath = fileSourceFolderPath + "/" + fileName + fileExtension;

                string commandLineOptions = _substitutableProperties.PreprocessingAssemblerCommandOptions + " " + _substitutableProperties.PreprocessingAssemblerOutputFileFlag + " \"$@\" \"$<\"";
                string commandLineFileName = CreateCommandLineFileForCompilerAndAssembler(folderPair,
                                                                                          fileName,
                                                                                          inputDataFilePath,
                                                                                          outputDataFilePath,
                                                                                          preprocessingAssemblerOutputFileExtension,
                                                                                          bLinkFile,
                                                                                          commandLineOptions);
                
                preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PREPROCESSING_ASSEMBLER_COMMAND_OPTIONS$$$",
                                                                     _makeFileGenerateManager.GetPreprocessingAssembler().ArgumentsFromFileCommandLineFlag + "\"" + commandLineFileName + "\"");
                preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PPASSEMBLER_OUTPUT_FILE_FLAG$$$", string.Empty);
                preprocessingAssemblerCompleteCommandBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", Resources.CommandLineExceedsWarningCompilerAssembler);
            }
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref objFilePath);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref relativeSourceFolder);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref fileSourceFolderPath);
           
            preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PREPROCESSING_ASSEMBLY_SRC_FOLDER_PATH$$$", fileSourceFolderPath);
            preprocessingAssemblerCompleteCommandBuilder.Replace("$$$OBJFILE_OUTPUT_FOLDER_PATH$$$", objFilePath);
            // The name is adjusted and escaped once, with no separate unescaped form for tool
            // arguments, unlike the compiler builders.
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref fileName);
            preprocessingAssemblerCompleteCommandBuilder.Replace("$$$FILE_NAME$$$", fileName);
            preprocessingAssemblerCompleteCommandBuilder.Replace("$$$FILE_EXTENSION$$$", fileExtension);
            preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PREPROCESSING_ASSEMBLER_ADDITIONAL_COMMAND_OPTIONS$$$",
                                                                 additionalParameters);
            preprocessingAssemblerCompleteCommandBuilder.Replace("$$$PREPROCESSINGASSEMBLER_OUTPUT_FILE_EXTENSION$$$",
                                                                 preprocessingAssemblerOutputFileExtension);
            return preprocessingAssemblerCompleteCommandBuilder.ToString();
        }

        /// <summary>
        /// Construct the Assembler Command
        /// </summary>
        /// <returns>Returns Assembler Command</returns>
        private string GetAssemblerCommand()
        {
            // Assembler pattern rules per source folder pair, one for each assembler extension
            // present in that folder, matched case-sensitively. The assembler information is
            // dereferenced, so an assembler must exist whenever assembly folders do.
            StringBuilder assemblerCompleteCommandBuilder = new StringBuilder();
            foreach (FolderPair asemSrcAndObjFolder in _substitutableProperties.SourceAssemblyFolderPaths)
            {
                string objFolderPath = Path.Combine(_taskInfo.Directory, asemSrcAndObjFolder.ObjFolderPath);

                AssemblerToolInformation assembler = _makeFileGenerateManager.GetAssemblerInfo();

                IEnumerable<string> supportedFileExtensionsForThisProject = GetSupportedExtensionsInThisFolder(objFolderPath, assembler.SupportedInputFileExtensions);

                foreach (string supportedFileExtension in supportedFileExtensionsForThisProject)
                {
                    assemblerCompleteCommandBuilder.AppendLine(ConstructAssemblerCommand(asemSrcAndObjFolder, "%", string.Empty, supportedFileExtension));
                    assemblerCompleteCommandBuilder.AppendLine();
                }
            }

            string content = assemblerCompleteCommandBuilder.ToString();
            content = AddPostAssemblerCommand(content);
            content = content.Replace("$$$POST_ASSEMBLY$$$", string.Empty);
            return content;
        }

        /// <summary>
        /// Construct the Assembler Command for existing file level commands
        /// </summary>
        /// <returns>Returns Assembler command</returns>
        private string GetAssemblerFileLevelCommand()
        {
            // Every content item whose extension the assembler handles, matched case-sensitively,
            // gets an explicit rule, with or without a space in its path.
            StringBuilder assemblerCompleteCommandBuilder = new StringBuilder();
            if (_taskInfo.ContentList != null)
            {
                foreach (ITaskItem taskItem in _taskInfo.ContentList)
                {
                    string fileExtension = Path.GetExtension(taskItem.ToString());
                    if (IsFileTypeHandledByAssembler(fileExtension))
                    {
                        string sourceFilePath;
                        string pathRelativeToProjectFile;
                        GetItemPaths(taskItem, out sourceFilePath, out pathRelativeToProjectFile);

                        string objFolderPath = string.IsNullOrEmpty(pathRelativeToProjectFile) ? string.Empty : Path.GetDirectoryName(pathRelativeToProjectFile);
                        bool bHasWhiteSpacesInPath = sourceFilePath.Contains(" ");

                        string customAssemblyOptions = taskItem.GetMetadata("CustomCompilationSetting");
                        bool bHasCustomSettings = !string.IsNullOrEmpty(customAssemblyOptions);
                        

                        // The space branch splits the path through
                        // GetParentFolderAndFileNameWithoutExtn and turns a null or empty setting
                        // into ""; the other branch passes the setting as read.
                        if (bHasWhiteSpacesInPath)
                        {
                            string srcFolder;
                            string fileNameWithoutExtensionSrc;
                            GetParentFolderAndFileNameWithoutExtn(sourceFilePath, out srcFolder, out fileNameWithoutExtensionSrc);

                            if (!bHasCustomSettings)
                            {
                                customAssemblyOptions = string.Empty;
                            }

                            FolderPair folderPair = new FolderPair
                            {
                                SourceFolderPath = srcFolder,
                                ObjFolderPath = objFolderPath
                            };

                            assemblerCompleteCommandBuilder.AppendLine(ConstructAssemblerCommand(folderPair,
                                                                                                 fileNameWithoutExtensionSrc,
                                                                                                 customAssemblyOptions,
                                                                                                 fileExtension,
                                                                                                 !string.IsNullOrEmpty(taskItem.GetMetadata("Link"))));
                            assemblerCompleteCommandBuilder.AppendLine(); //Blank Line Added for proper readability in the make file.
                            
                        }
                        else
                        {
                            string fileSrcFolderPath = Path.GetDirectoryName(sourceFilePath);
                            
                            if (IsFileTypeHandledByAssembler(fileExtension))
                            {
                                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourceFilePath);

                                FolderPair folderPair = new FolderPair
                                {
                                    SourceFolderPath = fileSrcFolderPath,
                                    ObjFolderPath = objFolderPath
                                };

                                string command = ConstructAssemblerCommand(folderPair,
                                                                           fileNameWithoutExtension,
                                                                           customAssemblyOptions,
                                                                           fileExtension,
                                                                           !string.IsNullOrEmpty(taskItem.GetMetadata("Link")));

                                assemblerCompleteCommandBuilder.AppendLine(command);
                                assemblerCompleteCommandBuilder.AppendLine(); //Blank Line Added for proper readability in the make file.
                                
                            }
                        }
                    }
                }
            }

            string content = assemblerCompleteCommandBuilder.ToString();
            content = AddPostAssemblerCommand(content);
            content = content.Replace("$$$POST_ASSEMBLY$$$", string.Empty);
            return content;
        }

        /// <summary>
        /// Construct the command for the file type file
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="additionalParameters">The additional parameters.</param>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns>Constructs the assembler command</returns>
        private string ConstructAssemblerCommand(FolderPair folderPair, string fileName, string additionalParameters, string fileExtension, bool bLinkFile = false)
        {
            // Follows ConstructPreprocessingAssemblerCommand with the assembler template, options
            // and flags, and Resources.DefaultAssemblerExtension as the fallback input extension.
            string relativeSourceFolder = PathConverter.GetShortPath(folderPair.SourceFolderPath);
            if (string.IsNullOrEmpty(relativeSourceFolder))
            {
                relativeSourceFolder = ".";
            }

            StringBuilder assemblerCompleteCommandBuilder = new StringBuilder(MakeFileBuilderServiceImpl.GetAssemblerCommandLineTemplate());

            string assemblerOutputFileExtension = _makeFileGenerateManager.GetAssemblerInfo().SupportedOutputFileExtension;
            if (string.IsNullOrEmpty(assemblerOutputFileExtension))
            {
                assemblerOutputFileExtension = Resources.DefaultOutputExtension;
            }

            if (string.IsNullOrEmpty(fileExtension))
            {
                fileExtension = Resources.DefaultAssemblerExtension;
            }

            string objFilePath = folderPair.ObjFolderPath;
            if (string.IsNullOrEmpty(objFilePath))
            {
                objFilePath = ".";
            }

            string fileSourceFolderPath = Path.IsPathRooted(fileName) ? relativeSourceFolder : Path.Combine("..", relativeSourceFolder);

            // "%" pattern rules stay inline; per-file rules move their options into a file once
            // AssemblerCommandOptions exceeds the limit.
            bool bIsCommandWithInLimit = IsCommandOptionsWithInLimit(fileName, _substitutableProperties.AssemblerCommandOptions);
            if (bIsCommandWithInLimit)
            {
                assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLER_COMMAND_OPTIONS$$$", _substitutableProperties.AssemblerCommandOptions);
                assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLER_OUTPUT_FILE_FLAG$$$", _substitutableProperties.AssemblerOutputFileFlag + " \"$@\" \"$<\""); 
            }
            else
            {
                string outputDataFilePath = objFilePath + "/" + fileName + assemblerOutputFileExtension;
                string inputDataFilePath = fileSourceFolderPath + "/" + fileName + fileExtension;

                string commandLineOptions = _substitutableProperties.AssemblerCommandOptions + " " + _substitutableProperties.AssemblerOutputFileFlag + " \"$@\" \"$<\"";
                string commandLineFileName = CreateCommandLineFileForCompilerAndAssembler(folderPair, fileName, inputDataFilePath, outputDataFilePath, assemblerOutputFileExtension, bLinkFile, commandLineOptions);
                assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLER_COMMAND_OPTIONS$$$", _makeFileGenerateManager.GetAssemblerInfo().ArgumentsFromFileCommandLineFlag + "\"" + commandLineFileName + "\"");
                assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLER_OUTPUT_FILE_FLAG$$$", string.Empty);
                assemblerCompleteCommandBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", Resources.CommandLineExceedsWarningCompilerAssembler);            }

            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref relativeSourceFolder);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref objFilePath);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref fileSourceFolderPath);
            MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref fileName);

            assemblerCompleteCommandBuilder.Replace("$$$FILE_NAME$$$", fileName);
            assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLER_ADDITIONAL_COMMAND_OPTIONS$$$", additionalParameters);
            assemblerCompleteCommandBuilder.Replace("$$$EXTENSION$$$", fileExtension);
            assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLER_OUTPUT_FILE_EXTENSION$$$", assemblerOutputFileExtension);
            assemblerCompleteCommandBuilder.Replace("$$$ASSEMBLY_SRC_FOLDER_PATH$$$", fileSourceFolderPath);
            assemblerCompleteCommandBuilder.Replace("$$$OBJFILE_OUTPUT_FOLDER_PATH$$$", objFilePath);
            return assemblerCompleteCommandBuilder.ToString();
        }

        /// <summary>
        /// Gets Linker Command
        /// </summary>
        /// <returns>Returns absolute linker command</returns>
        private string GetLinkerCommand()
        {
            // The length test covers the output flag, quoted output path, object list, libraries
            // and options joined by single spaces.
            StringBuilder linkerCompleteCommandBuilder = new StringBuilder(GetLinkerCommandLineTemplate());

            string linkCommand = _substitutableProperties.LinkerOutputFileFlag + " " +
                                 _substitutableProperties.OutputFilePathAsArgs + " " +
                                 _substitutableProperties.ObjFilePathsPassedAsArgs + " " +
                                 _substitutableProperties.Libraries + " " +
                                 _substitutableProperties.LinkerCommandOptions;

            // Within the limit only the options slot is filled and $(OBJS_AS_ARGS) is left for
            // make. Over it, only the object list moves to the shared options file and the options
            // stay inline. Example: with the default 7168, a 7200-character command moves the
            // objects.
            if (linkCommand.Length <= _maxCommandLineLength)
            {
                linkerCompleteCommandBuilder.Replace("$$$LINKER_COMMAND_OPTIONS$$$", _substitutableProperties.LinkerCommandOptions);
            }
            else
            {
                // $(OBJS_AS_ARGS) in the template is replaced by the linker's arguments-from-file
                // flag and the quoted file path.
                string commandLineFileName = CreateCommandLineFileForLinkerAndArchiver(_substitutableProperties.ObjFileAsCommandLine);
                linkerCompleteCommandBuilder.Replace("$$$LINKER_COMMAND_OPTIONS$$$", _substitutableProperties.LinkerCommandOptions);
                linkerCompleteCommandBuilder = linkerCompleteCommandBuilder.Replace("$(OBJS_AS_ARGS)", _makeFileGenerateManager.GetLinker().ArgumentsFromFileCommandLineFlag + "\"" + commandLineFileName + "\" ");
                linkerCompleteCommandBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", Resources.CommandLineExceedsWarningLinkerArchiver);
            }

            // Two line breaks end the rule before the post-link token is filled and then cleared.
            linkerCompleteCommandBuilder.AppendLine();
            linkerCompleteCommandBuilder.AppendLine();
            string content = linkerCompleteCommandBuilder.ToString();
            content = AddPostLinkerCommand(content);

            content = content.Replace("$$$POST_LINK$$$", string.Empty);
            return content;
        }

        /// <summary>
        /// Modifies the content by adding the Post Linker command.
        /// </summary>
        /// <param name="linkerCommand">The actual linker command</param>
        /// <returns>The linker command with the post linker command included</returns>
        private string AddPostLinkerCommand(string linkerCommand)
        {
            // Only the success and failure variants are chained here, with " && " and " || ";
            // plain PostLink activities go to LinkerCustomPostBuild in PopulateCustomActivities.
            // As with compile, the first match fills every token.
            if (!string.IsNullOrEmpty(linkerCommand))
            {
                var postBuildActivities = _makeFileGenerateManager.GetCustomActivities(_taskInfo.ToolchainSettings, _taskInfo.Device);

                foreach (BuildActivity buildActivity in postBuildActivities)
                {
                    switch (buildActivity.BuildOrder)
                    {
                        case BuildOrder.PostLinkOnLinkSuccessful:
                            string command1 = " && " + buildActivity.GetActivityAsExecutableCommand();
                            linkerCommand = linkerCommand.Replace("$$$POST_LINK$$$", command1);
                            break;

                        case BuildOrder.PostLinkOnLinkFailure:
                            string command2 = " || " + buildActivity.GetActivityAsExecutableCommand();
                            linkerCommand = linkerCommand.Replace("$$$POST_LINK$$$", command2);
                            break;
                    }
                }
            }

            return linkerCommand;
        }
        
        /// <summary>
        /// Create the Command line option file for linker and archiver from the object file names that are delimited with space
        /// </summary>
        /// <param name="fileContent">objects as args</param>
        /// <returns>returns the properties file name</returns>
        private string CreateCommandLineFileForLinkerAndArchiver(string fileContent)
        {
            // Writes the object list to the one file named by
            // Resources.LinkerAndArchiverPropertyFileName in the makefile folder. Linker and
            // archiver share this name, and the OutputType checks let at most one of their rules
            // be built per run.
            string directory = MakeFileDirectory;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            directory = Path.Combine(directory, Resources.LinkerAndArchiverPropertyFileName);
            // The file is cleaned with the other options files and tracked for property
            // replacement.
            SetCleanUpforFile(directory);
            _makeDependencyFiles.Add(directory);
            fileContent = fileContent.Replace('\\', '/');
            File.WriteAllText(directory, fileContent);
            return directory;
        }
        
        private void SetCleanUpforFile(string fileName)
        {
            // Adds Resources.CleanCommand with the quoted path to the post-clean list; every
            // caller runs during rule generation, which precedes SubstituteCustomActivities, so
            // the command reaches the makefile.
            _substitutableProperties.CleanCustomPostBuild.Add(Resources.CleanCommand + " \"" + fileName + "\"");
        }

        /// <summary>
        /// Gets Archiver Command
        /// </summary>
        /// <returns>Returns archiver command</returns>
        private string GetArchiverCommand()
        {
            // No archiver options means no archive rule at all: the slot becomes "".
            if (string.IsNullOrEmpty(_substitutableProperties.ArchiverCommandOptions))
            {
                return string.Empty;
            }

            StringBuilder archiverCompleteCommandBuilder = new StringBuilder(GetArchiverCommandLineTemplate());

            // Same length test as the linker, without the libraries.
            string archiveCommand = _substitutableProperties.ArchiverOutputFileFlag + " " +
                                    _substitutableProperties.OutputFilePathAsArgs + " " +
                                    _substitutableProperties.ObjFilePathsPassedAsArgs + " " +
                                    _substitutableProperties.ArchiverCommandOptions;
            if (archiveCommand.Length <= _maxCommandLineLength)
            {
                archiverCompleteCommandBuilder.Replace("$$$ARCHIVER_COMMAND_OPTIONS$$$", _substitutableProperties.ArchiverCommandOptions);
            }
            else
            {
                string commandLineFileName = CreateCommandLineFileForLinkerAndArchiver(_substitutableProperties.ObjFileAsCommandLine);
                archiverCompleteCommandBuilder.Replace("$$$ARCHIVER_COMMAND_OPTIONS$$$", _substitutableProperties.ArchiverCommandOptions);
                archiverCompleteCommandBuilder = archiverCompleteCommandBuilder.Replace("$(OBJS_AS_ARGS)", _makeFileGenerateManager.GetArchiver().ArgumentsFromFileCommandLineFlag + "\"" + commandLineFileName + "\" ");
                archiverCompleteCommandBuilder.Replace("$$$COMMAND_LINE_EXCEEDS_WARNING$$$", Resources.CommandLineExceedsWarningLinkerArchiver);
            }

            archiverCompleteCommandBuilder.AppendLine();
            archiverCompleteCommandBuilder.AppendLine();
            string content = archiverCompleteCommandBuilder.ToString();
            content = AddPostArchiverCommand(content);
            content = content.Replace("$$$POST_ARCHIVE$$$", string.Empty);
            return content;
        }

        /// <summary>
        /// Modifies the content by adding the Post Archiver command.
        /// </summary>
        /// <param name="archiverCommand">The actual archiver command</param>
        /// <returns>The archiver command with the post archiver command included</returns>
        private string AddPostArchiverCommand(string archiverCommand)
        {
            // Only the success and failure variants are chained here, with " && " and " || ";
            // plain PostArchive activities go to ArchiverCustomPostBuild. The first match fills
            // every token.
            if (!string.IsNullOrEmpty(archiverCommand))
            {
                var postBuildActivities =
                    _makeFileGenerateManager.GetCustomActivities(_taskInfo.ToolchainSettings, _taskInfo.Device);

                foreach (BuildActivity buildActivity in postBuildActivities)
                {
                    switch (buildActivity.BuildOrder)
                    {
                        case BuildOrder.PostArchiveOnArchiveSuccessful:
                            string command1 = " && " + buildActivity.GetActivityAsExecutableCommand();
                            archiverCommand = archiverCommand.Replace("$$$POST_ARCHIVE$$$", command1);
                            break;

                        case BuildOrder.PostArchiveOnArchiveFailure:
                            string command2 = " || " + buildActivity.GetActivityAsExecutableCommand();
                            archiverCommand = archiverCommand.Replace("$$$POST_ARCHIVE$$$", command2);
                            break;
                    }
                }
            }

            return archiverCommand;
        }

        /// <summary>
        /// Get the File Physical Path from the Task Item
        /// </summary>
        /// <param name="taskItem">ITaskItem</param>
        /// <param name="sourceFilePath">Get the Physical Path for the task item</param>
        /// <param name="projectRelativePath">Project Relative Path</param>
        private static void GetItemPaths(ITaskItem taskItem, out string sourceFilePath, out string projectRelativePath)
        {
            // A linked item's Link metadata serves as its project-relative path; otherwise the
            // item spec is used for both outputs.
            sourceFilePath = taskItem.ItemSpec;
            projectRelativePath = taskItem.GetMetadata("Link");
            if (string.IsNullOrEmpty(projectRelativePath))
            {
                projectRelativePath = sourceFilePath;
            }
        }

        /// <summary>
        /// Classifies each item through Create and lets the returned populator add its paths to
        /// _substitutableProperties; items Create returns null for are skipped.
        /// </summary>
        private void PopulateList(IEnumerable<ITaskItem> taskItems, bool isMisc = false)
        {
            if (taskItems != null)
            {
                foreach (ITaskItem taskItem in taskItems)
                {
                    string sourceFilePath;
                    string pathRelativeToProjectFile;

                    GetItemPaths(taskItem, out sourceFilePath, out pathRelativeToProjectFile);

                    FilePathsPopulator reportCorrectList = Create(sourceFilePath, pathRelativeToProjectFile, isMisc);
                    if (reportCorrectList != null)
                    {
                        reportCorrectList.Populate(_substitutableProperties);
                    }
                }
            }
        }

        private void PopulateFilePaths()
        {
            // Content items can be classified for any tool; misc items only as linker scripts,
            // which isMisc enforces.
            PopulateList(_taskInfo.ContentList);
            PopulateList(_taskInfo.MiscList, true);
        }

        /// <summary>
        /// First match wins: C compiler, C++ compiler, linker script, preprocessing assembler,
        /// assembler. The first three compare the lowercased extension, the last two the unchanged
        /// one, so "x.S" is tested as ".s" for compilers and linker scripts and as ".S" for the
        /// assemblers. Both compilers use CFilePathsPopulator with their own output extension.
        /// </summary>
        private FilePathsPopulator Create(string sourceFilePath, string pathRelativeToProjectFile, bool isMisc)
        {
            string compilerExtension = Path.GetExtension(sourceFilePath);
            if (compilerExtension != null)
            {
                string lowerCompilerExtension = compilerExtension.ToLowerInvariant();

                if (GetCCompilerSupportedFileExtensions().Contains(lowerCompilerExtension) && !isMisc)
                {
                    return new CFilePathsPopulator(sourceFilePath, pathRelativeToProjectFile, GetCCompilerSupportedOutputFileExtension());
                }

                if (GetCppCompilerSupportedFileExtensions().Contains(lowerCompilerExtension) && !isMisc)
                {
                    return new CFilePathsPopulator(sourceFilePath, pathRelativeToProjectFile, GetCppCompilerSupportedOutputFileExtension());
                }

                if (GetLinkerScriptFileExtension().Contains(lowerCompilerExtension))
                {
                    return new LinkerFilePathsPopulator(sourceFilePath, pathRelativeToProjectFile, GetLinkerSupportedOutputFileExtension());
                }

                if (IsFileTypeHandledByPreprocessingAssembler(compilerExtension) && !isMisc)
                {
                    return new PreprocessingAssemblerFilePathsPopulator(
                        sourceFilePath,
                        pathRelativeToProjectFile,
                        GetPreprocessingAssemblerSupportedOutputFileExtension());
                }

                if (IsFileTypeHandledByAssembler(compilerExtension) && !isMisc)
                {
                    return new AssemblerFilePathsPopulator(
                        sourceFilePath,
                        pathRelativeToProjectFile,
                        GetAssemblerSupportedOutputFileExtension());
                }
            }

            // No match, or a null extension, returns null and the item is ignored.
            return null;
        }

        /// <summary>
        /// Each folder becomes ".." plus its name, adjusted and space-escaped, as a subdirectory
        /// entry; "src\drivers" becomes "..\src\drivers" before adjustment, matching the makefile's
        /// place one level down.
        /// </summary>
        private void PopulateFolderPaths()
        {
            if (_taskInfo.FolderList != null)
            {
                foreach (ITaskItem folder in _taskInfo.FolderList)
                {
                    string name = folder.ToString();
                    string correctPath = Path.Combine("..", name);
                    MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref correctPath);
                    _substitutableProperties.AddSubDirectory(correctPath);
                }
            }
        }

        /// <summary>
        /// Gets the parent folder.
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <param name="srcFolder">Source Folder</param>        
        public static void GetParentFolderAndFileNameWithoutExtn(string filePath, out string srcFolder, out string fileNameWithoutExtension)
        {
            // Path.GetDirectoryName gives "" for a bare file name and null for a root path.
            srcFolder = Path.GetDirectoryName(filePath);
            fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Checks if is C++ compiler supported file
        /// </summary>
        /// <param name="fileName">File Name</param>
        /// <returns>Returns true if file type is supported by C++ compiler tool</returns>
        private bool IsCppCompilerSupportedFile(string fileName)
        {
            // A null or empty name is never treated as C++.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            string extention = Path.GetExtension(fileName);
            IEnumerable<string> cCompilerSupportedFileExtensions = GetCCompilerSupportedFileExtensions();
            IEnumerable<string> cppCompilerSupportedFileExtensions = GetCppCompilerSupportedFileExtensions();
            IEnumerable<string> cCompilerSupportedFileExtensionsForthisProject =
                GetCCompilerSupportedFileExtensionsForThisProject(cCompilerSupportedFileExtensions);
            // True only for extensions the C++ compiler claims and the C compiler does not, after
            // ".*" expansion: with C [".c"] and C++ [".cpp"], "a.cpp" is C++ and "a.c" is not.
            return
                GetCppCompilerSupportedFileExtensionsForThisProject(cCompilerSupportedFileExtensionsForthisProject, cppCompilerSupportedFileExtensions).Contains
                    (extention);
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Make executable path from the options given at construction; throws
        /// InvalidOperationException when the options object or the path is null.
        /// </summary>
        public string FullPathToBuilder
        {
            get
            {
                if ((_provider != null) && (_provider.FullPathToMakeExecutable != null))
                {
                    return _provider.FullPathToMakeExecutable;
                }

                throw new InvalidOperationException("MakeFileBuilderOptions/FullPathToBuilder is not valid");
            }
        }

        /// <summary>
        /// Shell utility base path from the same options; throws InvalidOperationException when
        /// either is null.
        /// </summary>
        public string ShellUtilsPath
        {
            get
            {
                if ((_provider != null) && (_provider.ShellUtilsBasePath != null))
                {
                    return _provider.ShellUtilsBasePath;
                }
                throw new InvalidOperationException("MakeFileBuilderOptions/ShellUtilsBasePath is not valid");
            }
        }

        #endregion

        #endregion
    }

    #endregion
}
