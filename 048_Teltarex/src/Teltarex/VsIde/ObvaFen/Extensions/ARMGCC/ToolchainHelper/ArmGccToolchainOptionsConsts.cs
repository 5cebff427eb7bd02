using System;
using System.Linq;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
	//! Consts class to expand as new fields added
	public static class ArmGccToolchainOptionsConsts
	{
		/// <summary>
		/// Defines Common Header prefix for io headers
		/// </summary>
		public const string CommonIOHeaderName = "arm";
        /// <summary>
        /// regentry to get ARM GCC installed location
        /// </summary>
        public const string RegEntryInstallDir = "InstallLocation";
		/// <summary>
		/// . represents 32-bit Arm gcc tool chain executable name(32-bit)
		/// </summary>
		public const string ThirtyTwoBitArmGccToolChainForC = "arm-none-eabi-gcc.exe";
		/// <summary>
		/// ar.exe represents Archiver tool executable for both C and C++
		/// </summary>
		public const string ThirtyTwoBitArchiverToolCandCpp = "arm-none-eabi-ar.exe";
        /// <summary>
        /// as.exe represents Assembler tool executable for both C and C++
        /// </summary>
        public const string ThirtyTwoBitGArmGccAssemblerCandCpp = "arm-none-eabi-as.exe";
        /// <summary>
        /// g++.exe represents 32-bit Arm gcc CPP tool chain executable name(32-bit)
        /// </summary>
        public const string ThirtyTwoBitGArmGccToolChainForCpp = "arm-none-eabi-g++.exe";
        /// <summary>
        /// Represents Make Utility executable name
        /// </summary>
        public const string MakeUtilityName = "make.exe";
        /// <summary>
        /// Represents Make Utility executable UI name
        /// </summary>
        public const string MakeUiName = "make";
		/// <summary>
		/// ArmGccToolCahin version
		/// </summary>
        public const string ArmGccToolChainversion = "Arm gcc version";
		/// <summary>
		/// Argument for Toolchain.exe to place Version information into output window
		/// </summary>
		public const string VersionInfoArgs = "--version";
		 /// <summary>
        /// Make Utility version
        /// </summary>
        public const string MakeUtilityVersion = "GNU Make";
		/// <summary>
		/// THirtyTwo bit toolchain failure error message
		/// </summary>
        public const string ThritytwoBitVersionError = "Failed to find the ARM GCC toolchain. Environment path settings would be used to locate the toolchain.";
        /// <summary>
        /// Make Utility failure error message
        /// </summary>
        public const string MakeUtilityVersionError = "Failed to find the MakeUtility. Environment path settings would be used to locate the toolchain.";
        /// <summary>
        /// Tooltip information
        /// </summary>
        public const string ToolTipTextToolChain = "Search and set the path of ARM toolchain if available at any default installed locations.";
        /// <summary>
        /// Tooltip information
        /// </summary>
        public const string ToolTipTextMakeUtility = "Search and set the path of Make Utility if available at any default installed locations.";

		/// <summary>
        /// . represents 32-bit Preprocessing Assembler executable name(32-bit)
        /// </summary>
        public const string ThirtyTwoBitArmGccPreprocessingAssemblerCandCpp = "arm-none-eabi-gcc.exe";
    }


	/// <summary>
	/// Keys for every project setting the toolchain pages read and write. Each key is
	/// dot-separated: tool prefix, then tool, then group, then property. The C tools use the
	/// "armgcc" prefix and the C++ tools use "armgcccpp". Every C key has a C++ twin that differs
	/// only in that prefix, so add or rename keys in pairs. These are consts, so their text is
	/// copied into each assembly that uses them at compile time. After changing a value, rebuild
	/// those assemblies as well, or they will keep the old key.
	/// </summary>
	public static class ArmGccToolchainProjectPropertyNames
	{
		
		/// <summary>
		/// This sits under the common group, not the compiler group. It is a separate key from
		/// ProcessorMode, which is "armgcc.compiler.general.processormode", and the two are read
		/// and written on their own.
		/// </summary>
		public const string GeneralProcessorMode = "armgcc.common.general.processormode";
        /// <summary>
        /// Default Symbol property name for common project member
        /// </summary>
        public const string GeneralDefaultSymbols = "armgcc.common.general.symbols";


		/// <summary>
		///	Generates .HEX output file, in Intel HEX format, that can be used to program most flash memories.
		/// </summary>        
		public const string GenerateHex = "armgcc.common.outputfiles.hex";
		/// <summary>
		/// Output-file switch under the same common outputfiles group as the hex, eep, bin and srec
		/// keys. It has no C++ twin, like the rest of that group.
		/// </summary>
		public const string GenerateLSS = "armgcc.common.outputfiles.lss";
		
        /// <summary>
        /// Generates .eep output file used by the EEPROM, that is used to program EEPROM memories.
        /// </summary>
        public const string GenerateEEP = "armgcc.common.outputfiles.eep";

        /// <summary>
        /// Generates .bin output file
        /// </summary>
        public const string GenerateBin = "armgcc.common.outputfiles.bin";
        /// <summary>
        /// Generates .srec output file
        /// </summary>
        public const string GenerateSREC = "armgcc.common.outputfiles.srec";
		



        /// <summary>
        /// 32-bit C compiler command
        /// </summary>
        public const string Compiler = "armgcc.compiler";
        /// <summary>
        /// 32-bit CPP compiler command
        /// </summary>
        public const string CppCompiler = "armgcccpp.compiler";
        /// <summary>
        /// Project include path property - mandator include path
        /// </summary>
        public const string DefaultIncludePath = "armgcc.compiler.directories.DefaultIncludePath";
        /// <summary>
        /// Project include path property - mandator include paths
        /// </summary>
        public const string DefaultIncludePaths = "armgcc.compiler.directories.DefaultIncludePaths";
        /// <summary>
        /// Project include path property
        /// <para>
        /// eg: -I ..\..\inc;..\..\i2c;..\..\usart
        /// </para>
        /// </summary>
        public const string IncludePath = "armgcc.compiler.directories.IncludePaths";

        /// <summary>
        /// Undefine symbol property; Undefine symbol can be specify by preceding symbol name with "-U".Incorporated in the logic to normalise user entry.
        /// <para>
        /// eg: -U NDEBUG -U ARMGCC
        /// </para>
        /// </summary>
        public const string UndefSymbol = "armgcc.compiler.preprocessor.UndefSymbols";

        /// <summary>
        /// Debug level information property
        /// <para>
        /// eg: none(""), minimal, maximum(-g)
        /// </para>
        /// </summary>
        public const string DebugLevel = "armgcc.compiler.optimization.DebugLevel";
        /// <summary>
        /// Defined Symbol property
        /// <para>
        /// eg: -D TESTC -D F_CPU=4000000UL
        /// </para>
        /// </summary>
        public const string DefSymbol = "armgcc.compiler.symbols.DefSymbols";
        /// <summary>
        /// Optimization Level property
        /// <para>
        /// eg: none(-O0), optimize(-O1), optimize more(-O2), optimize most(-O3), optimize very most(-Os)
        /// </para>
        /// </summary>
        public const string Optimization = "armgcc.compiler.optimization.level";

        /// <summary>
        /// Placing each functions into sections so Garbage collection can work
        /// </summary>
        public const string PrepareFunctionsForGarbageCollection = "armgcc.compiler.optimization.PrepareFunctionsForGarbageCollection";

        /// <summary>
        /// Miscellaneous Flag property.
        /// <para>
        /// Any additional compiler flags needs to be provided in this property
        /// </para>
        /// </summary>
        public const string Miscellaneous = "armgcc.compiler.miscellaneous.OtherFlags";

        /// <summary>
        /// This key starts with WarningGroup plus a dot. Renaming either the group or this key, but
        /// not both, takes the property out of that group.
        /// </summary>
        public const string WarningsAsErrors = "armgcc.compiler.warnings.WarningsAsErrors";
        /// <summary>
        /// All Warnings property
        /// </summary>
        public const string AllWarnings = "armgcc.compiler.warnings.AllWarnings";

        ///<summary>
        ///<para>Compiler switch from Common to Compile level</para>
        /// </summary>
        public const string Verbose = "armgcc.compiler.miscellaneous.Verbose";

        /// <summary>
        /// Processor mode
        /// </summary>
        public const string ProcessorMode = "armgcc.compiler.general.processormode";
        /// <summary>
        /// Project include path property - mandator include path
        /// </summary>
        public const string CppDefaultIncludePath = "armgcccpp.compiler.directories.DefaultIncludePath";
        /// <summary>
        /// Project include path property - mandator include paths
        /// </summary>
        public const string CppDefaultIncludePaths = "armgcccpp.compiler.directories.DefaultIncludePaths";
        /// <summary>
        /// Project include path property
        /// <para>
        /// eg: -I ..\..\inc;..\..\i2c;..\..\usart
        /// </para>
        /// </summary>
        public const string CppIncludePath = "armgcccpp.compiler.directories.IncludePaths";

        /// <summary>
        /// Undefine symbol property; Undefine symbol can be specify by preceding symbol name with "-U".Incorporated in the logic to normalise user entry.
        /// <para>
        /// eg: -U NDEBUG -U ARMGCC
        /// </para>
        /// </summary>
        public const string CppUndefSymbol = "armgcccpp.compiler.preprocessor.UndefSymbols";

        /// <summary>
        /// Debug level information property
        /// <para>
        /// eg: none(""), minimal, maximum(-g)
        /// </para>
        /// </summary>
        public const string CppDebugLevel = "armgcccpp.compiler.optimization.DebugLevel";
        /// <summary>
        /// Defined Symbol property
        /// <para>
        /// eg: -D TESTC -D F_CPU=4000000UL
        /// </para>
        /// </summary>
        public const string CppDefSymbol = "armgcccpp.compiler.symbols.DefSymbols";
        /// <summary>
        /// Optimization Level property
        /// <para>
        /// eg: none(-O0), optimize(-O1), optimize more(-O2), optimize most(-O3), optimize very most(-Os)
        /// </para>
        /// </summary>
        public const string CppOptimization = "armgcccpp.compiler.optimization.level";


        /// <summary>
        /// Miscellaneous Flag property.
        /// <para>
        /// Any additional compiler flags needs to be provided in this property
        /// </para>
        /// </summary>
        public const string CppMiscellaneous = "armgcccpp.compiler.miscellaneous.OtherFlags";

       
        /// <summary>
        /// C++ twin of WarningsAsErrors. It keeps the same group and property name and differs only
        /// in the "armgcccpp" prefix.
        /// </summary>
        public const string CppWarningsAsErrors = "armgcccpp.compiler.warnings.WarningsAsErrors";
        /// <summary>
        /// Compiler switch from Common to Compile level
        /// </summary>
        public const string CppVerbose = "armgcccpp.compiler.miscellaneous.Verbose";
        /// <summary>
        /// All Warnings property
        /// </summary>
        public const string CppAllWarnings = "armgcccpp.compiler.warnings.AllWarnings";

        /// <summary>
        /// Placing each functions into sections so Garbage collection can work
        /// </summary>
        public const string CppPrepareFunctionsForGarbageCollection = "armgcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection";



        /// <summary>
        /// Whole-tool keys and group prefixes for the C compiler. Each group value is the leading
        /// part of its property keys. For example, SymbolGroup "armgcc.compiler.symbols" plus
        /// ".DefSymbols" gives DefSymbol. A property only belongs to a group while that prefix
        /// still matches.
        /// </summary>
        public const string Command = "armgcc.compiler.Command";
        /// <summary>
        /// Key of the combined option string for the C compiler, kept apart from the per-group
        /// properties.
        /// </summary>
        public const string AllOptions = "armgcc.compiler.AllOptions";
        public const string GeneralGroup = "armgcc.compiler.general";
        /// <summary>
        /// The member name spelling is odd, but the value is the plain preprocessor group prefix,
        /// which UndefSymbol starts with.
        /// </summary>
        public const string PreProcessoGrouprGroup = "armgcc.compiler.preprocessor";
        public const string SymbolGroup = "armgcc.compiler.symbols";
        /// <summary>
        /// Prefix of DefaultIncludePath, DefaultIncludePaths and IncludePath.
        /// </summary>
        public const string DirectoryGroup = "armgcc.compiler.directories";
        /// <summary>
        /// Prefix of the optimization level, PrepareFunctionsForGarbageCollection and DebugLevel.
        /// </summary>
        public const string OptimizationGroup = "armgcc.compiler.optimization";
        public const string DebuggingGroup = "armgcc.compiler.debugging";
        public const string WarningGroup = "armgcc.compiler.warnings";
        public const string MiscellaneousGroup = "armgcc.compiler.miscellaneous";


        /// <summary>
        /// C++ mirror of the compiler group list above. Each value equals its C counterpart with
        /// "armgcc" replaced by "armgcccpp".
        /// </summary>
        public const string CppCommand = "armgcccpp.compiler.Command";
        public const string CppAllOptions = "armgcccpp.compiler.AllOptions";
        public const string CppGeneralGroup = "armgcccpp.compiler.general";
        /// <summary>
        /// The value is the C++ preprocessor group prefix, which CppUndefSymbol starts with.
        /// </summary>
        public const string CppPreProcessoGrouprGroup = "armgcccpp.compiler.preprocessor";
        public const string CppSymbolGroup = "armgcccpp.compiler.symbols";
        /// <summary>
        /// Prefix of CppDefaultIncludePath, CppDefaultIncludePaths and CppIncludePath.
        /// </summary>
        public const string CppDirectoryGroup = "armgcccpp.compiler.directories";
        public const string CppOptimizationGroup = "armgcccpp.compiler.optimization";
        public const string CppDebuggingGroup = "armgcccpp.compiler.debugging";
        public const string CppWarningGroup = "armgcccpp.compiler.warnings";
        public const string CppMiscellaneousGroup = "armgcccpp.compiler.miscellaneous";

        
        /// <summary>
        /// Used to show and take values to GUI elements.
        /// Keep these within namespace to avoid conflicts in build settings items
        /// </summary>
        public const string Linker = "armgcc.linker";
        /// <summary>
        /// C++ linker root. The C++ linker keys further down all start with this value plus a dot.
        /// </summary>
        public const string CppLinker = "armgcccpp.linker";
        /// <summary>
        /// Library list for the C linker, stored under the linker libraries group.
        /// </summary>
        public const string Libraries = "armgcc.linker.libraries.Libraries";
        /// <summary>
        /// C++ twin of Libraries.
        /// </summary>
        public const string CppLibraries = "armgcccpp.linker.libraries.Libraries";
        /// <summary>
        /// Library search folders for the C linker. This is a separate key from Libraries, so the
        /// folders and the library names are stored apart.
        /// </summary>
        public const string LibrarySearchPaths = "armgcc.linker.libraries.LibrarySearchPaths";
        /// <summary>
        /// C++ twin of LibrarySearchPaths.
        /// </summary>
        public const string CppLibrarySearchPaths = "armgcccpp.linker.libraries.LibrarySearchPaths";

        /// <summary>
        /// Used to display and take values to be add in gcc preprocessor assembler tab, Preprocessing Assembler tab
        /// </summary>
        public const string CompilerIncludePaths = "armgcc.compiler.directories.IncludePaths";
        /// <summary>
        /// Holds the same string as CppIncludePath. Both names read and write one setting, so the
        /// compiler include paths and the paths shown for the preprocessing assembler stay the
        /// same. Change the two names together, or they will point at different settings.
        /// </summary>
        public const string CppCompilerIncludePaths = "armgcccpp.compiler.directories.IncludePaths";

        /// <summary>
        /// Used to show and take values to GUI elements.
        /// Keep these within namespace to avoid conflicts in build settings items
        /// </summary>
        public const string Archiver = "armgcc.archiver";
        /// <summary>
        /// C++ archiver root. CppArchiverFlag starts with this value.
        /// </summary>
        public const string CppArchiver = "armgcccpp.archiver";
        /// <summary>
        /// Archiver flags under the archiver general group. The C and C++ archivers each keep their
        /// own flags.
        /// </summary>
        public const string ArchiverFlag = "armgcc.archiver.general.ArchiverFlags";
        /// <summary>
        /// C++ twin of ArchiverFlag.
        /// </summary>
        public const string CppArchiverFlag = "armgcccpp.archiver.general.ArchiverFlags";

		/// <summary>
        /// Used to show and take values to GUI elements.
        /// Keep these within namespace to avoid conflicts in build settings items
        /// </summary>
        public const string Assembler = "armgcc.assembler";
        /// <summary>
        /// C++ assembler root. Every "armgcccpp.assembler" key below starts with this value.
        /// </summary>
        public const string CppAssembler = "armgcccpp.assembler";
		/// <summary>
		/// Unlike the compiler DebugLevel, which sits under optimization, the assembler debug level
		/// sits under a debugging group.
		/// </summary>
		public const string AssemblerDebugLevel = "armgcc.assembler.debugging.DebugLevel";
		public const string CppAssemblerDebugLevel = "armgcccpp.assembler.debugging.DebugLevel";
		/// <summary>
		/// Free-form flags for the plain assembler, stored under its general group.
		/// </summary>
		public const string AssemblerFlags = "armgcc.assembler.general.AssemblerFlags";
		public const string CppAssemblerFlags = "armgcccpp.assembler.general.AssemblerFlags";
		/// <summary>
		/// The value keeps the spelling "AnounceVersion". Stored keys are matched by exact text, so
		/// any spelling change makes this a different setting.
		/// </summary>
		public const string AssemblerAnounceVersion = "armgcc.assembler.general.AnounceVersion";
		public const string CppAssemblerAnounceVersion = "armgcccpp.assembler.general.AnounceVersion";
		/// <summary>
		/// Assembler include paths live under the assembler general group. This is a different key
		/// from the compiler IncludePath, so the two lists are stored apart.
		/// </summary>
		public const string AssemblerIncludePaths = "armgcc.assembler.general.IncludePaths";
		public const string CppAssemblerIncludePaths = "armgcccpp.assembler.general.IncludePaths";
		/// <summary>
		/// Defined and undefined symbols for the assembler. These are separate keys from the
		/// compiler DefSymbol and UndefSymbol.
		/// </summary>
		public const string AssemblerDefSymbols = "armgcc.assembler.symbols.DefSymbols";
		public const string CppAssemblerDefSymbols = "armgcccpp.assembler.symbols.DefSymbols";		
		public const string AssemblerUnDefSymbols = "armgcc.assembler.symbols.UndefSymbols";
		public const string CppAssemblerUnDefSymbols = "armgcccpp.assembler.symbols.UndefSymbols";

        /// <summary>
        /// Used to show and take values to GUI elements and project file
        /// </summary>
        public const string Gcc32PreprocessingDefaultInclude = "armgcc.preprocessingassembler.general.DefaultIncludePath";
        /// <summary>
        /// C++ twin of Gcc32PreprocessingDefaultInclude. It differs only in the "armgcccpp" prefix.
        /// </summary>
        public const string Cpp32PreprocessingDefaultInclude = "armgcccpp.preprocessingassembler.general.DefaultIncludePath";

        /// <summary>
        /// Holds the same string as PreprocessingAssemblerIncludePaths. Both names read and write
        /// one setting, so change them together.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerIncludes = "armgcc.preprocessingassembler.general.IncludePaths";
        /// <summary>
        /// Holds the same string as CppPreprocessingAssemblerIncludePaths. Both names read and
        /// write one setting.
        /// </summary>
        public const string Cpp32PreprocessingAssemblerIncludes = "armgcccpp.preprocessingassembler.general.IncludePaths";

        /// <summary>
        /// Suppress-warnings switch for the preprocessing assembler. It exists only for this tool
        /// among the assembler keys.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerSuppressWarnings  = "armgcc.preprocessingassembler.general.SuppressWarnings";
        public const string Cpp32PreprocessingAssemblerSuppressWarnings  = "armgcccpp.preprocessingassembler.general.SuppressWarnings";

        /// <summary>
        /// Debug level for the preprocessing assembler, under its debugging group. This is separate
        /// from the plain assembler's DebugLevel key.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerDebugLevel  = "armgcc.preprocessingassembler.debugging.DebugLevel";
        public const string Cpp32PreprocessingAssemblerDebugLevel  = "armgcccpp.preprocessingassembler.debugging.DebugLevel";

        /// <summary>
        /// The member name is spelled "Announce", but the value keeps "AnounceVersion", the same
        /// spelling as the plain assembler key. The value text is what gets matched, so keep it as
        /// written.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerAnnounceVersion  = "armgcc.preprocessingassembler.general.AnounceVersion";
        public const string Cpp32PreprocessingAssemblerAnnounceVersion = "armgcccpp.preprocessingassembler.general.AnounceVersion";       

        /// <summary>
        /// Free-form flags for the preprocessing assembler. These are separate from AssemblerFlags
        /// under the plain assembler.
        /// </summary>
        public const string Gcc32PreprocessingAssemblerFlags = "armgcc.preprocessingassembler.general.AssemblerFlags";
        public const string Cpp32PreprocessingAssemblerFlags = "armgcccpp.preprocessingassembler.general.AssemblerFlags";

        /// <summary>
        /// Duplicate name for Gcc32PreprocessingAssemblerIncludes. Both values are the same key
        /// string.
        /// </summary>
        public const string PreprocessingAssemblerIncludePaths = "armgcc.preprocessingassembler.general.IncludePaths";
        /// <summary>
        /// Duplicate name for Cpp32PreprocessingAssemblerIncludes. Both values are the same key
        /// string.
        /// </summary>
        public const string CppPreprocessingAssemblerIncludePaths = "armgcccpp.preprocessingassembler.general.IncludePaths";

        /// <summary>
        /// Root prefix of every "armgcc.preprocessingassembler" key above and below.
        /// </summary>
        public const string PreprocessingAssembler = "armgcc.preprocessingassembler";
        /// <summary>
        /// Root prefix of every "armgcccpp.preprocessingassembler" key.
        /// </summary>
        public const string CppPreprocessingAssembler = "armgcccpp.preprocessingassembler";

		/// <summary>
		/// Symbol defines and undefines for the preprocessing assembler. These are kept apart from
		/// both the compiler symbols and the plain assembler symbols.
		/// </summary>
		public const string Gcc32PreprocessingAssemblerDefSymbols = "armgcc.preprocessingassembler.symbols.DefSymbols";
		public const string Cpp32PreprocessingAssemblerDefSymbols = "armgcccpp.preprocessingassembler.symbols.DefSymbols";		
		public const string Gcc32PreprocessingAssemblerUnDefSymbols = "armgcc.preprocessingassembler.symbols.UndefSymbols";
		public const string Cpp32PreprocessingAssemblerUnDefSymbols = "armgcccpp.preprocessingassembler.symbols.UndefSymbols";

        // Linker Properties

        /// <summary>
        /// Boolean value to avoid using standard start file.
        /// If true, add parameter -DoNotUseStandardStartFiles
        /// </summary>
        public const string DoNotUseStandardFiles = "armgcc.linker.general.DoNotUseStandardStartFiles";
        /// <summary>
        /// Boolean value to avoid using default library.
        /// If true, add parameter -DoNotUseDefaultLibraries
        /// </summary>
        public const string DoNotUseDefaultLibraries = "armgcc.linker.general.DoNotUseDefaultLibraries";
        /// <summary>
        /// Boolean value to avoid using both default library and start file.
        /// If true, add parameter -NoStartupOrDefaultLibs
        /// </summary>
        public const string NoStartupOrDefaultLibs = "armgcc.linker.general.NoStartupOrDefaultLibs";
        /// <summary>
        /// Boolean value to control Debug Use.
        /// If true, add parameter -OmitAllSymbolInformation .
        /// </summary>
        public const string OmitAllSymbolInformation = "armgcc.linker.general.OmitAllSymbolInformation";
        /// <summary>
        /// Boolean value to generate shared ,ie dll output .
        /// If true, add parameter -NoSharedLibraries.
        /// </summary>
        public const string NoSharedLibraries = "armgcc.linker.general.NoSharedLibraries";
         /// <summary>
        /// Boolean value to generate map file .
        /// If true, add parameter -GenerateMAPFile.
        /// </summary>
        public const string GenerateMapFile = "armgcc.linker.general.GenerateMAPFile";
        /// <summary>
        /// Boolean value to use smaller standard C library instead of default library.
        /// If true, add parameter -UseNewlibNano   .
        /// </summary>
        public const string UseNewLibNano = "armgcc.linker.general.UseNewlibNano";
        /// <summary>
        /// Aditional spec, to use user defined spec file. add parameter -s --specs=&lt;path of file&gt;
        /// </summary>
        public const string AdditionalSpecs = "armgcc.linker.general.AdditionalSpecs";

        /// <summary>
        /// Garbage collect to remove unused section.
        /// If true, add parameter -GarbageCollectUnusedSections
        /// </summary>
        public const string GarbageCollectUnusedSections = "armgcc.linker.optimization.GarbageCollectUnusedSections";
        /// <summary>
        /// Parameter for Fast floating point library lookup table lookup plus linear approximation.
        /// If true, add parameter -EnableFastFloatingPointLibrary
        /// </summary>
        public const string EnableFastFloatingPointLibrary = "armgcc.linker.optimization.EnableFastFloatingPointLibrary";
        /// <summary>
        /// Parameter for Enable unsafe floating-point optimization
        /// If true, add parameter -EnableUnsafeMatchOptimizations
        /// </summary>
        public const string EnableUnsafeMatchOptimizations = "armgcc.linker.optimization.EnableUnsafeMatchOptimizations";
        /// <summary>
        /// Parameter for Enable Fast math library.
        /// If true, add parameter -EnableFastMath
        /// </summary>
        public const string EnableFastMath = "armgcc.linker.optimization.EnableFastMath";
        /// <summary>
        /// Parameter for controling Position independent code.
        /// If true, add parameter -GeneratePositionIndependentCode
        /// </summary>
        public const string GeneratePositionIndependentCode = "armgcc.linker.optimization.GeneratePositionIndependentCode";
        /// <summary>
        ///  Use previledge .data instead of ROM
        ///   eg: -set_data_ro off
        /// </summary>

        public const string PutReadOnlyDataInWritableDataSection = "armgcc.linker.optimization.PutReadOnlyDataInWritableDataSection";

        /// <summary>
        /// Segment settings. add parameter -Wl,-section-start=.[section name]=[start of flash section]
        /// eg: "-Wl,-section-start=.[section name]=0x00000"
        /// </summary>
        public const string FlashMemorySections = "armgcc.linker.memorysettings.Flash";
        /// <summary>
        /// Segment settings. add parameter -Wl,-section-start=.[section name]=[start of ram memory section]
        /// eg: "-Wl,-section-start=.[section name]=0x00000"
        /// </summary>
        public const string SramMemorySections = "armgcc.linker.memorysettings.Sram";
        /// <summary>
        /// Segment settings. add parameter -Wl,-section-start=.[section name]=[start of extenal memory section]
        /// eg: "-Wl,-section-start=.[section name]=0x00000"
        /// </summary>
        public const string ExternalRam = "armgcc.linker.memorysettings.ExternalRAM";

        /// <summary>
        /// Miscellaneous settings for user defined parameters.   add user provided parameters
        /// </summary>
        public const string LinkerFlags = "armgcc.linker.miscellaneous.LinkerFlags";
        /// <summary>
        /// Object file .o and library .a path to be added. add user provided path from this box.
        /// <para>
        /// eg: "${ProjectDir}\Debug\OBJ\f.o"
        /// </para>
        /// </summary>
        public const string OtherOptions = "armgcc.linker.miscellaneous.OtherOptions";
        /// <summary>
        /// Same as Other options for all build files
        /// </summary>
        public const string OtherObjects = "armgcc.linker.miscellaneous.OtherObjects";

        /// <summary>
        /// Linker file(.ld) to be provided.
        /// </summary>
        public const string LinkerScripts = "armgcc.linker.miscellaneous.LinkerScripts";

        // Linker Properties

        /// <summary>
        /// Boolean value to avoid using standard start file.
        /// If true, add parameter -DoNotUseStandardStartFiles
        /// </summary>
        public const string CppDoNotUseStandardFiles = "armgcccpp.linker.general.DoNotUseStandardStartFiles";
        /// <summary>
        /// Boolean value to avoid using default library.
        /// If true, add parameter -DoNotUseDefaultLibraries
        /// </summary>
        public const string CppDoNotUseDefaultLibraries = "armgcccpp.linker.general.DoNotUseDefaultLibraries";
        /// <summary>
        /// Boolean value to avoid using both default library and start file.
        /// If true, add parameter -NoStartupOrDefaultLibs
        /// </summary>
        public const string CppNoStartupOrDefaultLibs = "armgcccpp.linker.general.NoStartupOrDefaultLibs";
        /// <summary>
        /// Boolean value to control Debug Use.
        /// If true, add parameter -OmitAllSymbolInformation .
        /// </summary>
        public const string CppOmitAllSymbolInformation = "armgcccpp.linker.general.OmitAllSymbolInformation";
        /// <summary>
        /// Boolean value to generate shared ,ie dll output .
        /// If true, add parameter -NoSharedLibraries.
        /// </summary>
        public const string CppNoSharedLibraries = "armgcccpp.linker.general.NoSharedLibraries";
         /// <summary>
        /// Boolean value to generate map file .
        /// If true, add parameter -GenerateMAPFile.
        /// </summary>
        public const string CppGenerateMapFile = "armgcccpp.linker.general.GenerateMAPFile";
        /// <summary>
        /// Boolean value to use smaller standard C library instead of default library.
        /// If true, add parameter -UseNewlibNano   .
        /// </summary>
        public const string CppUseNewLibNano = "armgcccpp.linker.general.UseNewlibNano";
        /// <summary>
        /// Aditional spec, to use user defined spec file. add parameter -s --specs=&lt;path of file&gt;
        /// </summary>
        public const string CppAdditionalSpecs = "armgcccpp.linker.general.AdditionalSpecs";

        /// <summary>
        /// Garbage collect to remove unused section.
        /// If true, add parameter -GarbageCollectUnusedSections
        /// </summary>
        public const string CppGarbageCollectUnusedSections = "armgcccpp.linker.optimization.GarbageCollectUnusedSections";
        /// <summary>
        /// Parameter for Fast floating point library lookup table lookup plus linear approximation.
        /// If true, add parameter -EnableFastFloatingPointLibrary
        /// </summary>
        public const string CppEnableFastFloatingPointLibrary = "armgcccpp.linker.optimization.EnableFastFloatingPointLibrary";
        /// <summary>
        /// Parameter for Enable unsafe floating-point optimization
        /// If true, add parameter -EnableUnsafeMatchOptimizations
        /// </summary>
        public const string CppEnableUnsafeMatchOptimizations = "armgcccpp.linker.optimization.EnableUnsafeMatchOptimizations";
        /// <summary>
        /// Parameter for Enable Fast math library.
        /// If true, add parameter -EnableFastMath
        /// </summary>
        public const string CppEnableFastMath = "armgcccpp.linker.optimization.EnableFastMath";
        /// <summary>
        /// Parameter for controling Position independent code.
        /// If true, add parameter -GeneratePositionIndependentCode
        /// </summary>
        public const string CppGeneratePositionIndependentCode = "armgcccpp.linker.optimization.GeneratePositionIndependentCode";

        /// <summary>
        ///  Use previledge .data instead of ROM
        ///   eg: -set_data_ro off
        /// </summary>
        public const string CppPutReadOnlyDataInWritableDataSection = "armgcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";

        /// <summary>
        /// Segment settings. add parameter -Wl,-section-start=.[section name]=[start of flash section]
        /// eg: "-Wl,-section-start=.[section name]=0x00000"
        /// </summary>
        public const string CppFlashMemorySections = "armgcccpp.linker.memorysettings.Flash";
        /// <summary>
        /// Segment settings. add parameter -Wl,-section-start=.[section name]=[start of ram memory section]
        /// eg: "-Wl,-section-start=.[section name]=0x00000"
        /// </summary>
        public const string CppSramMemorySections = "armgcccpp.linker.memorysettings.Sram";
        /// <summary>
        /// Segment settings. add parameter -Wl,-section-start=.[section name]=[start of extenal memory section]
        /// eg: "-Wl,-section-start=.[section name]=0x00000"
        /// </summary>
        public const string CppExternalRam = "armgcccpp.linker.memorysettings.ExternalRAM";

        /// <summary>
        /// Miscellaneous settings for user defined parameters.   add user provided parameters
        /// </summary>
        public const string CppLinkerFlags = "armgcccpp.linker.miscellaneous.LinkerFlags";
        /// <summary>
        /// Object file .o and library .a path to be added. add user provided path from this box.
        /// <para>
        /// eg: "${ProjectDir}\Debug\OBJ\f.o"
        /// </para>
        /// </summary>
        public const string CppOtherOptions = "armgcccpp.linker.miscellaneous.OtherOptions";
        /// <summary>
        /// Same as Other options for all build files
        /// </summary>
        public const string CppOtherObjects = "armgcccpp.linker.miscellaneous.OtherObjects";

        /// <summary>
        /// Linker file(.ld) to be provided.
        /// </summary>
        public const string CppLinkerScripts = "armgcccpp.linker.miscellaneous.LinkerScripts";
    }
}
