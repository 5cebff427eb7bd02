/*
 * Turns a stored 32-bit AVR GCC settings string into a ProjectToolchainOptions object for a C or
 * C++ project. GetAsToolchainSettings first builds a placeholder map from the device name and
 * default include paths. It passes that map, the settings string and the template provider to
 * ToolchainProjectPropertyManager, which returns a flat key/value property set. One options object
 * per tool is then filled from that set. The common output-file flags are built first, and that
 * dictionary and the placeholder map go into every tool's options constructor. Keys use the prefix
 * "avr32gcc" for C and "avr32gcccpp" for C++, and selected keys not mapped to a typed property are
 * copied into a tool's OtherProperties.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation.Gcc32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32
{
    /// <summary>Helper for deserializing the toolchain settings for 32 bit avrgcc.</summary>
    internal class AvrGcc32BitDeserializeToolchainSettingsHelper
    {
        /// <summary>Get project toolchain options.</summary>
        /// <param name="toolchainSettings">The toolchain settings.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="language">The language.</param>
        /// <param name="templateProvider">The template provider.</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <returns>The project toolchain options.</returns>
        internal static ProjectToolchainOptions GetAsToolchainSettings(string toolchainSettings, string deviceName, Language language, IToolchainOptionsXmlTemplateProvider templateProvider, IToolchain toolchain, IList<string> defaultIncludePaths)
        {
            // The placeholder map is built before the properties are read because
            // GetProjectProperties takes it as input, and the same map instance is later handed to
            // every options constructor.
            Dictionary<string, string> replacableDictinary = GetReplacableDictinary(deviceName, toolchain, defaultIncludePaths);
            // This property set is the single source every builder below reads from; the settings
            // string and template provider are not used anywhere else in this class.
            ToolchainProperties projectProperties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, templateProvider, replacableDictinary);
            ProjectToolchainOptions toolchainOptions = null;
            // Only C and CPP produce an options object; any other Language value leaves
            // toolchainOptions null, so the method returns null even though the placeholder map
            // and property set were already built.
            switch (language)
            {
                case Language.C:
                    toolchainOptions = new C32BitProjectToolchainOptions(replacableDictinary);
                    break;
                case Language.CPP:
                    toolchainOptions = new Cpp32BitProjectToolchainOptions(replacableDictinary);
                    break;
            }
            if (toolchainOptions != null)
            {
                // CommonOptions must be assigned first, because each later builder reads it back
                // from this property and passes it into its tool's constructor, so all tools share
                // one common-options dictionary.
                toolchainOptions.CommonOptions = GetCommonOptions(projectProperties, deviceName);
                // The C compiler options are filled for both languages from the avr32gcc keys,
                // while the C++ compiler options are built only for CPP and stay null for C.
                toolchainOptions.CCompiler = GetCCompilerSettings(defaultIncludePaths, projectProperties, toolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictinary);
                toolchainOptions.CppCompiler = (language == Language.CPP) ? GetCppCompilerSettings(defaultIncludePaths, projectProperties, toolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictinary) : null;
                // The remaining four builders choose their key prefix from language themselves;
                // since only C or CPP can reach this block, anything that is not C selects the
                // avr32gcccpp keys.
                toolchainOptions.Linker = GetLinkerSettings(projectProperties, toolchainOptions.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
                toolchainOptions.Assembler = GetAssemblerSettings(projectProperties, toolchainOptions.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
                toolchainOptions.Archiver = GetArchiverSettings(projectProperties, toolchainOptions.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
                toolchainOptions.PreprocessingAssembler = GetPreprocessingAssemblerSettings(projectProperties, toolchainOptions.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
            }
            // Null here means the language was neither C nor CPP.
            return toolchainOptions;
        }

        /// <summary>Gets the replacable dictinary.</summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <returns>The replacable dictinary.</returns>
        private static Dictionary<string, string> GetReplacableDictinary(string deviceName, IToolchain toolchain, IEnumerable<string> defaultIncludePaths)
        {
            // Each call starts from a fresh map, so the two Add calls below can never hit a
            // duplicate key.
            var replacableDictinary = new Dictionary<string, string>();
            // The toolchain resolves its own name for the device; the ($DEVICE) key is added only
            // when that name is non-empty, so for an unsupported device the map holds just the
            // include-path key.
            string toolchainFriendlyDeviceName = toolchain.GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName(deviceName);
            if (!string.IsNullOrEmpty(toolchainFriendlyDeviceName))
            {
                replacableDictinary.Add("($DEVICE)", toolchainFriendlyDeviceName);
            }

            // Paths are joined one per line, e.g. ["inc", "src"] gives "inc" followed by a newline
            // and "src"; an empty sequence gives an empty string, and string.Join throws
            // ArgumentNullException for a null sequence.
            replacableDictinary.Add("($DefaultIncludePaths)", string.Join(Environment.NewLine, defaultIncludePaths));
            return replacableDictinary;
        }

        /// <summary>Gets the common options.</summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns>The common options.</returns>
        private static Dictionary<string, List<string>> GetCommonOptions(ToolchainProperties toolchainProperties, string deviceName)
        {
            // Each of these four output-file switches is always written to the result, whether or
            // not the property set contains a value for it.
            var commonProeprtyNames = new[]
            {
                "avr32gcc.common.outputfiles.hex",
                "avr32gcc.common.outputfiles.lss",
                "avr32gcc.common.outputfiles.eep",
                "avr32gcc.common.outputfiles.srec"
            };
            var commonOptions = new Dictionary<string, List<string>>();
            foreach (var propName in commonProeprtyNames) {
                bool flag;
                // FirstOrDefault yields null for an empty value list, and bool.TryParse maps null
                // or unparsable text to false; it ignores case, so "true" and "TRUE" give true,
                // while "" or "yes" give false.
                bool.TryParse(toolchainProperties.GetToolchainPropertyValue(propName).FirstOrDefault(), out flag);
                // Values are normalized to bool.ToString output, so each stored list holds exactly
                // one element, "True" or "False", regardless of how the input was written.
                commonOptions.Add(propName, new List<string>{ flag.ToString() });
            }

            return commonOptions;
        }

        /// <summary>Gets c compiler settings.</summary>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>The c compiler settings.</returns>
        private static CCompilerOptions GetCCompilerSettings(IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // The compiler options receive the shared placeholder map and common options at
            // construction; the rest are assigned from the property set below.
            var cCompilerSettings = new C32BitCompilerSettings(replacableDictionary, commonOptions);
            // Keys in this list never reach OtherProperties: eight of them are read into typed
            // properties below, and the other ten are dropped without being mapped.
            var propertiesToExclude = new[]
            {
                "avr32gcc.compiler.directories.IncludePaths",
                "avr32gcc.compiler.preprocessor.UndefSymbols",
                "avr32gcc.compiler.optimization.DebugLevel",
                "avr32gcc.compiler.symbols.DefSymbols",
                "avr32gcc.compiler.optimization.level",
                "avr32gcc.compiler.miscellaneous.OtherFlags",
                "avr32gcc.compiler.Command",
                "avr32gcc.compiler.AllOptions",
                "avr32gcc.compiler.general",
                "avr32gcc.compiler.preprocessor",
                "avr32gcc.compiler.symbols",
                "avr32gcc.compiler.directories",
                "avr32gcc.compiler.optimization",
                "avr32gcc.compiler.debugging",
                "avr32gcc.compiler.warnings",
                "avr32gcc.compiler.miscellaneous",
                "avr32gcc.compiler.warnings.WarningsAsErrors",
                "avr32gcc.compiler.miscellaneous.Verbose"
            };
            // List-valued keys such as include paths and symbol defines are assigned as whole
            // lists, so an empty list is kept as an empty list.
            cCompilerSettings.IncludePaths = toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.directories.IncludePaths");
            cCompilerSettings.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.preprocessor.UndefSymbols");
            // First() makes DebugLevel, the optimization level and OtherFlags required: an empty
            // value list throws InvalidOperationException, unlike the list-valued keys around
            // them.
            cCompilerSettings.DebugLevel = toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.optimization.DebugLevel").First();
            // DefaultIncludePaths is the caller's list, the same one already joined into the
            // ($DefaultIncludePaths) placeholder.
            cCompilerSettings.DefaultIncludePaths = defaultIncludePaths;
            cCompilerSettings.SymbolDefines = toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.symbols.DefSymbols");
            cCompilerSettings.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.optimization.level").First();
            cCompilerSettings.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.miscellaneous.OtherFlags").First();
            bool verbose;
            // Verbose and WarningsAsErrors also go through First(), so they need at least one
            // value, but text other than true or false parses to false instead of throwing.
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.miscellaneous.Verbose").First(), out verbose);
            cCompilerSettings.Verbose = verbose;

            bool warningsAsErrors;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcc.compiler.warnings.WarningsAsErrors").First(), out warningsAsErrors);
            cCompilerSettings.WarningsAsErrors = warningsAsErrors;
            // The prefix test separates the languages: "avr32gcccpp.compiler.x" does not start
            // with "avr32gcc.compiler" because "cpp" follows "avr32gcc", so C++ keys in the same
            // property set stay out of the C compiler's OtherProperties.
            Dictionary<string, IList<string>> propertiesDict = (from x in toolchainProperties.Properties
                where !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("avr32gcc.compiler")
                select x).ToDictionary(x => x.Key, x => x.Value);

            // Every key with the compiler prefix that is not excluded ends up here, so a key added
            // to the stored settings reaches the options without any code change.
            cCompilerSettings.OtherProperties = propertiesDict;
            return cCompilerSettings;
        }

        /// <summary>Gets Cpp compiler settings.</summary>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>The Cpp compiler settings.</returns>
        private static CppCompilerOptions GetCppCompilerSettings(IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // Mirrors the C compiler builder key for key with the avr32gcccpp prefix; the same
            // First() preconditions and bool parsing rules apply.
            var cppCompilerSettings = new Cpp32BitCompilerSettings(replacableDictionary, commonOptions);

            // Again eight of these keys are mapped to typed properties and ten are dropped, so
            // none of them appears in OtherProperties.
            var propertiesToExclude = new[]
            {
                "avr32gcccpp.compiler.directories.IncludePaths",
                "avr32gcccpp.compiler.preprocessor.UndefSymbols",
                "avr32gcccpp.compiler.optimization.DebugLevel",
                "avr32gcccpp.compiler.symbols.DefSymbols",
                "avr32gcccpp.compiler.optimization.level",
                "avr32gcccpp.compiler.miscellaneous.OtherFlags",
                "avr32gcccpp.compiler.Command",
                "avr32gcccpp.compiler.AllOptions",
                "avr32gcccpp.compiler.general",
                "avr32gcccpp.compiler.preprocessor",
                "avr32gcccpp.compiler.symbols",
                "avr32gcccpp.compiler.directories",
                "avr32gcccpp.compiler.optimization",
                "avr32gcccpp.compiler.debugging",
                "avr32gcccpp.compiler.warnings",
                "avr32gcccpp.compiler.miscellaneous",
                "avr32gcccpp.compiler.warnings.WarningsAsErrors",
                "avr32gcccpp.compiler.miscellaneous.Verbose"
            };
            cppCompilerSettings.IncludePaths = toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.directories.IncludePaths");
            cppCompilerSettings.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.preprocessor.UndefSymbols");
            cppCompilerSettings.DebugLevel = toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.optimization.DebugLevel").First();
            cppCompilerSettings.DefaultIncludePaths = defaultIncludePaths;
            cppCompilerSettings.SymbolDefines = toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.symbols.DefSymbols");
            cppCompilerSettings.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.optimization.level").First();
            cppCompilerSettings.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.miscellaneous.OtherFlags").First();
            bool verbose;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.miscellaneous.Verbose").First(), out verbose);
            cppCompilerSettings.Verbose = verbose;

            bool warningsAsErrors;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcccpp.compiler.warnings.WarningsAsErrors").First(), out warningsAsErrors);
            cppCompilerSettings.WarningsAsErrors = warningsAsErrors;
            // Only keys starting with "avr32gcccpp.compiler" are collected, so C compiler keys in
            // the shared property set never match here.
            Dictionary<string, IList<string>> propertiesDict = (from x in toolchainProperties.Properties
                where !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("avr32gcccpp.compiler")
                select x).ToDictionary(x => x.Key, x => x.Value);

            cppCompilerSettings.OtherProperties = propertiesDict;
            return cppCompilerSettings;
        }

        /// <summary>Gets linker settings.</summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>The linker settings.</returns>
        private static LinkerOptions GetLinkerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            // Any language other than C gets the C++ linker type; both constructors receive the
            // shared placeholder map and common options.
            LinkerOptions linkerSettings = (language == Language.C) ? new C32BitLinkerSettings(replacableDictionary, commonOptions) as LinkerOptions : new Cpp32BitLinkerSettings(replacableDictionary, commonOptions) as LinkerOptions;
            // OtherProperties must exist before the AddToOtherProperties calls below, because they
            // call Add on it.
            linkerSettings.OtherProperties = new Dictionary<string, IList<string>>();
            // One out variable is reused for every lookup; it is read only inside the branch whose
            // TryGet call succeeded.
            IList<string> propertyValues;
            string propertyName = (language == Language.C) ? "avr32gcc.linker.libraries.Libraries" : "avr32gcccpp.linker.libraries.Libraries";
            // Libraries and search paths are set only when the key exists; the as cast keeps the
            // value only when the stored list is a List<string>, otherwise null is assigned.
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                linkerSettings.Libraries = propertyValues as List<string>;
            }
            propertyName = (language == Language.C) ? "avr32gcc.linker.libraries.LibrarySearchPaths" : "avr32gcccpp.linker.libraries.LibrarySearchPaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                linkerSettings.LibrarySearchPaths = propertyValues as List<string>;
            }
            // Each general switch is copied under its full key name, e.g.
            // "avr32gcc.linker.general.GenerateMAPFile" for C, and a missing key is skipped
            // without error.
            propertyName = (language == Language.C) ? "avr32gcc.linker.general.DoNotUseStandardStartFiles" : "avr32gcccpp.linker.general.DoNotUseStandardStartFiles";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.general.DoNotUseDefaultLibraries" : "avr32gcccpp.linker.general.DoNotUseDefaultLibraries";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.general.NoStartupOrDefaultLibs" : "avr32gcccpp.linker.general.NoStartupOrDefaultLibs";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.general.OmitAllSymbolInformation" : "avr32gcccpp.linker.general.OmitAllSymbolInformation";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.general.NoSharedLibraries" : "avr32gcccpp.linker.general.NoSharedLibraries";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.general.GenerateMAPFile" : "avr32gcccpp.linker.general.GenerateMAPFile";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);

            // The optimization switches follow the same pattern: seven keys, each copied into
            // OtherProperties only when present.
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.GarbageCollectUnusedSections" : "avr32gcccpp.linker.optimization.GarbageCollectUnusedSections";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.EnableFastFloatingPointLibrary" : "avr32gcccpp.linker.optimization.EnableFastFloatingPointLibrary";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.EnableUnsafeMatchOptimizations" : "avr32gcccpp.linker.optimization.EnableUnsafeMatchOptimizations";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.EnableFastMath" : "avr32gcccpp.linker.optimization.EnableFastMath";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.GeneratePositionIndependentCode" : "avr32gcccpp.linker.optimization.GeneratePositionIndependentCode";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.PutReadOnlyDataInWritableDataSection" : "avr32gcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.optimization.AllowDirectReferencesToDataSection" : "avr32gcccpp.linker.optimization.AllowDirectReferencesToDataSection";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);

            // OtherOptions and OtherObjects are kept as full value lists in OtherProperties rather
            // than mapped to typed properties.
            propertyName = (language == Language.C) ? "avr32gcc.linker.miscellaneous.OtherOptions" : "avr32gcccpp.linker.miscellaneous.OtherOptions";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.miscellaneous.OtherObjects" : "avr32gcccpp.linker.miscellaneous.OtherObjects";
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = (language == Language.C) ? "avr32gcc.linker.miscellaneous.LinkerFlags" : "avr32gcccpp.linker.miscellaneous.LinkerFlags";
            // Only the first LinkerFlags value is kept; a present key with an empty list would
            // make First() throw.
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                linkerSettings.MiscellaneousSettings = propertyValues.First();
            }

            return linkerSettings;
        }

        /// <summary>Adds to other properties.</summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="propertyName">Name of the property.</param>
        private static void AddToOtherProperties(ToolchainProperties toolchainProperties, OptionsBase settings, string propertyName)
        {
            IList<string> propertyValues;
            // Keys absent from the property set are ignored; Dictionary.Add throws
            // ArgumentException if a name is added twice to one settings object, so each builder
            // passes every key only once.
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                settings.OtherProperties.Add(propertyName, propertyValues);
            }
        }

        /// <summary>Gets assembler settings.</summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>The assembler settings.</returns>
        private static InlineAssemblerOptions GetAssemblerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            // Both assembler types are handled through the InlineAssemblerOptions base, chosen by
            // language like the other tool builders.
            var assemblerSettings = (language == Language.C) ? new C32BitAssembler(replacableDictionary, commonOptions) as InlineAssemblerOptions : new Cpp32BitAssembler(replacableDictionary, commonOptions) as InlineAssemblerOptions;
            // Created before AddToOtherProperties adds AnounceVersion into it at the end of this
            // method.
            assemblerSettings.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> propertyValues;
            string propertyName = (language == Language.C) ? "avr32gcc.assembler.general.IncludePaths" : "avr32gcccpp.assembler.general.IncludePaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                assemblerSettings.IncludePaths = propertyValues as List<string>;
            }
            propertyName = (language == Language.C) ? "avr32gcc.assembler.debugging.DebugLevel" : "avr32gcccpp.assembler.debugging.DebugLevel";
            // DebugLevel and the flags are assigned only when their key exists, so a missing key
            // leaves whatever value the constructed options already hold.
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                assemblerSettings.DebugLevel = propertyValues.First();
            }
            propertyName = (language == Language.C) ? "avr32gcc.assembler.general.AssemblerFlags" : "avr32gcccpp.assembler.general.AssemblerFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                assemblerSettings.MiscellaneousSettings = propertyValues.First();
            }
            // AnounceVersion is the only assembler key routed to OtherProperties.
            propertyName = (language == Language.C) ? "avr32gcc.assembler.general.AnounceVersion" : "avr32gcccpp.assembler.general.AnounceVersion";
            AddToOtherProperties(toolchainProperties, assemblerSettings, propertyName);
            return assemblerSettings;
        }

        /// <summary>Gets archiver settings.</summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>The archiver settings.</returns>
        private static ArchiverOptions GetArchiverSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            ArchiverOptions archiverSettings = (language == Language.C) ? new C32BitArchiverSettings(replacableDictionary, commonOptions) as ArchiverOptions : new Cpp32BitArchiverSettings(replacableDictionary, commonOptions) as ArchiverOptions;
            // No key is added to this dictionary, so the archiver's OtherProperties stays empty.
            archiverSettings.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> propertyValues;
            string propertyName = (language == Language.C) ? "avr32gcc.archiver.general.ArchiverFlags" : "avr32gcccpp.archiver.general.ArchiverFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                // Only the first ArchiverFlags value is read; the archiver gets no other settings
                // from the property set.
                archiverSettings.MiscellaneousSettings = propertyValues.First();
            }
            return archiverSettings;
        }
        /// <summary>Gets preprocessing assembler settings.</summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>The preprocessing assembler settings.</returns>
        private static PreprocessingAssemblerOptions GetPreprocessingAssemblerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            // As with the other tools, any language other than C selects the C++ preprocessing
            // assembler type.
            PreprocessingAssemblerOptions preProcessingAssemblerSettings = (language == Language.C) ? new C32BitPreProcessingAssembler(replacableDictionary, commonOptions) as PreprocessingAssemblerOptions : new Cpp32BitPreProcessingAssembler(replacableDictionary, commonOptions) as PreprocessingAssemblerOptions;
            preProcessingAssemblerSettings.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> propertyValues;
            string propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.general.IncludePaths" : "avr32gcccpp.preprocessingassembler.general.IncludePaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                // Include paths and both symbol lists use the as cast, so only a List<string>
                // value is kept and any other list type leaves null.
                preProcessingAssemblerSettings.IncludePaths = propertyValues as List<string>;
            }
            propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.symbols.DefSymbols" : "avr32gcccpp.preprocessingassembler.symbols.DefSymbols";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                preProcessingAssemblerSettings.SymbolDefines = propertyValues as List<string>;
            }
            propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.symbols.UndefSymbols" : "avr32gcccpp.preprocessingassembler.symbols.UndefSymbols";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                preProcessingAssemblerSettings.SymbolUndefines = propertyValues as List<string>;
            }
            propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.general.SuppressWarnings" : "avr32gcccpp.preprocessingassembler.general.SuppressWarnings";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                // SupressWarnings stores the first value as text; unlike the compiler flags it is
                // not parsed to a bool.
                preProcessingAssemblerSettings.SupressWarnings = propertyValues.First();
            }
            propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.general.AnounceVersion" : "avr32gcccpp.preprocessingassembler.general.AnounceVersion";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                // Same effect as AddToOtherProperties: the key enters OtherProperties only when
                // present, under its full name.
                preProcessingAssemblerSettings.OtherProperties.Add(propertyName, propertyValues);
            }
            propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.debugging.DebugLevel" : "avr32gcccpp.preprocessingassembler.debugging.DebugLevel";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                preProcessingAssemblerSettings.DebugLevel = propertyValues.First();
            }

            propertyName = (language == Language.C) ? "avr32gcc.preprocessingassembler.general.AssemblerFlags" : "avr32gcccpp.preprocessingassembler.general.AssemblerFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValues))
            {
                // Only the first AssemblerFlags value is kept, as for the assembler and linker
                // flags.
                preProcessingAssemblerSettings.MiscellaneousSettings = propertyValues.First();
            }
            return preProcessingAssemblerSettings;
        }
    }
}
