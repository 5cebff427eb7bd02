/*
 * Builds the option table for C++ projects. The base initializer's C compiler entries remain, and
 * this constructor adds C++ compiler, linker, assembler, preprocessing assembler and archiver
 * entries aimed at avr32gcccpp identifiers. Because the C compiler keys stay in the table, a C
 * compiler key looked up through this mapper still returns an avr32gcc identifier. Every key must
 * be distinct across the base initializer and these calls, since Dictionary.Add throws
 * ArgumentException on a repeat and the constructor would then fail.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class AVR32ToStudio5CppToolChainMapper : AVR32ToStudio5ToolChainMapper
    {
        public AVR32ToStudio5CppToolChainMapper()
            : base()
        {
            ToolChainMap.Add("gnu.cpp.compiler.option.preprocessor.nostdinc", "avr32gcccpp.compiler.preprocessor.DoNotSearchSystemDirectories");
            ToolChainMap.Add("gnu.cpp.compiler.option.preprocessor.preprocess", "avr32gcccpp.compiler.preprocessor.PreprocessOnly");
            // The C++ preprocessor keys end in plain def and undef, unlike the C table's
            // def.symbols and undef.symbol keys, so those C spellings with cpp put in do not match
            // here.
            ToolChainMap.Add("gnu.cpp.compiler.option.preprocessor.def", "avr32gcccpp.compiler.symbols.DefSymbols");
            // The undef target lives under compiler.preprocessor, while the def target above lives
            // under compiler.symbols; both mirror the C entries.
            ToolChainMap.Add("gnu.cpp.compiler.option.preprocessor.undef", "avr32gcccpp.compiler.preprocessor.UndefSymbols");
            ToolChainMap.Add("gnu.cpp.compiler.option.include.paths", "avr32gcccpp.compiler.directories.IncludePaths");

            ToolChainMap.Add("gnu.cpp.compiler.option.optimization.level", "avr32gcccpp.compiler.optimization.level");
            ToolChainMap.Add("gnu.cpp.compiler.option.optimization.flags", "avr32gcccpp.compiler.optimization.OtherFlags");
            // Keys for generic options use the gnu.cpp prefix and target-specific switches use
            // avr32.cpp, but a key given with the other prefix is still found through the
            // rewrites. For example, 'gnu.cpp.compiler.option.fpic' misses directly and through
            // the avr32-to-gnu rewrite, then the gnu-to-avr32 rewrite turns it into the fpic entry
            // below.
            ToolChainMap.Add("avr32.cpp.compiler.optimization.PrepareFunctionsForGarbageCollection", "avr32gcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection");
            ToolChainMap.Add("avr32.cpp.compiler.option.mfast-float", "avr32gcccpp.compiler.optimization.EnableFastFloatingPointLibrary");
            ToolChainMap.Add("avr32.cpp.compiler.option.funsafe-math-optimizations", "avr32gcccpp.compiler.optimization.EnableUnsafeMatchOptimizations");
            ToolChainMap.Add("avr32.cpp.compiler.option.ffast-math", "avr32gcccpp.compiler.optimization.EnableFastMath");
            ToolChainMap.Add("avr32.cpp.compiler.option.fpic", "avr32gcccpp.compiler.optimization.GeneratePositionIndependentCode");
            ToolChainMap.Add("avr32.cpp.compiler.option.masm-addr-pseudos", "avr32gcccpp.compiler.optimization.UseAssemblerForPseudoInstructions");
            ToolChainMap.Add("avr32.cpp.compiler.option.mforce-double-align", "avr32gcccpp.compiler.optimization.ForceDoubleWordAlignment");
            ToolChainMap.Add("avr32.cpp.compiler.option.mimm-in-const-pool", "avr32gcccpp.compiler.optimization.PutLargeImmediatesInConstPool");
            ToolChainMap.Add("avr32.cpp.compiler.option.mno-init-got", "avr32gcccpp.compiler.optimization.DoNotInitializeGotRegisterBeforeUsing");
            ToolChainMap.Add("avr32.cpp.compiler.option.muse-rodata-section", "avr32gcccpp.compiler.optimization.UseSectionRoDataForReadOnlyData");

            // The debugging keys point at identifiers under compiler.optimization, not under a
            // debugging group, in the same way as the C entries.
            ToolChainMap.Add("gnu.cpp.compiler.option.debugging.level", "avr32gcccpp.compiler.optimization.DebugLevel");
            ToolChainMap.Add("gnu.cpp.compiler.option.debugging.others", "avr32gcccpp.compiler.optimization.OtherDebuggingFlags"); //only found in debug mode
            // The others and other spellings are separate keys that lead to the same
            // OtherDebuggingFlags identifier, so either form found in a project resolves.
            ToolChainMap.Add("gnu.cpp.compiler.option.debugging.other", "avr32gcccpp.compiler.optimization.OtherDebuggingFlags");
            ToolChainMap.Add("gnu.cpp.compiler.option.debugging.gprof", "avr32gcccpp.compiler.optimization.GenerateGprofInformation");
            ToolChainMap.Add("gnu.cpp.compiler.option.debugging.prof", "avr32gcccpp.compiler.optimization.GenerateProfInformation");

            ToolChainMap.Add("gnu.cpp.compiler.option.warnings.syntax", "avr32gcccpp.compiler.warnings.CheckSyntaxOnly");
            ToolChainMap.Add("gnu.cpp.compiler.option.warnings.pedantic", "avr32gcccpp.compiler.warnings.Pedantic");
            ToolChainMap.Add("gnu.cpp.compiler.option.warnings.pedantic.error", "avr32gcccpp.compiler.warnings.PedanticWarningsAsErrors");
            ToolChainMap.Add("gnu.cpp.compiler.option.warnings.nowarn", "avr32gcccpp.compiler.warnings.InhibitAllWarnings");
            ToolChainMap.Add("gnu.cpp.compiler.option.warnings.allwarn", "avr32gcccpp.compiler.warnings.AllWarnings");
            ToolChainMap.Add("gnu.cpp.compiler.option.warnings.toerrors", "avr32gcccpp.compiler.warnings.WarningsAsErrors");

            // The C++ miscellaneous keys are other.verbose and other.other, whereas the C table
            // uses misc.verbose and misc.other; no C++ counterpart of misc.ansi is added.
            ToolChainMap.Add("gnu.cpp.compiler.option.other.verbose", "avr32gcccpp.compiler.miscellaneous.Verbose");
            ToolChainMap.Add("gnu.cpp.compiler.option.other.other", "avr32gcccpp.compiler.miscellaneous.OtherFlags");

            // A lookup with a trailing '.release' or '.debug', such as
            // 'gnu.cpp.link.option.libs.debug', loses the suffix in the first rewrite and lands on
            // the libs entry.
            ToolChainMap.Add("gnu.cpp.link.option.nostart", "avr32gcccpp.linker.general.DoNotUseStandardStartFiles");
            ToolChainMap.Add("gnu.cpp.link.option.nodeflibs", "avr32gcccpp.linker.general.DoNotUseDefaultLibraries");
            ToolChainMap.Add("gnu.cpp.link.option.nostdlibs", "avr32gcccpp.linker.general.NoStartupOrDefaultLibs");
            ToolChainMap.Add("gnu.cpp.link.option.strip", "avr32gcccpp.linker.general.OmitAllSymbolInformation");
            ToolChainMap.Add("gnu.cpp.link.option.noshared", "avr32gcccpp.linker.general.NoSharedLibraries");
            ToolChainMap.Add("gnu.cpp.link.option.libs", "avr32gcccpp.linker.libraries.Libraries");
            ToolChainMap.Add("gnu.cpp.link.option.paths", "avr32gcccpp.linker.libraries.LibrarySearchPaths");
            ToolChainMap.Add("gnu.cpp.link.option.flags", "avr32gcccpp.linker.miscellaneous.LinkerFlags");  //released, debug case
            ToolChainMap.Add("gnu.cpp.link.option.other", "avr32gcccpp.linker.miscellaneous.OtherOptions");
            ToolChainMap.Add("gnu.cpp.link.option.userobjs", "avr32gcccpp.linker.miscellaneous.OtherObjects");
            // An empty-string target is a stored value, so the lookup returns it directly and the
            // caller gets an empty identifier rather than null.
            ToolChainMap.Add("gnu.cpp.link.option.shared", "");
            ToolChainMap.Add("gnu.cpp.link.option.soname", "");
            ToolChainMap.Add("gnu.cpp.link.option.implname", "");
            ToolChainMap.Add("gnu.cpp.link.option.defname", "");
            ToolChainMap.Add("avr32.cpp.linker.option.gc-sections", "avr32gcccpp.linker.optimization.GarbageCollectUnusedSections");
            ToolChainMap.Add("avr32.cpp.linker.option.mfast-float", "avr32gcccpp.linker.optimization.EnableFastFloatingPointLibrary");
            ToolChainMap.Add("avr32.cpp.linker.option.funsafe-math-optimizations", "avr32gcccpp.linker.optimization.EnableUnsafeMatchOptimizations");
            ToolChainMap.Add("avr32.cpp.linker.option.ffast-math", "avr32gcccpp.linker.optimization.EnableFastMath");
            ToolChainMap.Add("avr32.cpp.linker.option.fpic", "avr32gcccpp.linker.optimization.GeneratePositionIndependentCode");
            ToolChainMap.Add("avr32.cpp.linker.option.rodata-writable", "avr32gcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection");
            ToolChainMap.Add("avr32.cpp.linker.option.direct-data", "avr32gcccpp.linker.optimization.AllowDirectReferencesToDataSection");

            // These gnu.both and avr32.both keys are the same strings the C mapper adds. Each
            // instance has its own dictionary, so the identical keys do not clash, and here they
            // resolve to avr32gcccpp identifiers.
            ToolChainMap.Add("gnu.both.asm.option.flags", "avr32gcccpp.assembler.general.AssemblerFlags");
            ToolChainMap.Add("gnu.both.asm.option.include.paths", "avr32gcccpp.assembler.general.IncludePaths");
            ToolChainMap.Add("gnu.both.asm.option.warnings.nowarn", "avr32gcccpp.assembler.general.SuppressWarnings");
            ToolChainMap.Add("gnu.both.asm.option.version", "avr32gcccpp.assembler.general.AnounceVersion");
            // Asked with the gnu prefix, this debug-level key is reached by the gnu-to-avr32
            // rewrite after the direct lookup and the avr32-to-gnu rewrite miss.
            ToolChainMap.Add("avr32.both.asm.option.debugging.level", "avr32gcccpp.assembler.debugging.DebugLevel");    //enum

            ToolChainMap.Add("avr32.both.preprocessor.option.flags", "avr32gcccpp.preprocessingassembler.general.AssemblerFlags");
            ToolChainMap.Add("avr32.both.preprocessor.option.paths", "avr32gcccpp.preprocessingassembler.general.IncludePaths");
            ToolChainMap.Add("gnu.both.preprocessor.option.warnings.nowarn", "avr32gcccpp.preprocessingassembler.general.SuppressWarnings");
            ToolChainMap.Add("gnu.both.preprocessor.option.version", "avr32gcccpp.preprocessingassembler.general.AnounceVersion");
            ToolChainMap.Add("avr32.both.preprocessor.option.debugging.level", "avr32gcccpp.preprocessingassembler.debugging.DebugLevel");    //enum

            ToolChainMap.Add("gnu.both.lib.option.flags", "avr32gcccpp.archiver.general.ArchiverFlags");
        }
    }
}
