/*
 * Builds a fixed table of AVR GCC toolchain option definitions once, in the static constructor,
 * and exposes it through ToolchainProperties. Each simple entry pairs an Id with the exact
 * command-line text in Action, such as "-funsigned-char" under
 * avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned. Entries whose Action is empty instead
 * carry an OptionList of named choices, each with its own Action. For example, picking "Optimize
 * for size (-Os)" from the compiler optimization level gives "-Os". Entries are added in one
 * sequence grouped as compiler, linker, assembler and archiver, so the list order is that
 * insertion order.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// Contains the definitions of AVR GCC toolchain options which exist in Avr Studio 5
    /// </summary>
    internal static class AvrStudio5GccDefaultToolchainOptions
    {
        /// <summary>
        /// Filled only by the static constructor below. The setter is private, so no other code can
        /// replace the list, but the IList reference still lets internal callers add or remove
        /// entries. No lookup helper is provided, so readers search it themselves, usually by Id,
        /// since several entries share the same Action text.
        /// </summary>
        internal static IList<ToolchainConfigurationProperty> ToolchainProperties { get; private set; }

        /// <summary>
        /// The runtime runs this once, before the first access to ToolchainProperties, so every
        /// reader sees the fully built list. Nothing checks for repeated Ids or Actions, so the
        /// list keeps exactly what is added here, in order.
        /// </summary>
        static AvrStudio5GccDefaultToolchainOptions()
        {
            // Must come before any Add call below. Without it the property would still be null and
            // the first Add would throw, which would make the type unusable for the rest of the
            // process.
            ToolchainProperties = new List<ToolchainConfigurationProperty>();

            // compiler options
            //
            // the options from avr studio 4 which are not present or don't have the same
            // effect:
            // - dump-register option
            // - profiling
            // 
            //

            // General
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-mcall-prologues",
                Id = @"avrgcc.compiler.general.SubroutinesFunctionPrologues"
            });
            // From here on each simple entry is an on/off switch: Action is the whole flag text,
            // with no value after it, and the Id names the option that switch stands for.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-mno-interrupts",
                Id = @"avrgcc.compiler.general.ChangeSPWithoutDisablingInterrupts"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-funsigned-char",
                Id = @"avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned"
            });
            // Closes the general compiler group. The following preprocessor entries each use a
            // single-flag Action in the same way, with no value attached.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-funsigned-bitfields",
                Id = @"avrgcc.compiler.general.ChangeDefaultBitFieldUnsigned"
            });

            // Preprocessor
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-nostdinc",
                Id = @"avrgcc.compiler.preprocessor.DoNotSearchSystemDirectories"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-E",
                Id = @"avrgcc.compiler.preprocessor.PreprocessOnly"
            });

            // directories
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-I",
                Id = @"avrgcc.compiler.directories.IncludePaths"
            });

            // optimization
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"",
                Id = @"avrgcc.compiler.optimization.level",
                OptionList =
                    new List<ToolchainConfigurationOptionInfo>
                    {
                        new ToolchainConfigurationOptionInfo() { Name = "None (-O0)", Action = "-O0" },
                        new ToolchainConfigurationOptionInfo() { Name = "Optimize (-O1)", Action = "-O1" },
                        new ToolchainConfigurationOptionInfo() { Name = "Optimize more (-O2)", Action = "-O2" },
                        new ToolchainConfigurationOptionInfo() { Name = "Optimize most (-O3)", Action = "-O3" },
                        new ToolchainConfigurationOptionInfo() { Name = "Optimize for size (-Os)", Action = "-Os" },

                    }
            });
            // Follows the optimization level entry, which has an empty Action and a five-item
            // OptionList running from "-O0" to "-Os". The optimization switches here and below are
            // plain flags separate from that level choice, so more than one can be set alongside
            // it.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-ffunction-sections",
                Id = @"avrgcc.compiler.optimization.PrepareFunctionsForGarbageCollection"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-fpack-struct",
                Id = @"avrgcc.compiler.optimization.PackStructureMembers"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-fshort-enums",
                Id = @"avrgcc.compiler.optimization.AllocateBytesNeededForEnum"
            });
            // After this comes the compiler debug level entry. Its first choice, "None", has an
            // empty Action just like the property itself, so choosing it adds no text, and only
            // the choice Name tells it apart from an unset value.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-mshort-calls",
                Id = @"avrgcc.compiler.optimization.UseShortCalls"
            });

            // debugging
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"",
                Id = @"avrgcc.compiler.optimization.DebugLevel",
                OptionList =
                    new List<ToolchainConfigurationOptionInfo>
                    {
                        new ToolchainConfigurationOptionInfo() { Name = "None", Action = "" },
                        new ToolchainConfigurationOptionInfo() { Name = "Minimal (-g1)", Action = "-g1" },
                        new ToolchainConfigurationOptionInfo() { Name = "Default (-g2)", Action = "-g2" },
                        new ToolchainConfigurationOptionInfo() { Name = "Maximum (-g3)", Action = "-g3" },
                    }
            });

            // warnings
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wall",
                Id = @"avrgcc.compiler.warnings.AllWarnings"
            });
            // Each warning option is its own entry, and nothing in this list links related flags
            // to one another.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Werror",
                Id = @"avrgcc.compiler.warnings.WarningsAsErrors"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-fsyntax-only",
                Id = @"avrgcc.compiler.warnings.CheckSyntaxOnly"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-pedantic",
                Id = @"avrgcc.compiler.warnings.Pedantic"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-pedantic-errors",
                Id = @"avrgcc.compiler.warnings.PedanticWarningsAsErrors"
            });
            // Kept separate from the "-Wall" entry above, so both Ids can be present at once. This
            // table does not decide between them.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-w",
                Id = @"avrgcc.compiler.warnings.InhibitAllWarnings"
            });

            // miscellaneous
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-c",
                Id = @"avrgcc.compiler.miscellaneous.CompileOnly"
            });
            // The same "-v" text comes back at avrgcc.assembler.general.AnounceVersion. Action is
            // therefore not unique across the list, and only the Id tells the two apart.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-v",
                Id = @"avrgcc.compiler.miscellaneous.Verbose"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-ansi",
                Id = @"avrgcc.compiler.miscellaneous.SupportAnsiPrograms"
            });
            // Ends the compiler options. The linker block that follows uses the "-Wl," prefix,
            // which GCC uses to forward the comma-separated text after it to the linker.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-save-temps",
                Id = @"avrgcc.compiler.miscellaneous.DoNotDeleteTemporaryFiles"
            });




            // linker options
            //
            // - memory settings options can't be converted in a nice way.
            //  reference to an external file cannot be stored currently, so they will
            //  not be imported
            // - deprecated link with simulator option does not need to be converted

            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-nostartfiles",
                Id = @"avrgcc.linker.general.DoNotUseStandardStartFiles"
            });
            // Like the other linker general entries, a single forwarded flag with no value, so
            // setting the Id adds this exact text.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-nodefault",
                Id = @"avrgcc.linker.general.DoNotUseDefaultLibraries"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-nostdlib",
                Id = @"avrgcc.linker.general.NoStartupOrDefaultLibs"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-s",
                Id = @"avrgcc.linker.general.OmitAllSymbolInformation"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-static",
                Id = @"avrgcc.linker.general.NoSharedLibraries"
            });
            // The Action holds only the flag text, with no file name attached.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-Map",
                Id = @"avrgcc.linker.general.GenerateMAPFile"
            });

            // optimization
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,--gc-sections",
                Id = @"avrgcc.linker.optimization.GarbageCollectUnusedSections"
            });
            // Along with the next entry, its Action has no "-Wl," prefix, so the text is stored
            // exactly as written here rather than in the forwarded form.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"--rodata-writable",
                Id = @"avrgcc.linker.optimization.PutReadOnlyDataInWritableDataSection"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-mrelax",
                Id = @"avrgcc.linker.optimization.RelaxBranches"
            });

            // miscellaneous
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,--gc-sections",
                Id = @"avrgcc.linker.optimization.GarbageCollectUnusedSections"
            });
            // These three entries repeat the Id and Action values added just above under the
            // optimization heading. Because Add does no check, the list holds two entries for each
            // of these Ids, and the earlier one comes first.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"--rodata-writable",
                Id = @"avrgcc.linker.optimization.PutReadOnlyDataInWritableDataSection"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-mrelax",
                Id = @"avrgcc.linker.optimization.RelaxBranches"
            });

            // memory settings
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,--defsym=__stack=",
                Id = @"avrgcc.linker.memorysettings.InitialStack"
            });
            // The Flash, Sram and Eeprom entries share one Action, so only their Ids tell them
            // apart. The text ends in "=", as does the InitialStack entry above, so whatever uses
            // it must append the section and address value to make a full option.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-section-start=",
                Id = @"avrgcc.linker.memorysettings.Flash"
            });
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-section-start=",
                Id = @"avrgcc.linker.memorysettings.Sram"
            });
            // Last of the memory settings. The assembler block that follows starts with a
            // default-flags entry whose Action holds several options in one string: "-Wa,"
            // forwards text to the assembler, and "-x assembler-with-cpp -c" goes to the driver.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wl,-section-start=",
                Id = @"avrgcc.linker.memorysettings.Eeprom"
            });


            // assembler options
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-Wa,-gdwarf2 -x assembler-with-cpp -c",
                Id = @"avrgcc.assembler.general.DefaultAssemblerFlags"
            });
            // Next comes the assembler debug level. Its OptionList has two choices, "None" with an
            // empty Action and "Default (-Wa,-g)". The archiver entry after it is the last item
            // added, so it sits at the end of the list.
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-v",
                Id = @"avrgcc.assembler.general.AnounceVersion"
            });
            // assembler debug level
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"",
                Id = @"avrgcc.assembler.debugging.DebugLevel",
                OptionList =
                    new List<ToolchainConfigurationOptionInfo>
                    {
                        new ToolchainConfigurationOptionInfo() { Name = "None", Action = "" },
                        new ToolchainConfigurationOptionInfo() { Name = "Default (-Wa,-g)", Action = "-Wa,-g" },
                    }
            });

            // archiver options
            ToolchainProperties.Add(new ToolchainConfigurationProperty()
            {
                Action = @"-r",
                Id = @"avrgcc.archiver.general.ArchiverFlags"
            });
        }
    }
}
