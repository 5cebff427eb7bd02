using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Properties
{
    /// <summary>
    /// Property names used to get information from the project file
    /// </summary>
    public static class ProjectPropertyNames
	{
		/// <summary>
		/// element for avrdevicetool specific properties
		/// </summary>
		public const string ToolchainSettings = "ToolchainSettings";


		/// <summary>
		/// Key used to look up the selected device in the project file.
		/// </summary>
		public const string AvrDevice = "avrdevice";

        public const string OutputFileName = "OutputFileName";
        
        public const string OutputFileExtension = "OutputFileExtension";

        public const string OutputType = "OutputType";

        public const string OutputDirectory = "OutputDirectory";

        /// <summary>
        /// Holds the solution directory under the MSBuild name SolutionDir.
        /// </summary>
        public const string SolutionDirectory = "SolutionDir";

        public const string Language = "Language";

        public const string SoftwareModel = "SoftwareModel";

        public const string AvrTool = "avrtool";

        public const string AvrToolInterface = "avrtoolinterface";

        public const string AvrGccProjectExtensions = "AvrGccProjectExtensions";

        /// <summary>
        /// Selects an external makefile build; BuildTarget and CleanTarget name the make targets
        /// used with it.
        /// </summary>
        public const string UsesExternalMakeFile = "UsesExternalMakeFile";

        public const string ExternalMakeFilePath = "ExternalMakeFilePath";

        public const string BuildTarget = "BuildTarget";

        public const string CleanTarget = "CleanTarget";

		/// <summary>
		/// The key for reading and setting the Pre-Build command
		/// </summary>
		public const string PreBuildEventCommand = "PreBuildEvent";

		/// <summary>
		/// The key for reading and setting the Post-Build command
		/// </summary>
		public const string PostBuildEventCommand = "PostBuildEvent";

        public const string AvrDeviceSeries = "avrdeviceseries";

        public const string AvrGccMemorySettings = "MemorySettings";

        public const string GenerateHexFile = "GenerateHexFile";

        public const string GenerateListFile = "GenerateListFile";

        public const string GenerateEepFile = "GenerateEepFile";

        public const string GenerateMapFile = "GenerateMapFile";

        public const string Executable = "Executable";

        public const string ProjectVersion = "ProjectVersion";

        public const string AsfFrameworkConfig = "AsfFrameworkConfig";

        public const string ToolchainName = "ToolchainName";

        public const string OutputFile = "OutputFile";

        public const string ToolchainFlavour = "ToolchainFlavour";

		public const string UseGlobalToolchain = "UseGlobalToolchain";

        /// <summary>
        /// Unlike the other keys these are static and writable fields, not constants, so they
        /// cannot be used as attribute arguments or switch labels and can be reassigned at run
        /// time.
        /// </summary>
        public static string GlobalToolchainPath = "GlobalToolchainPath";

        public static string ToolchainDirPath = "ToolchainDirPath";

        public static string ToolchainDir = "ToolchainDir";

        public static string PackRepoDir = "PackRepoDir";

        public static string DevPackDir = "DevPackDir";

        public static string MakeDirPath = "MakeDirPath";

		/// <summary>
		/// Name is lower camel case; lookups must use the exact case.
		/// </summary>
		public const string PreserveEEPROM = "preserveEEPROM";

		public const string UseGdb = "UseGdb";

		/// <summary>
		/// Use a custom path for Gdb
		/// </summary>
		public const string UseGdbCustomPath = "UseGdbCustomPath";

		/// <summary>
		/// Custom path to an external Gdb
		/// </summary>
		public const string GdbCustomPath = "GdbCustomPath";

		/// <summary>
		/// Xtra Path to prepend to Environment
		/// </summary>
		public const string xtraPath = "GdbXPath";

		/// <summary>
		/// Xtra Environment Variable
		/// </summary>
		public const string xtraEnv = "GdbXEnv";

		public const string GdbStartupCommand = "GdbStartupCommand";

		public const string KeepTimersRunning = "KeepTimersRunning";

		public const string OverrideVtor = "OverrideVtor";

		public const string OverrideVtorValue = "OverrideVtorValue";

		public const string BootSegment = "BootSegment";

		public const string ResetRule = "ResetRule";

		/// <summary>
		/// All lower case, unlike its neighbours; the string must stay as written to match existing
		/// project files.
		/// </summary>
		public const string Eraseonlaunchrule = "eraseonlaunchrule";

        public const string CacheFlash = "CacheFlash";

		public const string UncachedRange = "UncachedRange";

		public const string StimuliFile = "StimuliFile";

		public const string RamSnippetAddress = "RamSnippetAddress";

		public const string ProgFlashFromRam = "ProgFlashFromRam";

		public const string MemoryRangesFile = "MemoryRangesFile";

		/// <summary>
		/// comma separated string of module names for selecting additional debugging modules
		/// </summary>
		public const string AdditionalModules = "AdditionalModules";

		/// <summary>
		/// Static field whose name differs from its value "Importer".
		/// </summary>
		public static string AvrProjectType = "Importer";
	}
}
