/*
 * Defines the string keys that name GCC toolchain settings. Most keys join a tool prefix
 * ("avrgcc.compiler", "avrgcc.linker", "avrgcc.assembler" or "avrgcc.archiver") to a group and a
 * setting name. The rest are "avrgcc.common" and output-file keys. ProjectToolchainOptionProvider
 * looks these keys up in a property dictionary and sorts the values into per-tool option objects.
 * The keys are const, so their text is compiled into every caller, and a changed value only takes
 * effect once callers are rebuilt.
 */
namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    public class GccToolchainConstants
    {
        /// <summary>
        /// Every compiler key below starts with this prefix. GetCompilerSettings collects each
        /// "avrgcc.compiler" key it does not handle itself, and is not on its exclusion list, into
        /// OtherProperties.
        /// </summary>
        public const string Compiler              = "avrgcc.compiler";
        public const string CompilerIncludePaths  = Compiler + ".directories.IncludePaths";
        /// <summary>
        /// The member name is spelled UndefSumbols, while the key text ends in "UndefSymbols".
        /// </summary>
        public const string UndefSumbols          = Compiler + ".preprocessor.UndefSymbols";
        public const string DebugLevel            = Compiler + ".optimization.DebugLevel";
        public const string DefSymbols            = Compiler + ".symbols.DefSymbols";
        public const string Optimization          = Compiler + ".optimization.level";
        /// <summary>
        /// This key is not on the compiler exclusion list, so it reaches the provider's
        /// OtherProperties through the prefix match. The same holds for the "general" flags,
        /// PackStructureMembers, AllocateBytesNeededForEnum and AllWarnings.
        /// </summary>
        public const string OptimizationMiscellaneous = Compiler + ".optimization.OtherFlags";
        public const string Verbose               = Compiler + ".miscellaneous.Verbose";
        public const string WarningsAsErrors      = Compiler + ".warnings.WarningsAsErrors";
        public const string ChangeDefaultCharTypeUnsigned = Compiler + ".general.ChangeDefaultCharTypeUnsigned";
        public const string ChangeDefaultBitFieldUnsigned = Compiler + ".general.ChangeDefaultBitFieldUnsigned";
        public const string PackStructureMembers          = Compiler + ".optimization.PackStructureMembers";
        public const string AllocateBytesNeededForEnum    = Compiler + ".optimization.AllocateBytesNeededForEnum";
        public const string CompilerMiscellaneous = Compiler + ".miscellaneous.OtherFlags";
        public const string AllWarnings           = Compiler + ".warnings.AllWarnings";
        /// <summary>
        /// Command, AllOptions and the group keys below are all on the compiler exclusion list, so
        /// none of them reaches OtherProperties. A group key is the prefix plus only the group
        /// name, for example "avrgcc.compiler.general".
        /// </summary>
        public const string Command               = Compiler + ".Command";
        public const string AllOptions            = Compiler + ".AllOptions";
        public const string GeneralGroup          = Compiler + ".general";
        public const string PreProcessorGroup     = Compiler + ".preprocessor";
        public const string SymbolGroup           = Compiler + ".symbols";
        public const string DirectoryGroup        = Compiler + ".directories";
        public const string OptimizationGroup     = Compiler + ".optimization";
        public const string DebuggingGroup        = Compiler + ".debugging";
        public const string WarningGroup          = Compiler + ".warnings";
        public const string CompilerMiscellaneousGroup = Compiler + ".miscellaneous";

        /// <summary>
        /// Linker keys are not gathered by prefix: GetLinkerSettings reads each one by its exact
        /// name.
        /// </summary>
        public const string Linker                = "avrgcc.linker";
        public const string Libraries             = Linker + ".libraries.Libraries";
        public const string LibrarySearchPaths    = Linker + ".libraries.LibrarySearchPaths";
        /// <summary>
        /// The member name and the key text differ: this key ends in "UseVprintfLibrary".
        /// </summary>
        public const string EnablePrintfSupport   = Linker + ".general.UseVprintfLibrary";
        public const string DoNotUseStandardFiles         = Linker + ".general.DoNotUseStandardStartFiles";
        public const string DoNotUseDefaultLibraries      = Linker + ".general.DoNotUseDefaultLibraries";
        public const string NoStartupOrDefaultLibs        = Linker + ".general.NoStartupOrDefaultLibs";
        public const string OmitAllSymbolInformation      = Linker + ".general.OmitAllSymbolInformation";
        public const string NoSharedLibraries             = Linker + ".general.NoSharedLibraries";
        public const string GenerateMapFile               = Linker + ".general.GenerateMAPFile";
        public const string GarbageCollectUnusedSections  = Linker + ".optimization.GarbageCollectUnusedSections";
        public const string PutReadOnlyDataInWritableDataSection  = Linker + ".optimization.PutReadOnlyDataInWritableDataSection";
        /// <summary>
        /// This is the linker's own relax key, kept apart from mRelax, which lives under
        /// "avrgcc.common".
        /// </summary>
        public const string RelaxBranches                 = Linker + ".optimization.RelaxBranches";
        public const string LinkerMiscellaneous   = Linker + ".miscellaneous.LinkerFlags";
        public const string InitialStack          = Linker + ".memorysettings.InitialStack";
        /// <summary>
        /// The member name is spelled FlashSegement; the key text ends in ".Flash".
        /// </summary>
        public const string FlashSegement         = Linker + ".memorysettings.Flash";
        public const string SramSegment           = Linker + ".memorysettings.Sram";
        public const string EepromSegment         = Linker + ".memorysettings.Eeprom";

        /// <summary>
        /// GetAssemblerSettings reads the four assembler keys by exact name.
        /// </summary>
        public const string Assembler             = "avrgcc.assembler";
        public const string AssemblerDebugLevel   = Assembler + ".debugging.DebugLevel";
        public const string AssemblerFlags        = Assembler + ".general.AssemblerFlags";
        public const string AssemblerAnounceVersion   = Assembler + ".general.AnounceVersion";
        public const string AssemblerIncludePaths = Assembler + ".general.IncludePaths";

        public const string Archiver              = "avrgcc.archiver";
        /// <summary>
        /// The only archiver key read; its first value becomes the archiver's miscellaneous
        /// settings.
        /// </summary>
        public const string ArchiverFlags = Archiver + ".general.ArchiverFlags";

        /// <summary>
        /// GetCommonOptions reads this key as a boolean, along with the output-file keys and
        /// mRelax.
        /// </summary>
        public const string ExternalRamMemoryOverflow       = "avrgcc.common.ExternalRamMemOvflw";

        public const string CommonDevice          = "avrgcc.common.Device";
        public const string CommonOptions         = "avrgcc.Common";
        public const string OutputFiles           = "avrgcc.OutputFiles";

        /// <summary>
        /// GetCommonOptions keeps each of these output-file keys only when its first value parses
        /// as a bool.
        /// </summary>
        public const string GenerateHex           = "avrgcc.common.outputfiles.hex";
        public const string GenerateLSS           = "avrgcc.common.outputfiles.lss";
        public const string GenerateEEP           = "avrgcc.common.outputfiles.eep";
        public const string GenerateSREC          = "avrgcc.common.outputfiles.srec";
        public const string GenerateUserSignatures = "avrgcc.common.outputfiles.usersignatures";
        public const string mRelax                = "avrgcc.common.optimization.RelaxBranches";
    }
}
