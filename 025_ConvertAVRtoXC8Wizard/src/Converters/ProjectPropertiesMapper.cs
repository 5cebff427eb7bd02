/*
 * Maps AVR GCC toolchain option names onto XC8 option names for the options converter.
 * canAddDirectly turns an AVR name into a candidate XC8 name by text replacement and accepts it
 * only if the candidate is in this instance's list of known XC8 names. On a hit, the caller gets
 * back the new name and the original value list. The static table is the fallback for options that
 * fail that test: it pairs a full AVR name with a literal command-line flag, which the converter
 * appends to the miscellaneous settings. The converter always tries canAddDirectly first and then
 * looks in the table.
 */
using System.Collections.Generic;

namespace ConvertAVRtoXC8Wizard.Converters
{
    /// <summary>
    /// Each instance carries its own copy of the accepted target names, while every instance shares
    /// the static fallback table.
    /// </summary>
    public class ProjectPropertiesMapper
    {
        #region properties
        // Dictionary contain specific options which does not availble in XC8C or option name mismatches and has to add to the otherflags option.
        public static Dictionary<string, string> missedCompatibleOptions;

        // List of XC8 properties name.
        private List<string> xc8ToolchainPropertiesName = new List<string>() {
            #region xc8 toolchain properties
            "com.norvador.xc8.common",
            "com.norvador.xc8.common.general",
            "com.norvador.xc8.common.optimization.RelaxBranches",
            "com.norvador.xc8.OutputFiles",
            "com.norvador.xc8.common.outputfiles.hex",
            "com.norvador.xc8.common.outputfiles.eep",
            "com.norvador.xc8.common.outputfiles.usersignatures",
            "com.norvador.xc8.common.outputfiles.lss",
            "com.norvador.xc8.common.miscellaneous",
            "com.norvador.xc8.common.miscellaneous.CommonFlags",
            "com.norvador.xc8.compiler",
            "com.norvador.xc8.compiler.general",
            "com.norvador.xc8.compiler.general.CLanguageExp",
            "com.norvador.xc8.compiler.general.SubroutinesFunctionPrologues",
            "com.norvador.xc8.compiler.general.ChangeSPWithoutDisablingInterrupts",
            "com.norvador.xc8.compiler.general.ChangeDefaultCharTypeUnsigned",
            "com.norvador.xc8.compiler.general.ChangeDefaultBitFieldUnsigned",
            "com.norvador.xc8.compiler.general.CCI",
            "com.norvador.xc8.compiler.symbols",
            "com.norvador.xc8.compiler.symbols.DefSymbols",
            "com.norvador.xc8.compiler.preprocessor.UndefSymbols",
            "com.norvador.xc8.compiler.directories",
            "com.norvador.xc8.compiler.directories.IncludePaths",
            "com.norvador.xc8.compiler.optimization",
            "com.norvador.xc8.compiler.optimization.level",
            "com.norvador.xc8.compiler.optimization.PrepareFunctionsForGarbageCollection",
            "com.norvador.xc8.compiler.optimization.PrepareDataForGarbageCollection",
            "com.norvador.xc8.compiler.optimization.PackStructureMembers",
            "com.norvador.xc8.compiler.optimization.AllocateBytesNeededForEnum",
            "com.norvador.xc8.compiler.debugging",
            "com.norvador.xc8.compiler.optimization.DebugLevel",
            "com.norvador.xc8.compiler.warnings",
            "com.norvador.xc8.compiler.warnings.AllWarnings",
            "com.norvador.xc8.compiler.warnings.WarningsAsErrors",
            "com.norvador.xc8.compiler.warnings.Pedantic",
            "com.norvador.xc8.compiler.warnings.InhibitAllWarnings",
            "com.norvador.xc8.compiler.miscellaneous",
            "com.norvador.xc8.compiler.miscellaneous.OtherFlags",
            "com.norvador.xc8.compiler.miscellaneous.Verbose",
            "com.norvador.xc8.linker",
            "com.norvador.xc8.linker.general",
            "com.norvador.xc8.linker.general.DoNotUseDefaultLibraries",
            "com.norvador.xc8.linker.general.GenerateMAPFile",
            "com.norvador.xc8.linker.general.UseVprintfLibrary",
            "com.norvador.xc8.linker.libraries",
            "com.norvador.xc8.linker.libraries.Libraries",
            "com.norvador.xc8.linker.libraries.LibrarySearchPaths",
            "com.norvador.xc8.linker.optimization",
            "com.norvador.xc8.linker.optimization.GarbageCollectUnusedSections",
            "com.norvador.xc8.linker.miscellaneous",
            "com.norvador.xc8.linker.miscellaneous.LinkerFlags",
            "com.norvador.xc8.assembler",
            "com.norvador.xc8.assembler.miscellaneous",
            "com.norvador.xc8.assembler.general.IncludePaths",
            "com.norvador.xc8.assembler.debugging.DebugLevel",
            "com.norvador.xc8.assembler.miscellaneous.AssemblerFlags",
            "com.norvador.xc8.archiver",
            "com.norvador.xc8.archiver.general",
            "com.norvador.xc8.archiver.general.ArchiverFlags"
            #endregion
        };
        #endregion

        #region constructor
        /// <summary>
        /// Runs once, before the first instance is made or the static field is first read, so the
        /// table is filled before the converter's TryGetValue lookups. Keys match exactly and
        /// case-sensitively. The Flash, Sram and Eeprom entries share one flag and differ only in
        /// the option values written after it.
        /// </summary>
        static ProjectPropertiesMapper()
        {
            // Keys are full AVR option names and values are literal flags appended to the
            // miscellaneous settings. The memory-setting flags end in "=", so the converter writes
            // each of the option's values (an address, or a section and its address) after them.
            missedCompatibleOptions = new Dictionary<string, string>()
            {
                {"avrgcc.compiler.preprocessor.DoNotSearchSystemDirectories","-nostdinc" },
                {"avrgcc.compiler.preprocessor.PreprocessOnly","-E" },
                {"avrgcc.compiler.warnings.ExtraWarnings","-Wextra" },
                {"avrgcc.compiler.warnings.Undefined","-Wundef" },
                {"avrgcc.compiler.warnings.CheckSyntaxOnly","-fsyntax-only" },
                {"avrgcc.compiler.warnings.PedanticWarningsAsErrors","-pedantic-errors" },
                {"avrgcc.compiler.miscellaneous.CompileOnly","-c" },
                {"avrgcc.compiler.miscellaneous.SupportAnsiPrograms","-ansi"},
                {"avrgcc.compiler.miscellaneous.DoNotDeleteTemporaryFiles","-save-temps" },
                {"avrgcc.linker.general.DoNotUseStandardStartFiles","-nostartfiles" },
                {"avrgcc.linker.general.NoStartupOrDefaultLibs","-nostdlib" },
                {"avrgcc.linker.general.OmitAllSymbolInformation","-Wl,-s" },
                {"avrgcc.linker.general.NoSharedLibraries","-Wl,-static" },
                {"avrgcc.linker.optimization.PutReadOnlyDataInWritableDataSection","--rodata-writable" },
                {"avrgcc.linker.memorysettings.InitialStack","-Wl,--defsym=__stack=" },
                {"avrgcc.linker.memorysettings.Flash","-Wl,-section-start=" },
                {"avrgcc.linker.memorysettings.Sram","-Wl,-section-start=" },
                {"avrgcc.linker.memorysettings.Eeprom","-Wl,-section-start=" },
                {"avrgcc.assembler.general.AnounceVersion","-v" }
            };
        }
        #endregion
        #region methods

        /// <summary>
        /// check the avr option can directly added to xc8
        /// </summary>
        /// <param name="avrPropName"> avr option defines name</param>
        /// <param name="avrPropValue">avr options value</param>
        /// <param name="xc8prop">xc8 propeties which is compatible to avr</param>
        /// <returns>if true, current option is compatable and not need to add to otherflag</returns>
        public bool canAddDirectly(string avrPropName, List<string> avrPropValue, out ProjectProperty xc8prop)
        {
            // The result stays false unless the rewritten name is found in the list.
            bool canAddDirect = false;
            // The out parameter is given a new, empty property even on a miss, so callers get an
            // object with unset fields rather than null. Read it only when the method returns
            // true.
            xc8prop = new ProjectProperty();

            // Replace rewrites every occurrence of "avrgcc", not only the prefix. For example,
            // "avrgcc.compiler.warnings.Pedantic" becomes
            // "com.norvador.xc8.compiler.warnings.Pedantic". The match is case-sensitive, and a
            // null name throws.
            var xc8PropName = avrPropName.Replace("avrgcc", "com.norvador.xc8");
            // List.Contains compares each entry in turn by ordinal string equality. Worked miss:
            // "avrgcc.linker.memorysettings.Flash" becomes "...xc8.linker.memorysettings.Flash",
            // which is not listed, so false is returned. The converter then finds that key in the
            // static table and uses its section-start flag.
            if (xc8ToolchainPropertiesName.Contains(xc8PropName))
            {
                // Both the new name and the unchanged AVR value list go back to the caller, which
                // stores them under that name and replaces any value already there.
                xc8prop.xc8PropertyName = xc8PropName;
                xc8prop.avrCompatibleValue = avrPropValue;
                canAddDirect = true;
                return canAddDirect;
            }
            // Miss path: the name has no listed XC8 counterpart and the out property keeps its
            // empty state.
            return canAddDirect;
        }
        #endregion
    }
}
