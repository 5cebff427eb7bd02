/*
 * MSBuild tool task that runs the AVR assembler, the rm.exe clean tool, or an external make
 * program for an assembler project. MSBuild fills the public string and bool properties.
 * GenerateFullPathToTool and ToolName choose the executable, GetWorkingDirectory chooses where it
 * runs, and GenerateCommandLineCommands validates the toolchain and device before producing
 * arguments. Argument generation goes to a MakeFileCommandLineGenerator when UsesExternalMakeFile
 * is set and to an AssemblerBuildCommandLineGenerator otherwise, with rebuild checked first, then
 * clean, compile and plain build. The toolchain directory is published as a process environment
 * variable before arguments are built.
 */
using Microsoft.Build.Utilities;
using System;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Extensibility.Properties;
using ObvaFen.Services.Device;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Common;
using ObvaFen.Services.Device.Families;
using Microsoft.Build.Framework;
using ObvaFen.Library.Build;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public class RunAssemblerTask : ToolTask
    {
        /// <summary>
        /// Joined to ShellUtilsPath by GetCustomToolPath while cleaning, and paired with the -rf
        /// arguments from the assembler generator.
        /// </summary>
        const string Cleancommand = "rm.exe";
        #region Properties
        // Member Variables
        private IAssemblerToolchain _toolchain;
        #endregion

        #region external makefile msbuild properties

        public bool UsesExternalMakeFile { get; set; }

        public string ExternalMakeFilePath { get; set; }

        public string BuildTarget { get; set; }

        public string CleanTarget { get; set; }
        #endregion

        #region Extra MSBuild properties

        public string Configuration{ get; set; }

        /// <summary>
        /// Passed as-is, together with AvrDevice, to the toolchain to create assembler options and
        /// to list custom build activities.
        /// </summary>
        public string ToolchainSettings { get; set; }

        public string Directory { get; set; }

        public string Project { get; set; }

        /// <summary>
        /// Clean, Rebuild and Compile arrive as strings and are read through ShouldClean,
        /// ShouldRebuild and ShouldCompile.
        /// </summary>
        public string Clean { get; set; }

        public string Rebuild { get; set; }

        public string AvrDevice { get; set; }

        public string SelectedFiles { get; set; }

        public string Compile { get; set; }

        public string OutputFileName { get; set; }

        public string OutputFileExtension { get; set; }

        public bool GenerateHexFile { get; set; }

        public bool GenerateMapFile { get; set; }

        public bool GenerateListFile { get; set; }

        public bool GenerateEepFile { get; set; }

        public bool ForceReCompile { get; set; }

        public string ToolchainName { get; set; }

        public string ToolchainFlavour { get; set; }

        public string OutputType { get; set; }

        public string Language { get; set; }

        public string EntryFile { get; set; }

        #endregion

        /// <summary>
        /// Mirrors the executable choice: the make program for external makefiles, otherwise the
        /// assembler path, which requires Toolchain to be non-null.
        /// </summary>
        protected override string ToolName
        {
            get
            {
                if (UsesExternalMakeFile)
                {
                    return FullPathToMake;
                }

                return GetToolChainPath();
            }
        }


        #region internal properties
        /// <summary>
        /// Looked up by ToolchainName and ToolchainFlavour on first access. When the service is
        /// missing or the lookup yields null, the field stays null and the lookup is retried on the
        /// next access.
        /// </summary>
        public IAssemblerToolchain Toolchain
        {
            get
            {
                if (null == _toolchain)
                {
                    var toolchainService = ATServiceProvider.ToolchainService;

                    if (null != toolchainService)
                    {
                        _toolchain = toolchainService.GetAssemblerToolchain(
                            ToolchainName, ToolchainFlavour);
                    }
                }
                return _toolchain;
            }

            internal set
            {
                _toolchain = value;
            }
        }
        #endregion

        #region ToolTask Overriden Methods
        /// <summary>
        /// With an external makefile, a missing path gives null, a rooted path gives its folder,
        /// and a relative path is resolved against Directory; for example, Directory C:\P and
        /// build\Makefile give C:\P\build, and a bare Makefile gives C:\P. Every other case uses
        /// Directory\Configuration, which is created when absent.
        /// </summary>
        protected sealed override string GetWorkingDirectory()
        {
            if (UsesExternalMakeFile)
            {
                if (string.IsNullOrEmpty(ExternalMakeFilePath))
                {
                    return null;
                }

                if (Path.IsPathRooted(ExternalMakeFilePath))
                {
                    return Path.GetDirectoryName(ExternalMakeFilePath);
                }
                else
                {
                    var directoryComponent = Path.GetDirectoryName(ExternalMakeFilePath);
                    if (directoryComponent != null)
                        return Path.Combine(Directory, directoryComponent);
                }
            }

            var workingDirectory = Path.Combine(Directory, Configuration);

            // if Output directory does not exists, create new one
            if (!System.IO.Directory.Exists(workingDirectory))
                System.IO.Directory.CreateDirectory(workingDirectory);

            return workingDirectory;
        }

        /// <summary>
        /// Checks run in order: toolchain present, toolchain directory published, device supported.
        /// Rebuild takes priority over clean, and clean over compile. NotSupportedException becomes
        /// a status warning, while argument and missing-file errors go to the build log; these
        /// three cases return null. The NullReferenceException for a missing toolchain is not among
        /// the caught types, so it reaches the caller.
        /// </summary>
        protected sealed override string GenerateCommandLineCommands()
        {
                try
                {
                    if (null == Toolchain)
                    {
                        throw new NullReferenceException(string.Format("Failed to identity the Assembler Toolchain: {0}. Please verify if the it's installed.", ToolchainName));
                    }
                    SetToolchainDirectoryPath(ToolchainFlavour);
                    if (!Toolchain.GetDeviceSupportInformationProvider().IsSupported(AvrDevice))
                    {
                        throw new NotSupportedException(string.Format("The Toolchain does not support the device: '{0}'", AvrDevice));
                    }
                    if (ShouldRebuild)
                    {
                        return GetRebuildCommandLine();
                    }
                    if (ShouldClean)
                    {
                        return GetCleanCommandLine();
                    }
                    if (ShouldCompile)
                    {
                        return GetCompileCommandLine();
                    }
                    return GetBuildCommandLine();
                }
                catch (NotSupportedException ex)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(40000, StatusSeverity.Warning, ex.Message));
                }
                catch (ArgumentException ex)
                {
                    // GetCommandLineGenerator puts this phrase into its makefile validation
                    // messages, which is how those errors receive the dedicated "Invalid external
                    // Makefile." log entry.
                    if (ex.Message.Contains("Invalid external Makefile"))
                        Log.LogError("Invalid external Makefile.", "", "", Project, 0, 0, 0, 0, ex.Message);
                    else
                        Log.LogErrorFromException(ex);
                }
                catch (FileNotFoundException ex)
                {
                     Log.LogError("Invalid Entry File.", "", "", Project, 0, 0, 0, 0, ex.Message);
                }
            return null;
        }

        /// <summary>
        /// Returns an empty string when the pack service or its repository manager is unavailable.
        /// </summary>
        internal string GetPackRepoPath()
        {
            if (ATServiceProvider.PackService != null && ATServiceProvider.PackService.PackRepoManager!=null)
            {
                return ATServiceProvider.PackService.PackRepoManager.DefaultRepoPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// A flavour the packages manager cannot find raises InvalidOperationException; the method
        /// then falls back to the Native flavour and informs the user. The resolved base path is
        /// stored in the ProjectPropertyNames.ToolchainDir variable for the whole process.
        /// </summary>
        private void SetToolchainDirectoryPath(string flavourName)
        {
            string toolchainPath = string.Empty;
            
            try
            {
                toolchainPath = ATServiceProvider.ToolchainService.GetPackagesManager(this.ToolchainName).Find(flavourName).BasePath;
            }
            catch (InvalidOperationException)
            {
                // If the Flavor does not exist then set it to default flavor i.e. "native"
                toolchainPath = ATServiceProvider.ToolchainService.GetPackagesManager(this.ToolchainName).Find("Native").BasePath;
                MessageBox.Show(String.Format("The Toolchain flavor \"{0}\" doesn't exist, Hence setting default flavor to Native.", flavourName),
                    ATServiceProvider.StudioInfoService.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            Environment.SetEnvironmentVariable(ProjectPropertyNames.ToolchainDir, toolchainPath, EnvironmentVariableTarget.Process);
        }

        protected string GetToolChainPath()
        {
            return Toolchain.Assembler.FullPath;
        }

        /// <summary>
        /// Exposes the protected argument generation inside the assembly; it has the same ordering
        /// and returns null on the same handled errors.
        /// </summary>
        internal string GetGeneratedCommandLine()
        {
            return GenerateCommandLineCommands();
        }

        /// <summary>
        /// Called to find the full path to the underlying tool.
        /// </summary>
        protected sealed override string GenerateFullPathToTool()
        {

            // Adds the make program's folder and the shell utilities folder to PATH so that make
            // and the commands it spawns can be found, and logs the utilities path at high
            // importance.
            if (this.UsesExternalMakeFile)
            {
                UpdateEnvironmentPathVariable(true, Path.GetDirectoryName(FullPathToMake));
                UpdateEnvironmentPathVariable(true, this.ShellUtilsPath);
                Log.LogMessageFromText(string.Format("Shell Utils Path {0}", ShellUtilsPath), MessageImportance.High);

                return GetMakeFileCommand();
            }
            return GetCustomToolPath();

        }
        //
        //The update is done so that make.exe is found in the path if it is outside
        //

        #endregion
        private void UpdateEnvironmentPathVariable(bool Append, string Path)
        {
            if (Append)
            {
                AvrEnvironmentVariableUtil.SetPathVariable(Path);
            }
            else
            {
                AvrEnvironmentVariableUtil.RemoveFromEnvironmentPathVariable(Path);
            }
        }

        private string GetMakeFileCommand()
        {
            return FullPathToMake;
        }
        #region MakeFiles
        /// <summary>
        /// Full path of the make program from the make builder service; it serves as both tool path
        /// and ToolName for external makefiles.
        /// </summary>
        protected string FullPathToMake
        {
            get
            {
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
        #endregion

        /// <summary>
        /// Cleaning runs rm.exe from the shell utilities folder, and any other action runs the
        /// assembler from the toolchain.
        /// </summary>
        private string GetCustomToolPath()
        {
            return ShouldClean ? Path.Combine(ShellUtilsPath, Cleancommand) : GetToolChainPath();
        }
        
        

        #region Helper boolean properties
        /// <summary>
        /// Only strings that bool.TryParse accepts as true, such as True or true, enable the
        /// action; null, empty text or yes all count as false.
        /// </summary>
        protected bool ShouldRebuild
        {
            get
            {
                bool result;
                return bool.TryParse(Rebuild, out result) && result;
            }
        }

        protected bool ShouldClean
        {
            get
            {
                bool result;
                return bool.TryParse(Clean, out result) && result;
            }
        }

        protected bool ShouldCompile
        {
            get
            {
                bool result;
                return bool.TryParse(Compile, out result) && result;
            }
        }
        #endregion

        #region method call throughs
        private string GetBuildCommandLine()
        {
            return GetCommandLineGenerator().GetBuildCommandLine();
        }

        private string GetCleanCommandLine()
        {
            string commandLine = GetCommandLineGenerator().GetCleanCommandLine();
            return commandLine;
        }

        private string GetCompileCommandLine()
        {
            return GetCommandLineGenerator().GetCompileCommandLine();
        }

        private string GetRebuildCommandLine()
        {
            return GetCommandLineGenerator().GetRebuildCommandLine();
        }

        /// <summary>
        /// Validates the makefile location first and throws ArgumentException for an empty path or
        /// a file that does not exist. A relative path is checked against Directory, so Directory
        /// C:\P and mk\Makefile test C:\P\mk\Makefile. The make generator receives the working
        /// directory and the bare file name, along with the targets and selected files.
        /// </summary>
        private IBuildCommandLineGenerator GetCommandLineGenerator()
        {
            if(UsesExternalMakeFile)
            {
                if (string.IsNullOrEmpty(ExternalMakeFilePath))
                {
                    throw new ArgumentException("Invalid external Makefile. Value cannot be null");
                }

                if (Path.IsPathRooted(ExternalMakeFilePath))
                {
                    if(!File.Exists(ExternalMakeFilePath))
                    {
                        throw new ArgumentException(
                            string.Format("Invalid external Makefile. The MakeFile path \"{0}\" has Invalid character or file not found.", ExternalMakeFilePath)); 
                    }
                }
                else
                {
                    var directoryComponent = Path.GetDirectoryName(ExternalMakeFilePath);
                    if (directoryComponent != null)
                    {
                        var makeFilePath = Path.Combine(Directory, directoryComponent, Path.GetFileName(ExternalMakeFilePath));

                        if (!File.Exists(makeFilePath))
                        {
                            throw new ArgumentException(
                                string.Format("Invalid external Makefile. The MakeFile path \"{0}\" has Invalid character or file not found.", makeFilePath));
                        }
                    }
                }
                return new MakeFileCommandLineGenerator(GetWorkingDirectory(), Path.GetFileName(ExternalMakeFilePath), BuildTarget, CleanTarget, SelectedFiles,false);
            }

            // Constructing this generator throws InvalidOperationException if Toolchain is null,
            // which GenerateCommandLineCommands has already ruled out.
            return new AssemblerBuildCommandLineGenerator(this);
        }

        #endregion        
    }

}
