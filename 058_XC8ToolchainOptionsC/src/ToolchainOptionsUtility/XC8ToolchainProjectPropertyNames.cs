/*
 * Defines the property-key strings for XC8 C toolchain options as public constants. A key is a
 * dotted path: a tool prefix such as com.norvador.xc8.compiler, then a group such as optimization,
 * then the option name. XC8ToolchainOptionsSerializer writes several of these constants into
 * ToolchainProperties and spells other keys as equal string literals. Changing a value here
 * therefore changes the key that the serializer's matching step writes into the project XML.
 */
namespace XC8ToolchainOptions.C.ToolchainOptionsUtility
{
    /// <summary>
    /// These are const fields, so other assemblies embed the values at compile time and need
    /// rebuilding to pick up a change.
    /// </summary>
    public class XC8ToolchainProjectPropertyNames
    {
        #region XC8 Compiler Options

        /// <summary>
        /// The bare compiler prefix, which every compiler option key below starts with.
        /// </summary>
        public const string Compiler = "com.norvador.xc8.compiler";
        public const string Miscellaneous = "com.norvador.xc8.compiler.miscellaneous.OtherFlags";
        public const string AllWarnings = "com.norvador.xc8.compiler.warnings.AllWarnings";
        public const string WarningsAsErrors = "com.norvador.xc8.compiler.warnings.WarningsAsErrors";
        public const string IncludePath = "com.norvador.xc8.compiler.directories.IncludePaths";
        public const string UndefSymbol = "com.norvador.xc8.compiler.preprocessor.UndefSymbols";
        /// <summary>
        /// DebugLevel sits under the optimization group rather than under DebuggingGroup's prefix,
        /// so matching by group prefix places it with optimization.
        /// </summary>
        public const string DebugLevel = "com.norvador.xc8.compiler.optimization.DebugLevel";
        public const string DefSymbol = "com.norvador.xc8.compiler.symbols.DefSymbols";
        public const string Optimization = "com.norvador.xc8.compiler.optimization.level";
        public const string Verbose = "com.norvador.xc8.compiler.miscellaneous.Verbose";
        public const string ChangeDefaultCharTypeUnsigned = "com.norvador.xc8.compiler.general.ChangeDefaultCharTypeUnsigned";
        public const string ChangeDefaultBitFieldUnsigned = "com.norvador.xc8.compiler.general.ChangeDefaultBitFieldUnsigned";
        public const string CCI = "com.norvador.xc8.compiler.general.CCI";
        public const string PackStructureMembers = "com.norvador.xc8.compiler.optimization.PackStructureMembers";
        public const string AllocateBytesNeededForEnum = "com.norvador.xc8.compiler.optimization.AllocateBytesNeededForEnum";
        public const string PrepareFunctionsForGarbageCollection = "com.norvador.xc8.compiler.optimization.PrepareFunctionsForGarbageCollection";
        /// <summary>
        /// This key has no group segment after the compiler prefix, so it starts with none of the
        /// group prefixes below.
        /// </summary>
        public const string PrepareDataForGarbageCollection = "com.norvador.xc8.compiler.PrepareDataForGarbageCollection";
        public const string Command = "com.norvador.xc8.compiler.Command";

        /// <summary>
        /// Group keys are prefixes of option keys; for example, MiscellaneousGroup plus
        /// ".OtherFlags" gives Miscellaneous.
        /// </summary>
        public const string MiscellaneousGroup = "com.norvador.xc8.compiler.miscellaneous";
        public const string AllOptions = "com.norvador.xc8.compiler.AllOptions";
        public const string GeneralGroup = "com.norvador.xc8.compiler.general";
        public const string SymbolGroup = "com.norvador.xc8.compiler.symbols";
        public const string DirectoryGroup = "com.norvador.xc8.compiler.directories";
        public const string OptimizationGroup = "com.norvador.xc8.compiler.optimization";
        public const string WarningGroup = "com.norvador.xc8.compiler.warnings";
        public const string DebuggingGroup = "com.norvador.xc8.compiler.debugging";

        #endregion

        #region XC8 Linker Options
        /// <summary>
        /// The serializer writes Libraries and LibrarySearchPaths through these constants, and the
        /// other linker keys through identical string literals.
        /// </summary>
        public const string Linker = "com.norvador.xc8.linker";
        public const string Libraries= "com.norvador.xc8.linker.libraries.Libraries";
        public const string LibrarySearchPaths = "com.norvador.xc8.linker.libraries.LibrarySearchPaths";
        public const string DoNotUseDefaultLibraries = "com.norvador.xc8.linker.general.DoNotUseDefaultLibraries";
        /// <summary>
        /// The constant's name differs from its key: EnablePrintfSupport holds the
        /// UseVprintfLibrary key.
        /// </summary>
        public const string EnablePrintfSupport = "com.norvador.xc8.linker.general.UseVprintfLibrary";
        public const string GenerateMapFile = "com.norvador.xc8.linker.general.GenerateMAPFile";
        public const string GarbageCollectUnusedSections = "com.norvador.xc8.linker.optimization.GarbageCollectUnusedSections";
        public const string RelaxBranches = "com.norvador.xc8.linker.optimization.RelaxBranches";
        public const string LinkerCommonFlags = "com.norvador.xc8.linker.miscellaneous.OtherCommonFlags";
        public const string LinkerFlags = "com.norvador.xc8.linker.miscellaneous.LinkerFlags";
        public const string MemorySummary= "com.norvador.xc8.linker.miscellaneous.MemorySummary";
        #endregion

        #region XC8 Assembler Options

        /// <summary>
        /// The assembler include-path and debug-level keys have their own prefix, separate from the
        /// compiler keys with similar option names.
        /// </summary>
        public const string Assembler = "com.norvador.xc8.assembler";
        public const string AssemblerFlags = "com.norvador.xc8.assembler.miscellaneous.AssemblerFlags";
        public const string AssemblerIncludePaths = "com.norvador.xc8.assembler.general.IncludePaths";
        public const string AssemblerDebugLevel = "com.norvador.xc8.assembler.debugging.DebugLevel";

        #endregion

        #region XC8 Archiver Options

        public const string Archiver = "com.norvador.xc8.archiver";
        /// <summary>
        /// The singular constant name holds a key ending in ArchiverFlags. The serializer writes
        /// the archiver's miscellaneous settings under this same string.
        /// </summary>
        public const string ArchiverFlag = "com.norvador.xc8.archiver.general.ArchiverFlags";

        #endregion

        #region XC8 Common Options
        /// <summary>
        /// This group key uses "Common" with a capital C, while the option keys below use a
        /// lowercase "common", so a case-sensitive comparison does not treat it as their prefix.
        /// </summary>
        public const string CommonOptions = "com.norvador.xc8.Common";
        public const string CommonDevice = "com.norvador.xc8.common.Device";
        /// <summary>
        /// This key differs from the linker's RelaxBranches key only in its prefix; the two are
        /// separate properties.
        /// </summary>
        public const string mRelax = "com.norvador.xc8.common.optimization.RelaxBranches";
        public const string CommonFlags = "com.norvador.xc8.common.miscellaneous.CommonFlags";
        #endregion

        #region XC8 Output File Options  

        /// <summary>
        /// The output-file option keys sit under the common prefix, not under this OutputFiles key.
        /// </summary>
        public const string OutputFiles = "com.norvador.xc8.OutputFiles";
        public const string GenerateHex = "com.norvador.xc8.common.outputfiles.hex";
        public const string GenerateEEP = "com.norvador.xc8.common.outputfiles.eep";
        public const string GenerateLSS = "com.norvador.xc8.common.outputfiles.lss";
        public const string GenerateUserSignatures = "com.norvador.xc8.common.outputfiles.usersignatures";
        #endregion
    }
}
