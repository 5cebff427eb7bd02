namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32
{
    /// <summary>
    /// Property names for AVR 32 GCC
    /// </summary>
    public static class AvrGcc32ToolchainProjectPropertyNames
    {
        /// <summary>
        /// AVR 32 GCC c compiler
        /// </summary>
        public const string Compiler = "avr32gcc.compiler";

        /// <summary>
        /// AVR 32 GCC c++ compiler
        /// </summary>
        public const string CppCompiler = "avr32gcccpp.compiler";
 
	/// <summary>
        /// Add directories to the list in which the preprocessor looks for include files.
        /// </summary>
        public const string IncludePath = "avr32gcc.compiler.directories.IncludePaths";
        /// <summary>
        /// Undefine a new macro.
        /// </summary>
        public const string UndefSymbol = "avr32gcc.compiler.preprocessor.UndefSymbols";
        /// <summary>
        /// Debugging level (-g)
        /// </summary>
        public const string DebugLevel = "avr32gcc.compiler.optimization.DebugLevel";
        /// <summary>
        /// Preprocessor defintion
        /// </summary>
        public const string DefSymbol = "avr32gcc.compiler.symbols.DefSymbols";
        /// <summary>
        /// Optimization level (-O)
        /// </summary>
        public const string Optimization = "avr32gcc.compiler.optimization.level";
        /// <summary>
        /// Other Flags
        /// </summary>
        public const string Miscellaneous = "avr32gcc.compiler.miscellaneous.OtherFlags";
        /// <summary>
        /// Warnings as errors
        /// </summary>
        public const string WarningsAsErrors = "avr32gcc.compiler.warnings.WarningsAsErrors";
        /// <summary>
        /// Verbose (-v)
        /// </summary>
        public const string Verbose = "avr32gcc.compiler.miscellaneous.Verbose";
        /// <summary>
        /// Place each function into its own section in the output file if the target supports arbitrary sections.
        /// </summary>
        public const string PrepareFunctionsForGarbageCollection = "avr32gcc.compiler.optimization.PrepareFunctionsForGarbageCollection";
        /// <summary>
        /// Use the assembler's .mul, .divs and friends instructions instead of the compiler's standard instructions.
        /// </summary>
        public const string UseAssemblerForPseudoInstructions = "avr32gcc.compiler.optimization.UseAssemblerForPseudoInstructions";
        /// <summary>
        /// -Wall
        /// </summary>
        public const string AllWarnings = "avr32gcc.compiler.warnings.AllWarnings";

		
	/// <summary>
        /// Add directories to the list in which the preprocessor looks for include files.
        /// </summary>
        public const string CppIncludePath = "avr32gcccpp.compiler.directories.IncludePaths";
        /// <summary>
        /// Undefine a new macro.
        /// </summary>
        public const string CppUndefSymbol = "avr32gcccpp.compiler.preprocessor.UndefSymbols";
        /// <summary>
        /// Debugging level (-g)
        /// </summary>
        public const string CppDebugLevel = "avr32gcccpp.compiler.optimization.DebugLevel";
        /// <summary>
        /// Preprocessor defintion
        /// </summary>
        public const string CppDefSymbol = "avr32gcccpp.compiler.symbols.DefSymbols";
        /// <summary>
        /// Optimization level (-O)
        /// </summary>
        public const string CppOptimization = "avr32gcccpp.compiler.optimization.level";
        /// <summary>
        /// Other Flags
        /// </summary>
        public const string CppMiscellaneous = "avr32gcccpp.compiler.miscellaneous.OtherFlags";
        /// <summary>
        /// Warnings as errors
        /// </summary>
        public const string CppWarningsAsErrors = "avr32gcccpp.compiler.warnings.WarningsAsErrors";
        /// <summary>
        /// Verbose (-v)
        /// </summary>
        public const string CppVerbose = "avr32gcccpp.compiler.miscellaneous.Verbose";
        /// <summary>
        /// Place each function into its own section in the output file if the target supports arbitrary sections.
        /// </summary>
        public const string CppPrepareFunctionsForGarbageCollection = "avr32gcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection";
        /// <summary>
        /// Use the assembler's .mul, .divs and friends instructions instead of the compiler's standard instructions.
        /// </summary>
        public const string CppUseAssemblerForPseudoInstructions = "avr32gcccpp.compiler.optimization.UseAssemblerForPseudoInstructions";
        /// <summary>
        /// -Wall
        /// </summary>
        public const string CppAllWarnings = "avr32gcccpp.compiler.warnings.AllWarnings";
        /// <summary>
        /// Compiler Command
        /// </summary>
        public const string Command = "avr32gcc.compiler.Command";
        /// <summary>
        /// Compiler All Options
        /// </summary>
        public const string AllOptions = "avr32gcc.compiler.AllOptions";

        /// <summary>
        /// General Settings Group of c compiler
        /// </summary>
        public const string GeneralGroup = "avr32gcc.compiler.general";
        /// <summary>
        /// PreProcessor Group Group of c compiler
        /// </summary>
        public const string PreProcessoGrouprGroup = "avr32gcc.compiler.preprocessor";
        /// <summary>
        /// Symbol Group of c compiler
        /// </summary>
        public const string SymbolGroup = "avr32gcc.compiler.symbols";
        /// <summary>
        /// Directory Group of c compiler
        /// </summary>
        public const string DirectoryGroup = "avr32gcc.compiler.directories";
        /// <summary>
        /// Optimization Group of c compiler
        /// </summary>
        public const string OptimizationGroup = "avr32gcc.compiler.optimization";
        /// <summary>
        /// Debugging Group of c compiler
        /// </summary>
        public const string DebuggingGroup = "avr32gcc.compiler.debugging";
        /// <summary>
        /// Warning Group of c compiler
        /// </summary>
        public const string WarningGroup = "avr32gcc.compiler.warnings";
        /// <summary>
        /// Miscellaneous Group of c compiler
        /// </summary>
        public const string MiscellaneousGroup = "avr32gcc.compiler.miscellaneous";
		
	 /// <summary>
        /// cpp Compiler Command
        /// </summary>
        public const string CppCommand = "avr32gcccpp.compiler.Command";
		
	 /// <summary>
        /// cpp Compiler All Options
        /// </summary>
        public const string CppAllOptions = "avr32gcccpp.compiler.AllOptions";

		/// <summary>
        /// General Settings Group of cpp compiler
        /// </summary>
        public const string CppGeneralGroup = "avr32gcccpp.compiler.general";
        /// <summary>
        /// PreProcessor Group Group of cpp compiler
        /// </summary>
        public const string CppPreProcessoGrouprGroup = "avr32gcccpp.compiler.preprocessor";
        /// <summary>
        /// Symbol Group of cpp compiler
        /// </summary>
        public const string CppSymbolGroup = "avr32gcccpp.compiler.symbols";
        /// <summary>
        /// Directory Group of cpp compiler
        /// </summary>
        public const string CppDirectoryGroup = "avr32gcccpp.compiler.directories";
        /// <summary>
        /// Optimization Group of cpp compiler
        /// </summary>
        public const string CppOptimizationGroup = "avr32gcccpp.compiler.optimization";
        /// <summary>
        /// Debugging Group of cpp compiler
        /// </summary>
        public const string CppDebuggingGroup = "avr32gcccpp.compiler.debugging";
        /// <summary>
        /// Warning Group of cpp compiler
        /// </summary>
        public const string CppWarningGroup = "avr32gcccpp.compiler.warnings";
        /// <summary>
        /// Miscellaneous Group of cpp compiler
        /// </summary>
        public const string CppMiscellaneousGroup = "avr32gcccpp.compiler.miscellaneous";
        /// <summary>
        /// AVR-GCC c linker
        /// </summary>
        public const string Linker = "avr32gcc.linker";
        /// <summary>
        /// AVR-GCC cpp linker
        /// </summary>
        public const string CppLinker = "avr32gcccpp.linker";
        /// <summary>
        /// AVR-GCC libraries
        /// </summary>
        public const string Libraries = "avr32gcc.linker.libraries.Libraries";
        /// <summary>
        /// AVR-GCC cpp libraries
        /// </summary>
        public const string CppLibraries = "avr32gcccpp.linker.libraries.Libraries";
        /// <summary>
        /// AVR-GCC libraries search paths
        /// </summary>
        public const string LibrarySearchPaths = "avr32gcc.linker.libraries.LibrarySearchPaths";
        /// <summary>
        /// AVR-GCC cpp libraries search paths
        /// </summary>
        public const string CppLibrarySearchPaths = "avr32gcccpp.linker.libraries.LibrarySearchPaths";
        /// <summary>
        /// Add directories to the list in which the compiler looks for include files.
        /// </summary>
        public const string CompilerIncludePaths = "avr32gcc.compiler.directories.IncludePaths";
        /// <summary>
        /// Add directories to the list in which the cpp compiler looks for include files.
        /// </summary>
        public const string CppCompilerIncludePaths = "avr32gcccpp.compiler.directories.IncludePaths";
        /// <summary>
        /// AVR-GCC archiver
        /// </summary>
        public const string Archiver = "avr32gcc.archiver";
        /// <summary>
        /// AVR-GCC cpp archiver
        /// </summary>
        public const string CppArchiver = "avr32gcccpp.archiver";
        /// <summary>
        /// Archiver Flag
        /// </summary>
        public const string ArchiverFlag = "avr32gcc.archiver.general.ArchiverFlags";
        /// <summary>
        /// Cpp Archiver Flag
        /// </summary>
        public const string CppArchiverFlag = "avr32gcccpp.archiver.general.ArchiverFlags";
        /// <summary>
        /// AVR-GCC assembler
        /// </summary>
        public const string Assembler = "avr32gcc.assembler";
        /// <summary>
        /// AVR-GCC cpp assembler
        /// </summary>
        public const string CppAssembler = "avr32gcccpp.assembler";
        /// <summary>
        /// Debugging Level
        /// </summary>
        public const string AssemblerDebugLevel = "avr32gcc.assembler.debugging.DebugLevel";
        /// <summary>
        /// Cpp Debugging Level
        /// </summary>
        public const string CppAssemblerDebugLevel = "avr32gcccpp.assembler.debugging.DebugLevel";
        /// <summary>
        /// Assembler Flags
        /// </summary>
        public const string AssemblerFlags = "avr32gcc.assembler.general.AssemblerFlags";
        /// <summary>
        /// Cpp Assembler Flags
        /// </summary>
        public const string CppAssemblerFlags = "avr32gcccpp.assembler.general.AssemblerFlags";
        /// <summary>
        /// Announce assembler version
        /// </summary>
        public const string AssemblerAnounceVersion = "avr32gcc.assembler.general.AnounceVersion";
        /// <summary>
        /// Cpp Announce assembler version
        /// </summary>
        public const string CppAssemblerAnounceVersion = "avr32gcccpp.assembler.general.AnounceVersion";

        /// <summary>
        /// Add directories to the list in which the assembler looks for include files.
        /// </summary>
        public const string AssemblerIncludePaths = "avr32gcc.assembler.general.IncludePaths";
        /// <summary>
        /// Add directories to the list in which the cpp assembler looks for include files.
        /// </summary>
        public const string CppAssemblerIncludePaths = "avr32gcccpp.assembler.general.IncludePaths";

        /// <summary>
        /// Add directories to the list in which the assembler looks for include files.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerIncludes = "avr32gcc.preprocessingassembler.general.IncludePaths";

        /// <summary>
        /// Add directories to the list in which the cpp assembler looks for include files.
        /// </summary>
        public const string Cpp32PreprocessingAssemblerIncludes = "avr32gcccpp.preprocessingassembler.general.IncludePaths";

        /// <summary>
        /// Suppress warnings of the preprocessing assembler.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerSuppressWarnings = "avr32gcc.preprocessingassembler.general.SuppressWarnings";

        /// <summary>
        /// Suppress warnings of the cpp preprocessing assembler.
        /// </summary>
        public const string Cpp32PreprocessingAssemblerSuppressWarnings = "avr32gcccpp.preprocessingassembler.general.SuppressWarnings";
        /// <summary>
        /// Debugging level of the preprocessing assembler.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerDebugLevel = "avr32gcc.preprocessingassembler.debugging.DebugLevel";

        /// <summary>
        /// Debugging level of the cpp preprocessing assembler.
        /// </summary>
        public const string Cpp32PreprocessingAssemblerDebugLevel = "avr32gcccpp.preprocessingassembler.debugging.DebugLevel";
        /// <summary>
        /// Announce version of the preprocessing assembler.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerAnnounceVersion = "avr32gcc.preprocessingassembler.general.AnounceVersion";

        /// <summary>
        /// Announce version of the cpp preprocessing assembler.
        /// </summary>
        public const string Cpp32PreprocessingAssemblerAnnounceVersion = "avr32gcccpp.preprocessingassembler.general.AnounceVersion";
        /// <summary>
        /// Flags of the preprocessing assembler.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerFlags = "avr32gcc.preprocessingassembler.general.AssemblerFlags";

        /// <summary>
        /// Flags of the cpp preprocessing assembler.
        /// </summary>
        public const string Cpp32PreprocessingAssemblerFlags = "avr32gcccpp.preprocessingassembler.general.AssemblerFlags";
        /// <summary>
        /// Add directories to the list in which the assembler looks for include files.
        /// </summary>
        public const string PreprocessingAssemblerIncludePaths = "avr32gcc.preprocessingassembler.general.IncludePaths";

        /// <summary>
        /// Add directories to the list in which the cpp assembler looks for include files.
        /// </summary>
        public const string CppPreprocessingAssemblerIncludePaths = "avr32gcccpp.preprocessingassembler.general.IncludePaths";

        // for settings
        /// <summary>
        /// AVR-GCC preProcessing assembler C
        /// </summary>
        public const string PreprocessingAssembler = "avr32gcc.preprocessingassembler";
        /// <summary>
        /// AVR-GCC preProcessing assembler cpp
        /// </summary>
        public const string CppPreprocessingAssembler = "avr32gcccpp.preprocessingassembler";
        /// <summary>
        /// AVR-GCC preProcessing assembler C
        /// </summary>
        public const string Gcc32PreprocessingAssemblerDefSymbols = "avr32gcc.preprocessingassembler.symbols.DefSymbols";

        // for settings
        /// <summary>
        /// AVR-GCC preProcessing assembler cpp
        /// </summary>
        public const string Cpp32PreprocessingAssemblerDefSymbols = "avr32gcccpp.preprocessingassembler.symbols.DefSymbols";

        /// <summary>
        /// AVR-GCC preProcessing assembler C
        /// </summary>
        public const string Gcc32PreprocessingAssemblerUnDefSymbols = "avr32gcc.preprocessingassembler.symbols.UndefSymbols";

        /// <summary>
        /// AVR-GCC preProcessing assembler cpp
        /// </summary>
        public const string Cpp32PreprocessingAssemblerUnDefSymbols = "avr32gcccpp.preprocessingassembler.symbols.UndefSymbols";

        /// <summary>
        /// Do not use standard start files
        /// </summary>
        public const string DoNotUseStandardFiles = "avr32gcc.linker.general.DoNotUseStandardStartFiles";

        /// <summary>
        /// Do not use default libraries
        /// </summary>
        public const string DoNotUseDefaultLibraries = "avr32gcc.linker.general.DoNotUseDefaultLibraries";
        /// <summary>
        /// Do not use standard start files and default libraries
        /// </summary>
        public const string NoStartupOrDefaultLibs = "avr32gcc.linker.general.NoStartupOrDefaultLibs";
        /// <summary>
        /// Omit all symbols from output
        /// </summary>
        public const string OmitAllSymbolInformation = "avr32gcc.linker.general.OmitAllSymbolInformation";
        /// <summary>
        /// Create dynamic linking
        /// </summary>
        public const string NoSharedLibraries = "avr32gcc.linker.general.NoSharedLibraries";
        /// <summary>
        /// Generate map file
        /// </summary>
        public const string GenerateMapFile = "avr32gcc.linker.general.GenerateMAPFile";
        /// <summary>
        /// Remove unused sections
        /// </summary>
        public const string GarbageCollectUnusedSections = "avr32gcc.linker.optimization.GarbageCollectUnusedSections";
        /// <summary>
        /// Enable fast floating point library
        /// </summary>
        public const string EnableFastFloatingPointLibrary = "avr32gcc.linker.optimization.EnableFastFloatingPointLibrary";
        /// <summary>
        /// Enable unsafe math optimizations
        /// </summary>
        public const string EnableUnsafeMatchOptimizations = "avr32gcc.linker.optimization.EnableUnsafeMatchOptimizations";
        /// <summary>
        /// Enable fast math
        /// </summary>
        public const string EnableFastMath = "avr32gcc.linker.optimization.EnableFastMath";
        /// <summary>
        /// Generate position-independent code
        /// </summary>
        public const string GeneratePositionIndependentCode = "avr32gcc.linker.optimization.GeneratePositionIndependentCode";
        /// <summary>
        /// Put read-only data in writable data section
        /// </summary>
        public const string PutReadOnlyDataInWritableDataSection = "avr32gcc.linker.optimization.PutReadOnlyDataInWritableDataSection";
        /// <summary>
        /// Allow direct references to the data section
        /// </summary>
        public const string AllowDirectReferencesToDataSection = "avr32gcc.linker.optimization.AllowDirectReferencesToDataSection";
        /// <summary>
        /// Linker Flags
        /// </summary>
        public const string LinkerFlags = "avr32gcc.linker.miscellaneous.LinkerFlags";

        /// <summary>
        /// Other options
        /// </summary>
        public const string OtherOptions = "avr32gcc.linker.miscellaneous.OtherOptions";

        /// <summary>
        /// Other objects
        /// </summary>
        public const string OtherObjects = "avr32gcc.linker.miscellaneous.OtherObjects";

        /// <summary>
        /// Do not use standard start files
        /// </summary>
        public const string CppDoNotUseStandardFiles = "avr32gcccpp.linker.general.DoNotUseStandardStartFiles";
        /// <summary>
        /// Do not use default libraries
        /// </summary>
        public const string CppDoNotUseDefaultLibraries = "avr32gcccpp.linker.general.DoNotUseDefaultLibraries";
        /// <summary>
        /// Do not use standard start files and default libraries
        /// </summary>
        public const string CppNoStartupOrDefaultLibs = "avr32gcccpp.linker.general.NoStartupOrDefaultLibs";
        /// <summary>
        /// Omit all symbols from output
        /// </summary>
        public const string CppOmitAllSymbolInformation = "avr32gcccpp.linker.general.OmitAllSymbolInformation";
        /// <summary>
        /// Create dynamic linking
        /// </summary>
        public const string CppNoSharedLibraries = "avr32gcccpp.linker.general.NoSharedLibraries";
        /// <summary>
        /// Generate map file
        /// </summary>
        public const string CppGenerateMapFile = "avr32gcccpp.linker.general.GenerateMAPFile";
        /// <summary>
        /// Remove unused sections
        /// </summary>
        public const string CppGarbageCollectUnusedSections = "avr32gcccpp.linker.optimization.GarbageCollectUnusedSections";
        /// <summary>
        /// Enable fast floating point library
        /// </summary>
        public const string CppEnableFastFloatingPointLibrary = "avr32gcccpp.linker.optimization.EnableFastFloatingPointLibrary";
        /// <summary>
        /// Enable unsafe math optimizations
        /// </summary>
        public const string CppEnableUnsafeMatchOptimizations = "avr32gcccpp.linker.optimization.EnableUnsafeMatchOptimizations";
        /// <summary>
        /// Enable fast math
        /// </summary>
        public const string CppEnableFastMath = "avr32gcccpp.linker.optimization.EnableFastMath";
        /// <summary>
        /// Generate position-independent code
        /// </summary>
        public const string CppGeneratePositionIndependentCode = "avr32gcccpp.linker.optimization.GeneratePositionIndependentCode";
        /// <summary>
        /// Put read-only data in writable data section
        /// </summary>
        public const string CppPutReadOnlyDataInWritableDataSection = "avr32gcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
        /// <summary>
        /// Allow direct references to the data section
        /// </summary>
        public const string CppAllowDirectReferencesToDataSection = "avr32gcccpp.linker.optimization.AllowDirectReferencesToDataSection";
        /// <summary>
        /// Linker Flags
        /// </summary>
        public const string CppLinkerFlags = "avr32gcccpp.linker.miscellaneous.LinkerFlags";

        /// <summary>
        /// Other options
        /// </summary>
        public const string CppOtherOptions = "avr32gcccpp.linker.miscellaneous.OtherOptions";
        /// <summary>
        /// Other objects
        /// </summary>
        public const string CppOtherObjects = "avr32gcccpp.linker.miscellaneous.OtherObjects";
        /// <summary>
        /// Common options
        /// </summary>
        public const string CommonOptions = "avr32gcc.Common";

        /// <summary>
        /// Catagory of Output Files
        /// </summary>
        public const string OutputFiles = "avr32gcc.OutputFiles";
        /// <summary>
        /// Generate .hex file
        /// </summary>
        public const string GenerateHex = "avr32gcc.common.outputfiles.hex";
        /// <summary>
        /// Generate .lss file
        /// </summary>
        public const string GenerateLSS = "avr32gcc.common.outputfiles.lss";
        /// <summary>
        /// Generate .eep file
        /// </summary>
        public const string GenerateEEP = "avr32gcc.common.outputfiles.eep";
        /// <summary>
        /// Generate .srec file
        /// </summary>
        public const string GenerateSREC = "avr32gcc.common.outputfiles.srec";
    }
}
