/*
 * Holds the Eclipse nature identifiers that decide how a project is wrapped, and the abstract
 * mapper whose table turns AVR32 Studio option keys into Studio 5 tool chain identifiers. Subclass
 * constructors add their entries after the field initializer has filled the C compiler keys.
 * GetAVRStudio5ToolChainID first tries the exact key, then a rewrite of avr32 to gnu, then a
 * rewrite of gnu to avr32. Each rewrite also drops a '.release' part and then a '.debug' part, and
 * the method returns null only when every attempt fails.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    /// <summary>
    /// Nature strings are compared by exact, case-sensitive equality with a project's natures; the
    /// factory uses the make and managed build ones and the finder uses the avr32 one.
    /// </summary>
    public class Avr32Constants
    {
        public static readonly string avr32ProjectNature = "com.teltarex.avr32.core.nature";
        public static readonly string makeNature = "org.eclipse.cdt.make.core.makeNature";
        public static readonly string managedBuildNature = "org.eclipse.cdt.managedbuilder.core.managedBuildNature";
        public static readonly string ccNature = "org.eclipse.cdt.core.ccnature";
    }  
   
    /// <summary>
    /// Handles mappings from AVR 32 Studio Tool Chain listings, to a predefined AVRStudio toolchain
    /// mapping must be made statically due to the tree structure of the Tool Chain.
    /// Does not include:
    /// --------------------------------
    /// gnu.c.compiler.option.optimization.other
    /// </summary>
    public abstract class AVR32ToStudio5ToolChainMapper
    {
        /// <summary>
        /// Tool Chain Mapping to AVR Studio 5 Project, Static, maps from AVR32 Studio .cproject file to IDE ID's, under the VisualStudion Prefixed avr32gcc config. 
        /// </summary>        
        public Dictionary<string, string> ToolChainMap = new Dictionary<string, string>()
        {
            {"gnu.c.compiler.option.preprocessor.nostdinc",     "avr32gcc.compiler.preprocessor.DoNotSearchSystemDirectories"},
                 
            {"gnu.c.compiler.option.preprocessor.preprocess",   "avr32gcc.compiler.preprocessor.PreprocessOnly"},
            {"gnu.c.compiler.option.preprocessor.def.symbols",  "avr32gcc.compiler.symbols.DefSymbols"},
            {"gnu.c.compiler.option.preprocessor.undef.symbol",  "avr32gcc.compiler.preprocessor.UndefSymbols"},
            {"gnu.c.compiler.option.include.paths",             "avr32gcc.compiler.directories.IncludePaths"},      

            {"gnu.c.compiler.option.optimization.level", "avr32gcc.compiler.optimization.level"},
            {"gnu.c.compiler.option.optimization.flags", "avr32gcc.compiler.optimization.OtherFlags"},
            {"avr32.c.compiler.optimization.PrepareFunctionsForGarbageCollection", "avr32gcc.compiler.optimization.PrepareFunctionsForGarbageCollection"},
            {"avr32.c.compiler.option.mfast-float", "avr32gcc.compiler.optimization.EnableFastFloatingPointLibrary"},
            {"avr32.c.compiler.option.funsafe-math-optimizations", "avr32gcc.compiler.optimization.EnableUnsafeMatchOptimizations"},
            {"avr32.c.compiler.option.ffast-math", "avr32gcc.compiler.optimization.EnableFastMath"},
            {"avr32.c.compiler.option.fpic", "avr32gcc.compiler.optimization.GeneratePositionIndependentCode"},
            {"avr32.c.compiler.option.masm-addr-pseudos", "avr32gcc.compiler.optimization.UseAssemblerForPseudoInstructions"},
            {"avr32.c.compiler.option.mforce-double-align", "avr32gcc.compiler.optimization.ForceDoubleWordAlignment"},
            {"avr32.c.compiler.option.mimm-in-const-pool", "avr32gcc.compiler.optimization.PutLargeImmediatesInConstPool"},
            {"avr32.c.compiler.option.mno-init-got", "avr32gcc.compiler.optimization.DoNotInitializeGotRegisterBeforeUsing"},
            {"avr32.c.compiler.option.muse-rodata-section", "avr32gcc.compiler.optimization.UseSectionRoDataForReadOnlyData"},
            {"gnu.c.compiler.option.debugging.level", "avr32gcc.compiler.optimization.DebugLevel"},
            {"gnu.c.compiler.option.debugging.others", "avr32gcc.compiler.optimization.OtherDebuggingFlags"}, //Debug mode. only observed in Eclipse Debug Build mode
            {"gnu.c.compiler.option.debugging.other", "avr32gcc.compiler.optimization.OtherDebuggingFlags"},//Released mode, observed in .project for Eclipse Release file, without a matching observation in .cproject
            {"gnu.c.compiler.option.debugging.gprof", "avr32gcc.compiler.optimization.GenerateGprofInformation"},                      //no observed machine values.
            {"gnu.c.compiler.option.debugging.prof", "avr32gcc.compiler.optimization.GenerateProfInformation"},                        //no observed machine values 

            {"gnu.c.compiler.option.warnings.syntax", "avr32gcc.compiler.warnings.CheckSyntaxOnly"},
            {"gnu.c.compiler.option.warnings.pedantic", "avr32gcc.compiler.warnings.Pedantic"},
            {"gnu.c.compiler.option.warnings.pedantic.error", "avr32gcc.compiler.warnings.PedanticWarningsAsErrors"},
            {"gnu.c.compiler.option.warnings.nowarn", "avr32gcc.compiler.warnings.InhibitAllWarnings"},
            {"gnu.c.compiler.option.warnings.allwarn", "avr32gcc.compiler.warnings.AllWarnings"},
            {"gnu.c.compiler.option.warnings.toerrors", "avr32gcc.compiler.warnings.WarningsAsErrors"},

            {"gnu.c.compiler.option.misc.other", "avr32gcc.compiler.miscellaneous.OtherFlags"},
            {"gnu.c.compiler.option.misc.verbose", "avr32gcc.compiler.miscellaneous.Verbose"},
            {"gnu.c.compiler.option.misc.ansi", "avr32gcc.compiler.miscellaneous.SupportAnsiPrograms"}
        };

        /// <summary>
        /// Returns a mapping from the AVR 32 Studio to the tool chain toolchain idenifier
        /// </summary>
        /// <param name="avr32SuperClassName"></param>
        /// <returns></returns>
        public string GetAVRStudio5ToolChainID(string avr32SuperClassName)
        {
            // Starts as null so that a miss leaves it null; TryGetValue also sets it to null
            // itself when the key is absent, and throws on a null key.
            string avrStudio5ID = null;
            ToolChainMap.TryGetValue(avr32SuperClassName, out avrStudio5ID);
            
            // A stored empty string counts as a hit here, so entries mapped to an empty string
            // skip the rewrites.
            if (avrStudio5ID == null)
            {
                // Example: 'avr32.c.compiler.option.debugging.level.release' misses, becomes
                // 'gnu.c.compiler.option.debugging.level' and returns the DebugLevel identifier.
                avrStudio5ID = TryWithCombinations(avr32SuperClassName, "avr32", "gnu");
            }

            if (avrStudio5ID == null)
            {
                // Runs only when the first rewrite found nothing, and starts again from the
                // unchanged argument, because the helper's changes stay local. For example,
                // 'gnu.c.compiler.option.fpic.debug' becomes 'avr32.c.compiler.option.fpic' and is
                // found.
                avrStudio5ID = TryWithCombinations(avr32SuperClassName, "gnu", "avr32");
            }

            // Null after all five possible lookups miss.
            return avrStudio5ID;
        }

        private string TryWithCombinations(string avr32SuperClassName, string key, string replace)
        {
            // Stays null unless one of the two lookups below hits.
            string avrStudio5ID = null;
            // Replace swaps every occurrence, not just the prefix, so avr32 or gnu anywhere in the
            // key is changed too.
            avr32SuperClassName = avr32SuperClassName.Replace(key, replace);
                
            //.release
            avr32SuperClassName = avr32SuperClassName.Replace(".release", "");
            // The '.release' part is removed before the first lookup and stays removed for the
            // '.debug' attempt, so a key carrying both parts can still match.
            ToolChainMap.TryGetValue(avr32SuperClassName, out avrStudio5ID);

            if (avrStudio5ID == null)
            {
                // Reached only on a miss; like the Replace above, it removes every '.debug' in the
                // key, not only a trailing one.
                avr32SuperClassName = avr32SuperClassName.Replace(".debug", "");
                ToolChainMap.TryGetValue(avr32SuperClassName, out avrStudio5ID);
            }

            return avrStudio5ID;
        }
    }
}
