/*
 * Runs GNU make as an MSBuild tool task for an AVR project, either on a makefile generated from
 * the project or on an external makefile the user supplies. GenerateFullPathToTool puts make's
 * folder, the shell utilities and, for external makefiles, the toolchain base path on the process
 * PATH; for other projects it generates the makefile. It then returns the make path.
 * GenerateCommandLineCommands sets the ToolchainDir and PackRepoDir process variables, which the
 * make child process inherits. It then asks a command line generator for a rebuild, clean, compile
 * or build line, and selected source files are rewritten as object-file make targets. Both
 * overrides return null on failure. A small FileExtension class pairs an extension name with a
 * generator callback.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Internal;
    using global::ObvaFen.Library;
    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.CustomTool;
    using Teltarex.VsIde.AvrStudio.Project.Management.Resources;
    using Teltarex.VsIde.AvrStudio.Project.Serializers;    
    using global::Microsoft.Build.Framework;
    using global::Microsoft.Build.Utilities;
    using global::Microsoft.VisualStudio;
    using global::Microsoft.VisualStudio.Project;
    using global::Microsoft.VisualStudio.Shell;
    using global::Microsoft.VisualStudio.Shell.Interop;
    using EnvDTE80;
    using Teltarex.VsIde.AvrStudio.Utils;
    using AvrStudioServiceImpl;
    using Teltarex.VsIde.AvrStudio.Project.Properties;
    
    
    /// <summary>
    /// Subclasses supply the project data through GetTaskInfo; everything else comes from
    /// properties MSBuild sets and from services reached through ATServiceProvider, with results
    /// passed on to make through process environment variables.
    /// </summary>
    public abstract class AVRMakeTask : ToolTask
    {
        /// <summary>
        /// This property contains the project information
        /// </summary>
        protected abstract AVRTaskInfo GetTaskInfo();

        #region MSBuild parameters

        /// <summary>
        /// External MakeFile Project.
        /// </summary>
        public bool UsesExternalMakeFile { get; set; }

        /// <summary>
        /// External MakeFile Path.
        /// </summary>
        public string ExternalMakeFilePath { get; set; }

        /// <summary>
        /// BuildTarget for External MakeFile.
        /// </summary>
        public string BuildTarget { get; set; }

        /// <summary>
        /// CleanTarget for External MakeFile.
        /// </summary>
        public string CleanTarget { get; set; }

        /// <summary>
        /// Build configuration of the project
        /// </summary>
        public string Configuration { get; set; }

        /// <summary>
        /// Toolchain settigs for the project
        /// </summary>
        public string ToolchainSettings { get; set; }

        /// <summary>
        /// Path of the project
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// Name of the project
        /// </summary>
        public string Project { get; set; }

        /// <summary>
        /// Performs a Clean operation if true
        /// </summary>
        public string Clean { get; set; }

        /// <summary>
        /// Performs a Rebuild operation if true
        /// </summary>
        public string Rebuild { get; set; }

        /// <summary>
        /// Name of the Target Device
        /// </summary>
        public string AvrDevice { get; set; }

        /// <summary>
        /// Raw file list that ConvertfileListToMakeFileTarget rewrites into object-file targets;
        /// each file extension must be followed by whitespace or a double quote for the rewrite to
        /// match.
        /// </summary>
        public string SelectedFiles { get; set; }

        /// <summary>
        /// Parsed with bool.TryParse by ShouldCompile, so only a text such as "true" or "True"
        /// selects a compile; null or any other text does not.
        /// </summary>
        public string Compile { get; set; }

        public string OutputFileName { get; set; }

        public string OutputFileExtension { get; set; }

        public bool GenerateHexFile { get; set; }

        public bool GenerateListFile { get; set; }

        public bool GenerateEepFile { get; set; }
        
        /// <summary>
        /// Passed to the generator only for generated-makefile builds; the external makefile path
        /// always passes false instead.
        /// </summary>
        public bool ForceReCompile { get; set; }

        /// <summary>
        /// Key used for every ToolchainService lookup in this class, together with a flavour name.
        /// </summary>
        public string ToolchainName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the Teltarex Project file on which we are working.
        /// </summary>
        public string ProjectFile { get; set; }

        /// <summary>
        /// Gets or sets the List of Content Items for the project.
        /// </summary>
        public ITaskItem[] ContentList { get; set; }

        /// <summary>
        /// Gets or sets the list of Folder Items for the project.
        /// </summary>
        public ITaskItem[] FolderList { get; set; }

        /// <summary>
        /// Gets or sets the list of miscellaneous Items for the project.
        /// </summary>
        public ITaskItem[] MiscList { get; set; }

        /// <summary>
        /// Gets or sets the list of Items for the project
        /// </summary>
        public ITaskItem[] ProjectReferences { get; set; }

        /// <summary>
        /// Specifies output type, executable or library
        /// </summary>
        public string OutputType { get; set; }

        /// <summary>
        /// Compared with the text of Language.C; any other value, null included, makes
        /// ConvertfileListToMakeFileTarget use the C++ toolchain.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Specifies the toolchain filter.
        /// Native,NativeONLY,CrossPackages and AllPackages
        /// </summary>
        public string ToolchainFlavour { get; set; }

        /// <summary>
        /// Gets the name of the make executable without its extension.
        /// </summary>
        protected override string ToolName
        {
            get
            {
                // Derived from the make path, so a builder at "C:\tools\make.exe" gives "make".
                return Path.GetFileNameWithoutExtension(this.FullPathToMake); 
            }
        }
        #endregion
        
        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        protected AVRMakeTask()
        {   
            // Gives an external makefile the targets "all" and "clean" when none are set;
            // GetCommandLineGenerator applies the same defaults again right before it builds the
            // command line.
            if (this.UsesExternalMakeFile)
            {
                if (string.IsNullOrEmpty(this.BuildTarget))
                {
                    this.BuildTarget = "all";
                }

                if (string.IsNullOrEmpty(this.CleanTarget))
                {
                    this.CleanTarget = "clean";
                }
            }
        }
        #endregion
        
        #region ToolTask Members

        /// <summary>
        /// This method returns the name of the make executable
        /// </summary>
        /// <returns>
        /// Absolute path to the make executable
        /// </returns>
        protected sealed override string GenerateFullPathToTool()
        {
            try
            {
                // Both folders are added to PATH so that make, and the shell tools it calls, can
                // be found by the process ToolTask starts, which inherits this environment.
                UpdateEnvironmentPathVariable(true, Path.GetDirectoryName(this.FullPathToMake));
                UpdateEnvironmentPathVariable(true, this.ShellUtilsPath);
                Log.LogMessageFromText(string.Format("Shell Utils Path {0}", this.ShellUtilsPath), MessageImportance.High);
                // Only generated-makefile projects write a makefile here; an external makefile
                // just needs the toolchain binaries to be reachable on PATH.
                if (this.UsesExternalMakeFile == false)
                {
                    this.GenerateMakeFile();
                }
                else
                {
                    // External make file also requires the dll's to be into the system path. 
                    var toolchain = global::ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(this.ToolchainName);
                    // There is no Native fallback here, unlike SetToolchainDirectoryPath, so an
                    // unknown flavour throws and ends in the catch below.
                    string toolpath = toolchain.Find(ToolchainFlavour).BasePath;
                    UpdateEnvironmentPathVariable(true, toolpath);
                    global::ObvaFen.Internal.Logger.LogInfo(string.Format("The Toolchain ath '{0}' for the current package '{1}' has been added to the Process level Environment Variable.", toolpath, this.ToolchainFlavour));
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into the logged error with the project as the file name,
                // and the null that follows makes the task report failure.
                Log.LogError("Failed to generate the MakeFile.", string.Empty, string.Empty, this.Project, 0, 0, 0, 0, ex.Message);
                return null; // Null abort the Build. Byzantium Fault Behavior.
            }

            return this.FullPathToMake;
        }

        /// <summary>
        /// Adds the given path to, or removes it from, the process PATH environment variable.
        /// </summary>
        private void UpdateEnvironmentPathVariable(bool append, string path)
        {
            // Every call in this class passes true, so paths are only ever added.
            if (append)
            {
                AvrEnvironmentVariableUtil.SetPathVariable(path);
            }
            else
            {
                AvrEnvironmentVariableUtil.RemoveFromEnvironmentPathVariable(path);
            }
        }

        /// <summary>
        /// Gets the working directory that the makefile should be invoked.
        /// </summary>
        /// <returns>Working directory</returns>
        protected sealed override string GetWorkingDirectory()
        {
            string path;
            // An external makefile runs in its own folder. For example, a relative "sub\Makefile"
            // with Directory "C:\proj" gives "C:\proj\sub", while a bare "Makefile" gives an empty
            // folder name and so "C:\proj".
            if (this.UsesExternalMakeFile)
            {
                if (string.IsNullOrEmpty(this.ExternalMakeFilePath))
                {
                    // GetCommandLineGenerator throws for the same empty path, so the build still
                    // fails there.
                    return null;
                }

                if (Path.IsPathRooted(this.ExternalMakeFilePath))
                {
                    return Path.GetDirectoryName(this.ExternalMakeFilePath);
                }

                string externalMakeDir = Path.GetDirectoryName(this.ExternalMakeFilePath);
                // A null folder name here falls through to the configuration folder used for
                // generated makefiles.
                if (externalMakeDir != null)
                {
                    return Path.Combine(this.Directory, externalMakeDir);
                }
            }

            // Generated makefiles live in a per-configuration folder, for example "C:\proj" and
            // "Debug" give "C:\proj\Debug", which is created so make can start in it.
            path = Path.Combine(this.Directory, this.Configuration);
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// This method generates the command line commands for make executuable
        /// </summary>
        /// <returns>
        /// The commands to be passed to the make executable
        /// </returns>
        protected override string GenerateCommandLineCommands()
        {
            try
            {
                // With a null task info neither environment variable is set, but the command line
                // is still produced.
                var taskInfo = this.GetTaskInfo();
                if (taskInfo != null)
                {
                    this.SetToolchainDirectoryPath(taskInfo.ToolchainFlavour);
                    this.SetPackRepoPath();
                }

                // Precedence is rebuild, then clean, then compile, then plain build; if Rebuild
                // and Clean are both "true", only the rebuild line is returned.
                if (ShouldRebuild)
                {
                    return GetRebuildCommandLine();
                }
                else if (ShouldClean)
                {
                    return GetCleanCommandLine();
                }
                else if (ShouldCompile)
                {
                    return GetCompileCommandLine();
                }
                else
                {
                    return GetBuildCommandLine();
                }
            }
            catch (NotSupportedException ex)
            {
                // Unsupported operations go to the status service with code 40000 rather than to
                // the MSBuild log.
                IStatus report = new Status(40000, StatusSeverity.Error, ex.Message);
                ATServiceProvider.StatusService.ReportStatus(report);
            }
            catch (ArgumentException ex)
            {
                // Only messages from GetCommandLineGenerator's external makefile checks are
                // logged; any other ArgumentException reaches the null return without a log entry.
                if (ex.Message.Contains("Invalid external Makefile"))
                {
                    Log.LogError("Invalid external Makefile.", string.Empty, string.Empty, this.Project, 0, 0, 0, 0, ex.Message);
                }
            }
            catch (FileNotFoundException ex)
            {
                Log.LogError("Invalid Entry File.", string.Empty, string.Empty, this.Project, 0, 0, 0, 0, ex.Message);
            }
            catch (Exception ex)
            {             
                Log.LogError(ex.Message);
            }
            return null; // Null abort the Build. Byzantium Fault Behavior.   
        }

        /// <summary>
        /// Gets the command line for a build
        /// </summary>
        private string GetBuildCommandLine()
        {
            // Each of these helpers builds a new generator, so the external makefile checks run
            // again on every call.
            return this.GetCommandLineGenerator().GetBuildCommandLine();
        }

        /// <summary>
        /// Gets the command line for a clean
        /// </summary>
        private string GetCleanCommandLine()
        {
            return this.GetCommandLineGenerator().GetCleanCommandLine();
        }

        private string GetCompileCommandLine()
        {
            return this.GetCommandLineGenerator().GetCompileCommandLine();
        }

        /// <summary>
        /// Gets the command line for a rebuild
        /// </summary>
        private string GetRebuildCommandLine()
        {
            return this.GetCommandLineGenerator().GetRebuildCommandLine();
        }
        #endregion
        
        /// <summary>
        /// Gets the name of the make utility (include the path).
        /// </summary>
        protected string FullPathToMake
        {
            get
            {
                // Single source of the make path, used for ToolName, for the PATH update and as
                // the returned tool path.
                return ATServiceProvider.MakeBuilderService.FullPathToBuilder;
            }
        }

        protected string ShellUtilsPath
        {
            get
            {
                return ATServiceProvider.MakeBuilderService.ShellUtilsPath;
            }
        }

        /// <summary>
        /// Gives the same path as FullPathToMake.
        /// </summary>
        protected string GetCustomToolPath()
        {
            return this.FullPathToMake;
        }
              
        private void SetPackRepoPath()
        {
            // Without a pack service or repository manager the PackRepoDir variable keeps whatever
            // value it already had.
            if (ATServiceProvider.PackService == null || ATServiceProvider.PackService.PackRepoManager == null)
            {
                return;
            }
            
            // Forward slashes become backslashes, for example "C:/packs/repo" becomes
            // "C:\packs\repo".
            string directory = ATServiceProvider.PackService.PackRepoManager.DefaultRepoPath.Replace("/", "\\");
            Environment.SetEnvironmentVariable(ProjectPropertyNames.PackRepoDir, directory, EnvironmentVariableTarget.Process);
        }
        
        private void SetToolchainDirectoryPath(string flavourName)
        {
            String toolchainPath = String.Empty;
            try
            {
                // Only InvalidOperationException triggers the fallback; other failures reach the
                // catch blocks of GenerateCommandLineCommands.
                toolchainPath = global::ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(this.ToolchainName).Find(flavourName).BasePath;
            }
            catch (InvalidOperationException)
            {
                // Falls back to the "Native" flavour and tells the user in a message box, so the
                // build goes on with that toolchain.
                toolchainPath = global::ObvaFen.Services.ATServiceProvider.ToolchainService.GetPackagesManager(this.ToolchainName).Find("Native").BasePath;
                MessageBox.Show(String.Format("The Toolchain flavor \"{0}\" doesn't exist, Hence setting default flavor to Native.", flavourName),
                    global::ObvaFen.Services.ATServiceProvider.StudioInfoService.DisplayName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // Set at process level so make and the generated makefile can read it.
            Environment.SetEnvironmentVariable(ProjectPropertyNames.ToolchainDir, toolchainPath, EnvironmentVariableTarget.Process);
        }
        
        /// <summary>
        /// Generates a make file.
        /// </summary>
        protected virtual void GenerateMakeFile()
        {
            // The NullReferenceExceptions thrown here are caught by GenerateFullPathToTool, which
            // logs them and returns null.
            var toolchainService = ATServiceProvider.ToolchainService;
            if (toolchainService == null)
            {
                throw new NullReferenceException("Unable to get the toolchain provider when trying to invoke make file generation as part of build process");
            }

            var taskInfo = this.GetTaskInfo();
            // Reads taskInfo.ToolchainFlavour directly, so this path needs GetTaskInfo to return a
            // value.
            var toolchain = toolchainService.GetToolchain(this.ToolchainName, taskInfo.ToolchainFlavour);
            if (toolchain == null)
            {
                throw new NullReferenceException(string.Format("Failed to get the Toolchain with the specified name {0}. Please check if the corresponding toolchain is installed.", this.ToolchainName));
            }

            IMakeFileBuilderService makeBuilder = ATServiceProvider.MakeBuilderService;
            // With no make builder service no makefile is written and no error is raised.
            if (makeBuilder != null)
            {
                try
                {
                    makeBuilder.GenerateMakeFile(toolchain, taskInfo);
                }
                catch (MakeFileGenFailureException ex)
                {
                    // The inner message is logged here; the rethrow reaches
                    // GenerateFullPathToTool, which logs a second error and returns null.
                    this.Log.LogError("MakeFileGenFailureException captured - " + ex.InnerException.Message);
                    throw;
                }
            }
        }

        #region  Getting Concurrent Builds Settings From DTE
        /// <summary>
        /// Returns null whenever the service provider, the settings manager or the store request
        /// fails.
        /// </summary>
        private static IVsSettingsStore GetSettingsStore()
        {
            System.IServiceProvider serviceProvider = global::ObvaFen.Services.ATServiceProvider.GetServiceProvider();
            if (serviceProvider == null)
            {
                return null;
            }

            IVsSettingsManager settingsManager = serviceProvider.GetService(typeof(SVsSettingsManager)) as IVsSettingsManager;
            if (settingsManager == null)
            {
                return null;
            }

            // Get a read-only settings store for the user settings
            IVsSettingsStore store = null;
            // Opens the user-scope settings read-only; a result other than S_OK yields null.
            var v = settingsManager.GetReadOnlySettingsStore(
                (uint)__VsSettingsScope.SettingsScope_UserSettings,
                out store);

            if (v != VSConstants.S_OK)
            {
                return null;
            }

            return store;
        }
        
        protected virtual IBuildCommandLineGenerator GetCustomBuildCommandLineGenerator()
        {
            // Parallel options are added only for non-rebuild builds. With parallel builds on,
            // MaxConcurrentBuilds 4 and output sync on, the target text becomes "all --jobs 4
            // --output-sync"; if the count cannot be read, it is "--jobs" with no number.
            string targetMakefile = "all"; 
            if (!this.ShouldRebuild)
            {
                EnvDTE.DTE dte = Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
                if (dte != null && ShouldRunConcurrentBuild(dte))
                {
                    targetMakefile += " --jobs";
                    int numberOfConcurentBuild;
                    if (TryGetMaxConcurrentBuilds(out numberOfConcurentBuild))
                    {
                        targetMakefile += " " + numberOfConcurentBuild;
                    }

                    if (ShouldDoOuputSynchronization(dte))
                    {
                        targetMakefile += " --output-sync";
                    }
                }
            }

            string makeFileTargets = this.ConvertfileListToMakeFileTarget(this.SelectedFiles);
            // Working directory, makefile name and clean target are left empty for the generated
            // makefile, and ForceReCompile is passed through.
            return new global::ObvaFen.Library.Build.MakeFileCommandLineGenerator(string.Empty, string.Empty, targetMakefile, string.Empty, makeFileTargets, this.ForceReCompile);
        }

        private static bool TryGetMaxConcurrentBuilds(out int concurrentBuilds)
        {
            // Reads General/MaxConcurrentBuilds from the user settings store; true only when the
            // read returns S_OK.
            int result = GetSettingsStore().GetInt("General", "MaxConcurrentBuilds", out concurrentBuilds);
            if (result == VSConstants.S_OK)
            {
                return true;
            }

            return false;
        }
        
        private static bool ShouldRunConcurrentBuild(EnvDTE.DTE dte)
        {
            // Enable parallel execution of build commands
            // Default to false
            bool enableParallelBuild = false;
            // Reads the GNU make builder option from DTE; any value that is not a bool leaves the
            // result false.
            object value = dte.get_Properties("Builder", "GNU make").Item("MakeParallelExecutionOfBuild").Value;
            if (value is bool)
            {
                enableParallelBuild = (bool)value;
            }

            return enableParallelBuild;
        }

        private static bool ShouldDoOuputSynchronization(EnvDTE.DTE dte)
        {
            // <MakeOutputSync>false</MakeOutputSync>
            bool enableOuputSync = false;
            // Same lookup for the output synchronisation option, again false unless the value is a
            // bool.
            object value = dte.get_Properties("Builder", "GNU make").Item("MakeOutputSync").Value;
            if (value is bool)
            {
                enableOuputSync = (bool)value;
            }

            return enableOuputSync;
        }
        #endregion

        /// <summary>
        /// Chooses the external makefile generator after checking that the file exists, otherwise
        /// the generated-makefile generator; each failed check throws an ArgumentException whose
        /// message starts with "Invalid external Makefile", which GenerateCommandLineCommands looks
        /// for.
        /// </summary>
        private IBuildCommandLineGenerator GetCommandLineGenerator()
        {
            // Don't generate the Makefile and directly build the Makefile instead: (Excplcitly forcing Build)
            // by passing the makfile path to the external Make FileCommandLineGenerator using GNU Make utility. 
            if (this.UsesExternalMakeFile)
            {
                if (string.IsNullOrEmpty(this.ExternalMakeFilePath))
                {
                    throw new ArgumentException("Invalid external Makefile. Value cannot be null");
                }

                // A rooted path is checked as given; a relative one is resolved against Directory,
                // for example "build\Makefile" with "C:\proj" becomes "C:\proj\build\Makefile".
                if (Path.IsPathRooted(ExternalMakeFilePath))
                {
                    if (!File.Exists(this.ExternalMakeFilePath))
                    {
                        throw new ArgumentException(string.Format("Invalid external Makefile. The MakeFile path \"{0}\" has Invalid character or file not found.", this.ExternalMakeFilePath));
                    }
                }
                else
                {
                    string externalPath = Path.GetDirectoryName(this.ExternalMakeFilePath);
                    string absoluteMakePath = Path.Combine(this.Directory, externalPath, Path.GetFileName(this.ExternalMakeFilePath));
                    if (!File.Exists(absoluteMakePath))
                    {
                        throw new ArgumentException(string.Format("Invalid external Makefile. The MakeFile path \"{0}\" has Invalid character or file not found.", absoluteMakePath));
                    }
                }

                if (string.IsNullOrEmpty(BuildTarget))
                {
                    BuildTarget = "all";
                }

                if (string.IsNullOrEmpty(CleanTarget))
                {
                    CleanTarget = "clean";
                }
                
                string makeFileTargets = this.ConvertfileListToMakeFileTarget(this.SelectedFiles);
                // The generator gets the working directory and only the makefile's file name,
                // since make runs inside that folder; forced recompilation is always off here.
                return new global::ObvaFen.Library.Build.MakeFileCommandLineGenerator(this.GetWorkingDirectory(), Path.GetFileName(this.ExternalMakeFilePath), BuildTarget, CleanTarget, makeFileTargets, false);         
            }

            return this.GetCustomBuildCommandLineGenerator();
        }

        /// <summary>
        /// Turns source file paths into object-file targets using the extensions the toolchain
        /// reports, and uses forward slashes so make accepts them; an empty or null list gives an
        /// empty string without any toolchain lookup.
        /// </summary>
        private string ConvertfileListToMakeFileTarget(string filelist)
        {
            if (!string.IsNullOrEmpty(filelist))
            {
                var toolchainService = ATServiceProvider.ToolchainService;
                if (toolchainService == null)
                {
                    throw new NullReferenceException("Unable to get the toolchain provider when trying to invoke make file generation as part of build process");
                }

                // Like GenerateMakeFile, this reads taskInfo.ToolchainFlavour without a null
                // check.
                var taskInfo = this.GetTaskInfo();
                
                // Converting extensions to object file extensions
                string objExtension = String.Empty;
                var sourceExtension = new List<string>();

                // C projects take the object extension from the C compiler; the C++ branch below
                // takes it from the C++ compiler and also collects C and C++ source extensions.
                if (this.Language == global::ObvaFen.Extensibility.Toolchain.Language.C.ToString())
                {
                    var toolchain = toolchainService.GetCCompilerToolchain(this.ToolchainName, taskInfo.ToolchainFlavour);
                    if (toolchain != null)
                    {
                        if (toolchain.Compiler != null &&
                            toolchain.Compiler.SupportedOutputFileExtension != null)
                        {
                            objExtension = toolchain.Compiler.SupportedOutputFileExtension;
                        }

                        if (toolchain.Assembler != null &&
                            toolchain.Assembler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.Assembler.SupportedInputFileExtensions);
                        }

                        if (toolchain.PreprocessingAssembler != null &&
                            toolchain.PreprocessingAssembler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.PreprocessingAssembler.SupportedInputFileExtensions);
                        }

                        if (toolchain.Compiler != null &&
                            toolchain.Compiler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.Compiler.SupportedInputFileExtensions);
                        }
                    }
                }
                else
                {
                    var toolchain = toolchainService.GetCppCompilerToolchain(this.ToolchainName, taskInfo.ToolchainFlavour);
                    if (toolchain != null)
                    {
                        // for cpp 
                        if (toolchain.CppCompiler != null &&
                           toolchain.CppCompiler.SupportedOutputFileExtension != null)
                        {
                            objExtension = toolchain.CppCompiler.SupportedOutputFileExtension;
                        }

                        if (toolchain.Assembler != null &&
                            toolchain.Assembler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.Assembler.SupportedInputFileExtensions);
                        }

                        if (toolchain.PreprocessingAssembler != null &&
                            toolchain.PreprocessingAssembler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.PreprocessingAssembler.SupportedInputFileExtensions);
                        }

                        if (toolchain.CCompiler != null &&
                            toolchain.CCompiler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.CCompiler.SupportedInputFileExtensions);
                        }

                        if (toolchain.CppCompiler != null &&
                            toolchain.CppCompiler.SupportedInputFileExtensions != null)
                        {
                            sourceExtension.AddRange(toolchain.CppCompiler.SupportedInputFileExtensions);
                        }
                    }
                }

                // When the toolchain gives no object extension, the default from the resources is
                // used.
                if (string.IsNullOrEmpty(objExtension))
                {
                    objExtension = Resource.DefaultOutputFileExtension;
                }

                if (sourceExtension.Any())
                {
                    // Leading dots are stripped and the extensions joined, for example ".c" and
                    // ".S" give "c|S".
                    string temp = string.Join("|", sourceExtension.Select<string, string>(x =>
                        {
                            return x.Substring(1);
                        }));
                    
                    // The pattern matches a dot, one listed extension and one whitespace or quote
                    // character. With ".o" as object extension, "\"src\\main.c\" " becomes
                    // "\"src\\main.o\" ", then "\"src/main.o\" "; the matched terminator, space or
                    // quote, is always replaced by a double quote.
                    string rge = string.Format("\\.({0})[\\s\\\"]", temp);
                    return Regex.Replace(filelist, rge, (objExtension + "\""), RegexOptions.IgnoreCase).Replace('\\', '/');
                }

                // An error is logged but the build is not stopped; the rewrite below still runs.
                base.Log.LogError("Tool chain failed to provide the input file extensions.", new object[] { string.Empty, string.Empty, this.Project, 0, 0, 0, 0, });

                // Trying to convert to default known extensions to avoid build breaks.
                return Regex.Replace(filelist, "\\.([cC]|[sS]|[xX])[pP]?[pP]?[\\s\\\"]", (objExtension + "\"")).Replace('\\', '/');
            }

            return string.Empty;
        }

        /// <summary>
        /// True only when Rebuild parses as boolean true; null, empty or text like "yes" gives
        /// false.
        /// </summary>
        protected bool ShouldRebuild
        {
            get
            {
                bool result;
                bool buildSucceeded;
                bool hasValue = bool.TryParse(this.Rebuild, out result);
                buildSucceeded = hasValue && result;
                return buildSucceeded;
            }
        }

        /// <summary>
        /// Same rule for Clean.
        /// </summary>
        protected bool ShouldClean
        {
            get
            {
                bool result;
                bool cleanSucceeded;
                bool hasValue = bool.TryParse(this.Clean, out result);
                cleanSucceeded = hasValue && result;
                return cleanSucceeded;
            }
        }

        /// <summary>
        /// Same rule for Compile.
        /// </summary>
        protected bool ShouldCompile
        {
            get
            {
                bool result;
                bool compileSucceeded;
                bool hasValue = bool.TryParse(this.Compile, out result);
                compileSucceeded = hasValue && result;
                return compileSucceeded;
            }
        }

         #region ATMake tasks methods
        /// <summary>
        /// Public entry points to the protected overrides; GetToolPath has the same side effects as
        /// the override, which include PATH changes and makefile generation.
        /// </summary>
        public string GetCommandLine()
        {
            return this.GenerateCommandLineCommands();
        }

        public string GetToolPath()
        {
            return this.GenerateFullPathToTool();
        }
        #endregion
    }


    /// <summary>
    /// This is the file extension class. Used to generate the output 
    /// filetypes for the AVr Programming and also to generate the 
    /// custom tool file.
    /// </summary>
    public class FileExtension
    {
        /// <summary>
        /// Name and callback can only be set here, so an instance never changes after construction.
        /// </summary>
        public FileExtension(string name, Generate generate)
        {
            Name = name;
            GenerateCallBack = generate;
        }

        public string Name
        {
            get;
            private set;
        }

        public Generate GenerateCallBack
        {
            get;
            private set;
        }

        /// <summary>
        /// Callback signature: the input file path, its content, a default namespace and a progress
        /// sink in, generated text out.
        /// </summary>
        public delegate string Generate(string inputFilePath, string inputFileContent, string defaultNamespace, IVsGeneratorProgress pGenerateProgress);
    }

}
