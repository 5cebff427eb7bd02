/*
 * Extends the shared compiler table with the C linker, assembler, preprocessing assembler and
 * archiver entries, so that one instance maps C project option keys to avr32gcc identifiers.
 * Dictionary.Add throws on a key already present. None of these keys may therefore repeat one
 * another or one from the base field initializer, which runs before this body.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class AVR32ToStudio5CToolChainMapper : AVR32ToStudio5ToolChainMapper
    {
        public AVR32ToStudio5CToolChainMapper()
            : base()
        {
            ToolChainMap.Add("gnu.c.link.option.nostart", "avr32gcc.linker.general.DoNotUseStandardStartFiles");
            ToolChainMap.Add("gnu.c.link.option.nodeflibs", "avr32gcc.linker.general.DoNotUseDefaultLibraries");
            ToolChainMap.Add("gnu.c.link.option.nostdlibs", "avr32gcc.linker.general.NoStartupOrDefaultLibs");
            ToolChainMap.Add("gnu.c.link.option.strip", "avr32gcc.linker.general.OmitAllSymbolInformation");
            ToolChainMap.Add("gnu.c.link.option.noshared", "avr32gcc.linker.general.NoSharedLibraries");
            ToolChainMap.Add("gnu.c.link.option.libs", "avr32gcc.linker.libraries.Libraries");
            ToolChainMap.Add("gnu.c.link.option.paths", "avr32gcc.linker.libraries.LibrarySearchPaths");
            // Only the ldflags spelling is recognised for C; 'gnu.c.link.option.flags' finds no
            // entry and neither rewrite reaches this one, so it yields null.
            ToolChainMap.Add("gnu.c.link.option.ldflags", "avr32gcc.linker.miscellaneous.LinkerFlags"); //released , debug case
            ToolChainMap.Add("gnu.c.link.option.other", "avr32gcc.linker.miscellaneous.OtherOptions");
            ToolChainMap.Add("gnu.c.link.option.userobjs", "avr32gcc.linker.miscellaneous.OtherObjects");
            // These four map to an empty string, not null, so GetAVRStudio5ToolChainID returns the
            // empty string for them at once and tries no key rewrites.
            ToolChainMap.Add("gnu.c.link.option.shared", "");
            ToolChainMap.Add("gnu.c.link.option.soname", "");
            ToolChainMap.Add("gnu.c.link.option.implname", "");
            ToolChainMap.Add("gnu.c.link.option.defname", "");
            // Linker optimization keys use the avr32 prefix, so a gnu-prefixed form such as
            // 'gnu.c.linker.option.fpic' still reaches them through the second, gnu-to-avr32
            // rewrite.
            ToolChainMap.Add("avr32.c.linker.option.gc-sections", "avr32gcc.linker.optimization.GarbageCollectUnusedSections");
            ToolChainMap.Add("avr32.c.linker.option.mfast-float", "avr32gcc.linker.optimization.EnableFastFloatingPointLibrary");
            ToolChainMap.Add("avr32.c.linker.option.funsafe-math-optimizations", "avr32gcc.linker.optimization.EnableUnsafeMatchOptimizations");
            ToolChainMap.Add("avr32.c.linker.option.ffast-math", "avr32gcc.linker.optimization.EnableFastMath");
            ToolChainMap.Add("avr32.c.linker.option.fpic", "avr32gcc.linker.optimization.GeneratePositionIndependentCode");
            ToolChainMap.Add("avr32.c.linker.option.rodata-writable", "avr32gcc.linker.optimization.PutReadOnlyDataInWritableDataSection");
            ToolChainMap.Add("avr32.c.linker.option.direct-data", "avr32gcc.linker.optimization.AllowDirectReferencesToDataSection");

            // The gnu.both and avr32.both keys are shared names for C and C++ projects; each
            // mapper sends them to its own identifier prefix.
            ToolChainMap.Add("gnu.both.asm.option.flags", "avr32gcc.assembler.general.AssemblerFlags");
            ToolChainMap.Add("gnu.both.asm.option.include.paths", "avr32gcc.assembler.general.IncludePaths");
            ToolChainMap.Add("gnu.both.asm.option.warnings.nowarn", "avr32gcc.assembler.general.SuppressWarnings");
            ToolChainMap.Add("gnu.both.asm.option.version", "avr32gcc.assembler.general.AnounceVersion");
            // A lookup of 'gnu.both.asm.option.debugging.level' misses directly, then its
            // gnu-to-avr32 rewrite finds this entry.
            ToolChainMap.Add("avr32.both.asm.option.debugging.level", "avr32gcc.assembler.debugging.DebugLevel"); //enum

            ToolChainMap.Add("avr32.both.preprocessor.option.flags", "avr32gcc.preprocessingassembler.general.AssemblerFlags");
            ToolChainMap.Add("avr32.both.preprocessor.option.paths", "avr32gcc.preprocessingassembler.general.IncludePaths");
            ToolChainMap.Add("gnu.both.preprocessor.option.warnings.nowarn", "avr32gcc.preprocessingassembler.general.SuppressWarnings");
            ToolChainMap.Add("gnu.both.preprocessor.option.version", "avr32gcc.preprocessingassembler.general.AnounceVersion");
            ToolChainMap.Add("avr32.both.preprocessor.option.debugging.level", "avr32gcc.preprocessingassembler.debugging.DebugLevel");    //enum

            ToolChainMap.Add("gnu.both.lib.option.flags", "avr32gcc.archiver.general.ArchiverFlags");
        }
    }
}
