/// <summary>
///  AVR-GCC project property names
/// </summary>
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc
{
    /// <summary>
    /// Every value is a `const string`, so each key is copied into every assembly that references
    /// it when that assembly is built. Changing a value here does not reach callers that were built
    /// earlier, so they keep reading and writing the old key until they are rebuilt.
    /// </summary>
    public static class AvrGcc8ToolchainProjectPropertyNames
    {
        /// <summary>
        /// AVR-GCC c compiler
        /// </summary>
        public const string Compiler = "avrgcc.compiler";
        /// <summary>
        /// AVR-GCC c++ compiler
        /// </summary>
        public const string Cppcompiler = "avrgcccpp.compiler";
        /// <summary>
        /// Add directories to the list in which the preprocessor looks for include files.
        /// </summary>
        public const string IncludePath = "avrgcc.compiler.directories.IncludePaths";
        /// <summary>
        /// Undefine a new macro.
        /// </summary>
        public const string UndefSumbol = "avrgcc.compiler.preprocessor.UndefSymbols";
        /// <summary>
        /// Debugging level (-g)
        /// </summary>
        public const string DebugLevel = "avrgcc.compiler.optimization.DebugLevel";
        /// <summary>
        /// Preprocessor defintion
        /// </summary>
        public const string DefSymbol = "avrgcc.compiler.symbols.DefSymbols";
        /// <summary>
        /// Optimization level (-O)
        /// </summary>
        public const string Optimization = "avrgcc.compiler.optimization.level";
        /// <summary>
        /// Other Flags
        /// </summary>
        public const string Miscellaneous = "avrgcc.compiler.miscellaneous.OtherFlags";
        /// <summary>
        /// Verbose (-v)
        /// </summary>
        public const string Verbose = "avrgcc.compiler.miscellaneous.Verbose";
        /// <summary>
        /// Warnings as errors
        /// </summary>
        public const string WarningsAsErrors = "avrgcc.compiler.warnings.WarningsAsErrors";
        /// <summary>
        /// Change default char to unsigned
        /// </summary>
        public const string ChangeDefaultCharTypeUnsigned = "avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned";
        /// <summary>
        /// Change default bit-field to unsigned
        /// </summary>
        public const string ChangeDefaultBitFieldUnsigned = "avrgcc.compiler.general.ChangeDefaultBitFieldUnsigned";
        /// <summary>
        /// The size of struct is equal sum of size for members
        /// </summary>
        public const string PackStructureMembers = "avrgcc.compiler.optimization.PackStructureMembers";
        /// <summary>
        /// Allocate bytes needed for enum (-fShort-Enums)
        /// </summary>
        public const string AllocateBytesNeededForEnum = "avrgcc.compiler.optimization.AllocateBytesNeededForEnum";
        /// <summary>
        /// -Wall
        /// </summary>
        public const string AllWarnings = "avrgcc.compiler.warnings.AllWarnings";

        /// <summary>
        /// Add directories to the list in which the preprocessor looks for include files.
        /// </summary>
        public const string CppIncludePath = "avrgcccpp.compiler.directories.IncludePaths";
        /// <summary>
        /// Undefine a new macro.
        /// </summary>
        public const string CppUndefSumbol = "avrgcccpp.compiler.preprocessor.UndefSymbols";
        /// <summary>
        /// Debugging level (-g)
        /// </summary>
        public const string CppDebugLevel = "avrgcccpp.compiler.optimization.DebugLevel";
        /// <summary>
        /// Preprocessor defintion
        /// </summary>
        public const string CppDefSymbol = "avrgcccpp.compiler.symbols.DefSymbols";
        /// <summary>
        /// Optimization level (-O)
        /// </summary>
        public const string CppOptimization = "avrgcccpp.compiler.optimization.level";
        /// <summary>
        /// Other Flags
        /// </summary>
        public const string CppMiscellaneous = "avrgcccpp.compiler.miscellaneous.OtherFlags";
        /// <summary>
        /// Verbose (-v)
        /// </summary>
        public const string CppVerbose = "avrgcccpp.compiler.miscellaneous.Verbose";
        /// <summary>
        /// Warnings as errors
        /// </summary>
        public const string CppWarningsAsErrors = "avrgcccpp.compiler.warnings.WarningsAsErrors";
        /// <summary>
        /// Change default char to unsigned
        /// </summary>
        public const string CppChangeDefaultCharTypeUnsigned = "avrgcccpp.compiler.general.ChangeDefaultCharTypeUnsigned";
        /// <summary>
        /// Change default bit-field to unsigned
        /// </summary>
        public const string CppChangeDefaultBitFieldUnsigned = "avrgcccpp.compiler.general.ChangeDefaultBitFieldUnsigned";
        /// <summary>
        /// The size of struct is equal sum of size for members
        /// </summary>
        public const string CppPackStructureMembers = "avrgcccpp.compiler.optimization.PackStructureMembers";
        /// <summary>
        /// Allocate bytes needed for enum (-fShort-Enums)
        /// </summary>
        public const string CppAllocateBytesNeededForEnum = "avrgcccpp.compiler.optimization.AllocateBytesNeededForEnum";
        /// <summary>
        /// -Wall
        /// </summary>
        public const string CppAllWarnings = "avrgcccpp.compiler.warnings.AllWarnings";
		
		//commands
		/// <summary>
        /// Compiler Command
        /// </summary>
        public const string Command = "avrgcc.compiler.Command";
		/// <summary>
        /// Compiler All Options
        /// </summary>
        public const string AllOptions = "avrgcc.compiler.AllOptions";
		
		//c compiler setting catagories name
		/// <summary>
        /// General Settings Group of c compiler
        /// </summary>
        public const string GeneralGroup = "avrgcc.compiler.general";
        /// <summary>
        /// PreProcessor Group Group of c compiler
        /// </summary>
        public const string PreProcessoGrouprGroup = "avrgcc.compiler.preprocessor";
        /// <summary>
        /// Symbol Group of c compiler
        /// </summary>
        public const string SymbolGroup = "avrgcc.compiler.symbols";
        /// <summary>
        /// Directory Group of c compiler
        /// </summary>
        public const string DirectoryGroup = "avrgcc.compiler.directories";
        /// <summary>
        /// Optimization Group of c compiler
        /// </summary>
        public const string OptimizationGroup = "avrgcc.compiler.optimization";
        /// <summary>
        /// Debugging Group of c compiler
        /// </summary>
        public const string DebuggingGroup = "avrgcc.compiler.debugging";
        /// <summary>
        /// Warning Group of c compiler
        /// </summary>
        public const string WarningGroup = "avrgcc.compiler.warnings";
        /// <summary>
        /// Miscellaneous Group of c compiler
        /// </summary>
        public const string MiscellaneousGroup = "avrgcc.compiler.miscellaneous";
		
		//cpp compiler settings
		/// <summary>
        /// Cpp Compiler Command
        /// </summary>
        public const string CppCommand = "avrgcccpp.compiler.Command";
		
		/// <summary>
        /// cpp Compiler All Options
        /// </summary>
        public const string CppAllOptions = "avrgcccpp.compiler.AllOptions";

		//cpp compiler setting catagories name
		/// <summary>
        /// General Settings Group of cpp compiler
        /// </summary>
        public const string CppGeneralGroup = "avrgcccpp.compiler.general";
        /// <summary>
        /// PreProcessor Group Group of cpp compiler
        /// </summary>
        public const string CppPreProcessoGrouprGroup = "avrgcccpp.compiler.preprocessor";
        /// <summary>
        /// Symbol Group of cpp compiler
        /// </summary>
        public const string CppSymbolGroup = "avrgcccpp.compiler.symbols";
        /// <summary>
        /// Directory Group of cpp compiler
        /// </summary>
        public const string CppDirectoryGroup = "avrgcccpp.compiler.directories";
        /// <summary>
        /// Optimization Group of cpp compiler
        /// </summary>
        public const string CppOptimizationGroup = "avrgcccpp.compiler.optimization";
        /// <summary>
        /// Debugging Group of cpp compiler
        /// </summary>
        public const string CppDebuggingGroup = "avrgcccpp.compiler.debugging";
        /// <summary>
        /// Warning Group of cpp compiler
        /// </summary>
        public const string CppWarningGroup = "avrgcccpp.compiler.warnings";
        /// <summary>
        /// Miscellaneous Group of cpp compiler
        /// </summary>
        public const string CppMiscellaneousGroup = "avrgcccpp.compiler.miscellaneous";
		
		/// <summary>
        /// AVR-GCC c linker
        /// </summary>
        public const string Linker = "avrgcc.linker";
        /// <summary>
        /// AVR-GCC cpp linker
        /// </summary>
        public const string CppLinker = "avrgcccpp.linker";
		
		/// <summary>
        /// AVR-GCC libraries
        /// </summary>
        public const string Libraries = "avrgcc.linker.libraries.Libraries";
        /// <summary>
        /// AVR-GCC cpp libraries
        /// </summary>
        public const string CppLibraries = "avrgcccpp.linker.libraries.Libraries";
        /// <summary>
        ///  AVR-GCC libraries search paths
        /// </summary>
        public const string LibrarySearchPaths = "avrgcc.linker.libraries.LibrarySearchPaths";
        /// <summary>
        /// AVR-GCC cpp libraries search paths
        /// </summary>
        public const string CppLibrarySearchPaths = "avrgcccpp.linker.libraries.LibrarySearchPaths";

        /// <summary>
        /// Add directories to the list in which the compiler looks for include files.
        /// </summary>
        public const string CompilerIncludePaths = "avrgcc.compiler.directories.IncludePaths";
		
		/// <summary>
        /// Add directories to the list in which the cpp compiler looks for include files.
        /// </summary>
        public const string CppCompilerIncludePaths = "avrgcccpp.compiler.directories.IncludePaths";
		
        /// <summary>
        /// Add directories to the list in which the assembler looks for include files.
        /// </summary>
        public const string AssemblerIncludePaths = "avrgcc.assembler.general.IncludePaths";

		/// <summary>
        /// Add directories to the list in which the cpp assembler looks for include files.
        /// </summary>
        public const string CppAssemblerIncludePaths = "avrgcccpp.assembler.general.IncludePaths";
		
        /// <summary>
        /// Enable printf support
        /// </summary>
        public const string EnablePrintfSupport = "avrgcc.linker.general.UseVprintfLibrary";
		
		 /// <summary>
        /// Do not use standard start files
        /// </summary>
        public const string DoNotUseStandardFiles = "avrgcc.linker.general.DoNotUseStandardStartFiles";
		
		/// <summary>
        /// Do not use default libraries
        /// </summary>
        public const string DoNotUseDefaultLibraries = "avrgcc.linker.general.DoNotUseDefaultLibraries";
		
		/// <summary>
        /// Do not use standard start files and default libraries
        /// </summary>
        public const string NoStartupOrDefaultLibs = "avrgcc.linker.general.NoStartupOrDefaultLibs";
		 /// <summary>
        /// Omit all symbols from output
        /// </summary>
        public const string OmitAllSymbolInformation = "avrgcc.linker.general.OmitAllSymbolInformation";

		/// <summary>
        /// Create dynamic linking
        /// </summary>
        public const string NoSharedLibraries = "avrgcc.linker.general.NoSharedLibraries";
		/// <summary>
        /// Generate map file
        /// </summary>
        public const string GenerateMapFile = "avrgcc.linker.general.GenerateMAPFile";
		
        /// <summary>
        /// Remove unused sections
        /// </summary>
        public const string GarbageCollectUnusedSections = "avrgcc.linker.optimization.GarbageCollectUnusedSections";
		
        /// <summary>
        /// Put read-only data in writable data section
        /// </summary>
        public const string PutReadOnlyDataInWritableDataSection = "avrgcc.linker.optimization.PutReadOnlyDataInWritableDataSection";
		/// <summary>
        /// Relax branches
        /// </summary>
        public const string RelaxBranches = "avrgcc.linker.optimization.RelaxBranches";
        /// <summary>
        /// Linker Flags
        /// </summary>
        public const string LinkerFlags = "avrgcc.linker.miscellaneous.LinkerFlags";
		
		/// <summary>
        /// Enable printf support
        /// </summary>
        public const string CppEnablePrintfSupport = "avrgcccpp.linker.general.UseVprintfLibrary";
		
		 /// <summary>
        /// Do not use standard start files
        /// </summary>
        public const string CppDoNotUseStandardFiles = "avrgcccpp.linker.general.DoNotUseStandardStartFiles";
		
		/// <summary>
        /// Do not use default libraries
        /// </summary>
        public const string CppDoNotUseDefaultLibraries = "avrgcccpp.linker.general.DoNotUseDefaultLibraries";
		
		/// <summary>
        /// Do not use standard start files and default libraries
        /// </summary>
        public const string CppNoStartupOrDefaultLibs = "avrgcccpp.linker.general.NoStartupOrDefaultLibs";
		 /// <summary>
        /// Omit all symbols from output
        /// </summary>
        public const string CppOmitAllSymbolInformation = "avrgcccpp.linker.general.OmitAllSymbolInformation";

		/// <summary>
        /// Create dynamic linking
        /// </summary>
        public const string CppNoSharedLibraries = "avrgcccpp.linker.general.NoSharedLibraries";
		/// <summary>
        /// Generate map file
        /// </summary>
        public const string CppGenerateMapFile = "avrgcccpp.linker.general.GenerateMAPFile";
		
        /// <summary>
        /// Remove unused sections
        /// </summary>
        public const string CppGarbageCollectUnusedSections = "avrgcccpp.linker.optimization.GarbageCollectUnusedSections";
		
        /// <summary>
        /// Put read-only data in writable data section
        /// </summary>
        public const string CppPutReadOnlyDataInWritableDataSection = "avrgcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
		/// <summary>
        /// Relax branches
        /// </summary>
        public const string CppRelaxBranches = "avrgcccpp.linker.optimization.RelaxBranches";
        /// <summary>
        /// Linker Flags
        /// </summary>
        public const string CppLinkerFlags = "avrgcccpp.linker.miscellaneous.LinkerFlags";
		

        /// <summary>
        /// Initial Stack
        /// </summary>
        public const string InitialStack = "avrgcc.linker.memorysettings.InitialStack";

        /// <summary>
        /// Memory Segment Flash
        /// </summary>
        public const string FlashSegement = "avrgcc.linker.memorysettings.Flash";
        /// <summary>
        /// Memory Segment Sram
        /// </summary>
        public const string SramSegment = "avrgcc.linker.memorysettings.Sram";
        /// <summary>
        /// Memory Segment Eeprom
        /// </summary>
        public const string EepromSegment = "avrgcc.linker.memorysettings.Eeprom";

        /// <summary>
        /// Cpp Initial Stack
        /// </summary>
        public const string CppInitialStack = "avrgcccpp.linker.memorysettings.InitialStack";

        /// <summary>
        /// Cpp Memory Segment Flash
        /// </summary>
        public const string CppFlashSegement = "avrgcccpp.linker.memorysettings.Flash";
        /// <summary>
        /// Cpp Memory Segment Sram
        /// </summary>
        public const string CppSramSegment = "avrgcccpp.linker.memorysettings.Sram";
        /// <summary>
        /// Cpp Memory Segment Eeprom
        /// </summary>
        public const string CppEepromSegment = "avrgcccpp.linker.memorysettings.Eeprom";


        /// <summary>
        /// AVR-GCC assembler
        /// </summary>
        public const string Assembler = "avrgcc.assembler";
		
		/// <summary>
        /// AVR-GCC cpp assembler
        /// </summary>
        public const string CppAssembler = "avrgcccpp.assembler";
		
        /// <summary>
        /// Debugging Level
        /// </summary>
        public const string AssemblerDebugLevel = "avrgcc.assembler.debugging.DebugLevel";
		
		/// <summary>
        /// Cpp Debugging Level
        /// </summary>
        public const string CppAssemblerDebugLevel = "avrgcccpp.assembler.debugging.DebugLevel";
		
        /// <summary>
        /// Assembler Flags
        /// </summary>
        public const string AssemblerFlags = "avrgcc.assembler.general.AssemblerFlags";
		
		/// <summary>
        /// Cpp Assembler Flags
        /// </summary>
        public const string CppAssemblerFlags = "avrgcccpp.assembler.general.AssemblerFlags";
		
        /// <summary>
        /// Announce assembler version
        /// </summary>
        public const string AssemblerAnounceVersion = "avrgcc.assembler.general.AnounceVersion";
		
		/// <summary>
        /// Cpp Announce assembler version
        /// </summary>
        public const string CppAssemblerAnounceVersion = "avrgcccpp.assembler.general.AnounceVersion";
		
		 /// <summary>
        /// AVR-GCC archiver
        /// </summary>
        public const string Archiver = "avrgcc.archiver";
        /// <summary>
        /// AVR-GCC cpp archiver
        /// </summary>
        public const string CppArchiver = "avrgcccpp.archiver";
        /// <summary>
        /// Archiver Flag
        /// </summary>
        public const string ArchiverFlag = "avrgcc.archiver.general.ArchiverFlags";
        /// <summary>
        /// Cpp Archiver Flag
        /// </summary>
        public const string CppArchiverFlag = "avrgcccpp.archiver.general.ArchiverFlags";


        /// <summary>
        /// Name of device to be used when invoking toolchain.
        /// </summary>
        public const string CommonDevice = "avrgcc.common.Device";

        /// <summary>
        /// Common options
        /// </summary>
        public const string CommonOptions = "avrgcc.Common";

        /// <summary>
        /// Catagory of Output Files
        /// </summary>
        public const string OutputFiles = "avrgcc.OutputFiles";
		
		/// <summary>
        /// Generate .hex file
        /// </summary>
        public const string GenerateHex = "avrgcc.common.outputfiles.hex";
		/// <summary>
        /// Generate .lss file
        /// </summary>
        public const string GenerateLSS = "avrgcc.common.outputfiles.lss";
		/// <summary>
        /// Generate .eep file
        /// </summary>
        public const string GenerateEEP = "avrgcc.common.outputfiles.eep";
        /// <summary>
        /// Generate .srec file
        /// </summary>
        public const string GenerateSREC = "avrgcc.common.outputfiles.srec";
        /// <summary>
        /// Create file for user signatures
        /// </summary>
        public const string GenerateUserSignatures = "avrgcc.common.outputfiles.usersignatures";
        /// <summary>
        /// Relax Branches option
        /// </summary>
        public const string mRelax = "avrgcc.common.optimization.RelaxBranches";
        /// <summary>
        /// OVF flag value
        /// </summary>
        public const string ExternalRamMemoryOverflow = "avrgcc.common.ExternalRamMemOvflw";
    }
}
