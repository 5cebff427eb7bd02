/*
 * Builds the default option sets for the compiler, linker, assembler, preprocessor and archiver
 * tools of an AVR32 Studio project, for the "debug" and "release" configurations only. Each public
 * getter lower-cases the configuration name, returns null for any other name, and then delegates
 * to a private builder. Every call builds a new AVR32StudioToolChainProperties with new entries,
 * so callers can overwrite values through SetProperty without affecting later calls. Entries are
 * keyed by superclass ids whose "gnu" and "avr32" segments are ignored when looking them up, so
 * the prefix used on each id does not affect matching.
 */
using System.Collections.Generic;
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public static class AVR32StudioToolchainDefaultPropeties
    {
        /// <summary>
        /// Configuration names recognised by every getter, stored in lower case because the getters
        /// lower-case their input before checking.
        /// </summary>
        private static List<string> configlist = null;

        static AVR32StudioToolchainDefaultPropeties()
        {
            configlist = new List<string>() { "debug", "release" };
        }

        /// <summary>
        /// Example: "Debug" and "RELEASE" are accepted after lower-casing, while a custom name such
        /// as "Test" yields null, which callers must handle. A null configuration name throws on
        /// ToLower.
        /// </summary>
        public static AVR32StudioToolChainProperties GetCompilerToolChainDefaults(string configurationName, string language)
        {
            string config = configurationName.ToLower();
            if(!(configlist.Contains(config)))
            {
                return null;
            }
            // The lower-cased name is passed on, because the builders compare it with "debug"
            // exactly to choose optimization and debug levels.
            return ConstructLanguageDependentCompilerDefaults(config,language);
         } 

        /// <summary>
        /// Same configuration check as the compiler getter. The linker set also depends on the
        /// language, which selects the flags id.
        /// </summary>
        public static AVR32StudioToolChainProperties GetLinkerToolChainDefaults(string configurationName, string language)
        {
            string config = configurationName.ToLower();
            if (!(configlist.Contains(config)))
            {
                return null;
            }
            return ConstructLanguageDependentLinkerDefaults(config, language);
        }

        /// <summary>
        /// Assembler ids are fixed to "both", so this set comes out the same for every language.
        /// </summary>
        public static AVR32StudioToolChainProperties GetAssemblerToolChainDefaults(string configurationName, string language)
        {
            string config = configurationName.ToLower();
            if (!(configlist.Contains(config)))
            {
                return null;
            }
            return ConstructAssemblerDefaults(config);
        }

        /// <summary>
        /// Same configuration check. The builder's keys use the "both.preprocessor" segment, which
        /// keeps them apart from the compiler's preprocessor entries after truncation.
        /// </summary>
        public static AVR32StudioToolChainProperties GetPreprocessorToolChainDefaults(string configurationName, string language)
        {
            string config = configurationName.ToLower();
            if (!(configlist.Contains(config)))
            {
                return null;
            }
            return ConstructPreprocessorDefaults(config);
        }

        /// <summary>
        /// Same configuration check. The archiver set has no values that depend on the
        /// configuration: its flags and prefix are fixed.
        /// </summary>
        public static AVR32StudioToolChainProperties GetArchiverToolChainDefaults(string configurationName, string language)
        {
            string config = configurationName.ToLower();
            if (!(configlist.Contains(config)))
            {
                return null;
            }
            return ConstructArchiverDefaults(config);
        }

        /// <summary>
        /// The language text is lower-cased and becomes the second segment of most ids, so "C"
        /// gives "gnu.c.compiler..." and "cpp" gives "gnu.cpp.compiler...". After truncation that
        /// segment stays, so C and C++ defaults never collide in lookups. A null language throws on
        /// ToLower.
        /// </summary>
        private static AVR32StudioToolChainProperties ConstructLanguageDependentCompilerDefaults(string configurationName, string language)
        {
            string languageLowerCase = language.ToLower();
            AVR32StudioToolChainProperties retval = new AVR32StudioToolChainProperties();
            // Boolean defaults store "true" or "false" as text, and the boolean converter named by
            // Type turns them into values later.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Do not search system directories (-nostdinc)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu." + languageLowerCase + ".compiler.option.preprocessor.nostdinc",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Preprocess only (-E)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+ languageLowerCase+".compiler.option.preprocessor.preprocess",
                StringValue = "false"
            });
            // C and other languages use different id endings for the symbol lists. For C they end
            // in "def.symbols" and "undef.symbol", otherwise in "def" and "undef", so an imported
            // option only overwrites the entry whose spelling matches its language.
            if(languageLowerCase == "c")
            {
                // List-type entries get no StringValue: their content arrives only through
                // ListValues when an imported option is applied with SetProperty.
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Defined symbols (-D)",
                    Type = typeof(AVR32ToolChainListType),
                    SuperClass = "gnu." + languageLowerCase + ".compiler.option.preprocessor.def.symbols"
                });
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Undefined symbols (-U)",
                    Type = typeof(AVR32ToolChainListType),
                    SuperClass = "gnu." + languageLowerCase + ".compiler.option.preprocessor.undef.symbol"
                });
            }
            else
            {
                // Non-C branch: these keys end right after "def" and "undef", for example
                // "cpp.compiler.option.preprocessor.def" after truncation.
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Defined symbols (-D)",
                    Type = typeof(AVR32ToolChainListType),
                    SuperClass = "gnu." + languageLowerCase + ".compiler.option.preprocessor.def"
                });
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Undefined symbols (-U)",
                    Type = typeof(AVR32ToolChainListType),
                    SuperClass = "gnu." + languageLowerCase + ".compiler.option.preprocessor.undef"
                });
            }
            // Include paths imported for this key are rewritten relative to the output folder by
            // the option parser before SetProperty copies them here.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Include paths (-I)",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "gnu." + languageLowerCase + ".compiler.option.include.paths"
            });
            // Example: "debug" stores the name of OptimizationLevel.none, and "release", the only
            // other accepted name, stores OptimizationLevel.more. ToString("G") gives the member
            // name, which the enumeration converter reads back.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Optimization Level",
                Type = typeof(AVR32ToolChainEnumerationType),
                SuperClass = "gnu." + languageLowerCase + ".compiler.option.optimization.level",
                EnumeratedType = typeof(OptimizationLevel),
                StringValue = ((configurationName.Equals("debug"))? OptimizationLevel.none.ToString("G") : OptimizationLevel.more.ToString("G"))
            });
            // A null StringValue means no extra optimization flags until an imported option sets
            // one.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Other optimization flags",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu." + languageLowerCase + ".compiler.option.optimization.flags",
                StringValue = null
            });
            // Ids with the "avr32" prefix truncate the same way as gnu ones, so this key becomes
            // "c.compiler.optimization.PrepareFunctionsForGarbageCollection" for C.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Prepare functions for garbage collection",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.optimization.PrepareFunctionsForGarbageCollection",
                StringValue = "true"
            });
            // These avr32 floating-point and math switches all default to off, and they mirror the
            // linker entries of the same names in the linker set.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Enable fast floating-point library",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.mfast-float",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Enable unsafe match optimizations",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.funsafe-math-optimizations",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Enable fast math",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.ffast-math",
                StringValue = "false"
            });
            // The code-generation switches from here down to the .rodata entry default to off,
            // except the pseudo-instruction entry, which starts as "true".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Generate position-independent code",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.fpic",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Use assembler for pseudo instructions",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.masm-addr-pseudos",
                StringValue = "true"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Force doube-word alignment",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.mforce-double-align",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Put large immediates in constant pool",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.mimm-in-const-pool",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Do ot initialize GOT register before using",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.mno-init-got",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Use section .rodata for read-only data",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.muse-rodata-section",
                StringValue = "false"
            });
            // Example: "debug" stores DebugLevel.max and "release" stores DebugLevel.none. The
            // parser recognises imported ids of this family because they contain
            // "option.debugging.level".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Debug Level",
                Type = typeof(AVR32ToolChainEnumerationType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.debugging.level",
                EnumeratedType = typeof(DebugLevel),
                StringValue = ((configurationName.Equals("debug")) ? DebugLevel.max.ToString("G") : DebugLevel.none.ToString("G"))
            });
            // For C this key truncates to "c.compiler.option.debugging.other", the exact text
            // SetProperty accepts for an imported "debugging.others" option. That way the
            // differently named Studio option still fills this entry, while other languages only
            // match on "debugging.other" itself.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Other debugging flags",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.debugging.other",
                StringValue = null
            });
            // Profiling and warning switches below default to off, apart from -Wall, which starts
            // as "true".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Generate gprof information (-pg)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.debugging.gprof",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Generate prof inforamtion (-p)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.debugging.prof",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Check syntax only (-fsyntax-only)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.warnings.syntax",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Pedantic(-pedantic)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.warnings.pedantic",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Pendantic warnings as errors(-pendantic-errors)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.warnings.pedantic.error",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Inhibit all warnings(-w)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.warnings.nowarn",
                StringValue = "false"
            });
            // The only warning enabled by default.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "All warnings(-Wall)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.warnings.allwarn",
                StringValue = "true"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Warnings as errors(-Werror)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".compiler.option.warnings.toerrors",
                StringValue = "false"
            });
            // The miscellaneous group is spelled differently per language: C uses "misc" ids and
            // has an extra ANSI switch, while other languages use "other" ids.
            if(languageLowerCase == "c")
            {
                // Both branches default the other-flags entry to "-c -fmessage-length=0".
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Other flags",
                    Type = typeof(AVR32ToolChainStringType),
                    SuperClass = "gnu."+languageLowerCase+".compiler.option.misc.other",
                    StringValue = "-c -fmessage-length=0"
                });
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Verbose (-v)",
                    Type = typeof(AVR32ToolChainBooleanType),
                    SuperClass = "gnu."+languageLowerCase+".compiler.option.misc.verbose",
                    StringValue = "false"
                });
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Support ANSI programs (-ansi)",
                    Type = typeof(AVR32ToolChainBooleanType),
                    SuperClass = "gnu."+languageLowerCase+".compiler.option.misc.ansi",
                    StringValue = "false"
                });
            }
            else
            {
                // Except collapses the repeated segment, so this id truncates to
                // "cpp.compiler.option.other" for cpp rather than keeping "other.other". An
                // imported option with the same id truncates the same way, so the two still match.
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Other flags",
                    Type = typeof(AVR32ToolChainStringType),
                    SuperClass = "gnu."+languageLowerCase+".compiler.option.other.other",
                    StringValue = "-c -fmessage-length=0"
                });
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Verbose (-v)",
                    Type = typeof(AVR32ToolChainBooleanType),
                    SuperClass = "gnu."+languageLowerCase+".compiler.option.other.verbose",
                    StringValue = "false"
                });
            }
            // The microcontroller entry starts empty and is expected to be filled from the
            // imported project.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Microcontroller Unit",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "avr32."+languageLowerCase+".compiler.option.mcu",
                StringValue = ""
            });
            // The order of the AddProperty calls is the order GetProperties returns.
            return retval;
        }

        /// <summary>
        /// Builds the linker defaults. As in the compiler set, the lower-cased language is the
        /// second id segment, and only the flags id differs between C and other languages.
        /// </summary>
        private static AVR32StudioToolChainProperties ConstructLanguageDependentLinkerDefaults(string configurationName, string language)
        {
            string languageLowerCase = language.ToLower();
            AVR32StudioToolChainProperties retval = new AVR32StudioToolChainProperties();
            // The startup and library switches below all default to off.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Do not use standard start files (-nostartfiles)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".link.option.nostart",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Do not use default libraries (-nodefaultlibs)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".link.option.nodeflibs",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "No startup or default libs (-nostdlib)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".link.option.nostdlibs",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Omit all symbol information (-s)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".link.option.strip",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "No shared libraries (-static)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".link.option.noshared",
                StringValue = "false"
            });
            // Library names and search paths start as empty list entries. Only imported "libs" and
            // "libPaths" options fill them, and only the paths are rewritten relative to the
            // output folder.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Libraries (-l)",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "gnu."+languageLowerCase+".link.option.libs"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Libraries search path (-L)",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "gnu."+languageLowerCase+".link.option.paths"
            });
            // C uses the "ldflags" id and other languages use "flags", so the imported option's
            // spelling decides which of the two gets a value.
            if(languageLowerCase == "c")
            {
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Linker flags",
                    Type = typeof(AVR32ToolChainStringType),
                    SuperClass = "gnu."+languageLowerCase+".link.option.ldflags",
                    StringValue = null
                });
            }
            else
            {
                retval.AddProperty(new AVR32ToolChainItemProperty()
                {
                    Name = "Linker flags",
                    Type = typeof(AVR32ToolChainStringType),
                    SuperClass = "gnu."+languageLowerCase+".link.option.flags",
                    StringValue = null
                });
            }
            // Extra linker options and extra object files are list entries. The parser accepts the
            // "stringList" and "userObjs" value types as lists as well.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Other options(-Xlinker [option])",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "gnu."+languageLowerCase+".link.option.other"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Other objects",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "gnu."+languageLowerCase+".link.option.userobjs"
            });
            // Shared-library output is off by default, and the three name entries after it start
            // as null strings.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Shared (-shared)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu."+languageLowerCase+".link.option.shared",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Shared object name (-Wl,-soname=)",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu."+languageLowerCase+".link.option.soname",
                StringValue = null
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Import Library name (-Wl,--out-implib=)",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu."+languageLowerCase+".link.option.implname",
                StringValue = null
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "DEF file name(-Wl,--output-def=)",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu."+languageLowerCase+".link.option.defname",
                StringValue = null
            });
            // The avr32 linker switches start here. Garbage collection of sections defaults on,
            // matching the compiler entry that prepares functions for it.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Garbage collect unused sections",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.gc-sections",
                StringValue = "true"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Enable fast floation-point library",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.mfast-float",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Enable unsage match optimzations",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.funsafe-math-optimizations",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Enable fast math",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.ffast-math",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Generate position-independent code",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.fpic",
                StringValue = "false"
            });
            // Together with the next entry, these are the avr32 linker switches that default to
            // "true".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Put read-only data in writable data section",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.rodata-writable",
                StringValue = "true"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Allows direct references to the data section",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "avr32."+languageLowerCase+".linker.option.direct-data",
                StringValue = "true"
            });
            // The configuration name does not change anything in the linker set: no entry here
            // reads it.
            return retval;
        }

        /// <summary>
        /// Assembler ids use "both" instead of a language, so after truncation keys read like
        /// "both.asm.option.flags".
        /// </summary>
        private static AVR32StudioToolChainProperties ConstructAssemblerDefaults(string configurationName)
        {
            AVR32StudioToolChainProperties retval = new AVR32StudioToolChainProperties();
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Assembler flags",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu.both.asm.option.flags",
                StringValue = null
            });
            // Imported assembler include paths are rewritten relative to the output folder by the
            // parser before they land here.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Include paths (-I)",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "gnu.both.asm.option.include.paths"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Supress warnings (-W)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu.both.asm.option.warnings.nowarn",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Announce version (-v)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu.both.asm.option.version",
                StringValue = "false"
            });
            // Same rule as the compiler debug level: "debug" maps to max and "release" to none.
            // The avr32 prefix disappears in truncation, leaving
            // "both.asm.option.debugging.level".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Debug Level",
                Type = typeof(AVR32ToolChainEnumerationType),
                SuperClass = "avr32.both.asm.option.debugging.level",
                EnumeratedType = typeof(DebugLevel),
                StringValue = ((configurationName.Equals("debug")) ? DebugLevel.max.ToString("G") : DebugLevel.none.ToString("G"))
            });
            return retval;
        }

        /// <summary>
        /// Mixes "avr32" and "gnu" prefixes. Since truncation drops both, lookups see uniform keys
        /// such as "both.preprocessor.option.flags" and "both.preprocessor.option.warnings.nowarn".
        /// </summary>
        private static AVR32StudioToolChainProperties ConstructPreprocessorDefaults(string configurationName)
        {
            AVR32StudioToolChainProperties retval =new AVR32StudioToolChainProperties();
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Assembler flags",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "avr32.both.preprocessor.option.flags",
                StringValue = null
            });
            // This list entry is keyed "both.preprocessor.option.paths" after truncation, separate
            // from the assembler's include-path key.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Include paths (-I)",
                Type = typeof(AVR32ToolChainListType),
                SuperClass = "avr32.both.preprocessor.option.paths"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Supress warnings (-W)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu.both.preprocessor.option.warnings.nowarn",
                StringValue = "false"
            });
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Announce version (-v)",
                Type = typeof(AVR32ToolChainBooleanType),
                SuperClass = "gnu.both.preprocessor.option.version",
                StringValue = "false"
            });
            // The debug level follows the configuration name as in the assembler set and is
            // recognised on import by the "option.debugging.level" substring.
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Debug Level",
                Type = typeof(AVR32ToolChainEnumerationType),
                SuperClass = "avr32.both.preprocessor.option.debugging.level",
                EnumeratedType = typeof(DebugLevel),
                StringValue = ((configurationName.Equals("debug")) ? DebugLevel.max.ToString("G") : DebugLevel.none.ToString("G"))
            });
            return retval;
        }

        /// <summary>
        /// The archiver set has two fixed string entries. Neither depends on the configuration or
        /// the language.
        /// </summary>
        private static AVR32StudioToolChainProperties ConstructArchiverDefaults(string configurationName)
        {
             AVR32StudioToolChainProperties retval = new AVR32StudioToolChainProperties();
            // The flags entry starts as "-r".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Archiver flags",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "gnu.both.lib.option.flags",
                StringValue = ("-r")
            });
            // Truncation removes the "gnu" segment from the middle as well, so this key becomes
            // "cdt.managedbuild.tool.archiver.output".
            retval.AddProperty(new AVR32ToolChainItemProperty()
            {
                Name = "Output Prefix",
                Type = typeof(AVR32ToolChainStringType),
                SuperClass = "cdt.managedbuild.tool.gnu.archiver.output",
                StringValue = "lib"
            });
            return retval;
        }
    }
}
