/*
 * Turns a project's per-tool ARM GCC option objects into a toolchain property XML string.
 * GetToolchainSettingsAsXml gets a property set from the template provider, has each Populate
 * method write keys into its Properties dictionary, and passes the result back to the property
 * manager to render as XML. Each Populate method first rewrites the shared common options, then
 * sets its own tool's keys. Every tool except the archiver then copies its OtherProperties map as
 * it is. Each step assigns by key, so a key written by several steps keeps the last writer's
 * value, and the call order in GetToolchainSettingsAsXml decides any conflict.
 */
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
    #region Class ArmGccSerializeToolchainSettingsHelper

    /// <summary>
    /// Holds only static methods and no state; all data moves through the ToolchainProperties
    /// argument, which is passed by ref into each Populate method.
    /// </summary>
    internal class ArmGccSerializeToolchainSettingsHelper
    {
        #region Public Members
        /// <summary>
        /// Builds the XML for one project. settings supplies the per-tool option objects. language
        /// picks the key prefix for most tools (Language.C gives armgcc., any other value gives
        /// armgcccpp.) and decides whether C++ compiler keys are written. templateProvider supplies
        /// the starting property set and renders the final XML.
        /// </summary>
        internal static string GetToolchainSettingsAsXml(ProjectToolchainOptions settings, Language language, IToolchainOptionsXmlTemplateProvider templateProvider)
        {
            // Every Populate call below fills this one property set, which the template provider
            // produced.
            ToolchainProperties toolchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);

            // Common options go in first. Every later Populate call repeats this write, which
            // restores those keys over anything an earlier tool's OtherProperties put there.
            PopulateCommonSettings(ref toolchainProperties, settings.CommonOptions, language);
            // C compiler keys, always under armgcc.compiler., are written for both C and C++
            // projects. CommonOptions is as-cast here and hard-cast on other calls. If it is some
            // other IDictionary type, the as-cast gives null and the hard cast throws
            // InvalidCastException.
            PopulateCCompilerSettings(ref toolchainProperties, settings.CCompiler, settings.CommonOptions as Dictionary<string, List<string>>, language);

            // Only C++ projects get armgcccpp.compiler.* keys; for a C project this method writes
            // no C++ compiler section.
            if (language == Language.CPP)
            {
                PopulateCppCompilerSettings(ref toolchainProperties, settings.CppCompiler, (Dictionary<string, List<string>>)settings.CommonOptions, language);
            }
            PopulateLinkerSettings(ref toolchainProperties, settings.Linker, (Dictionary<string, List<string>>)settings.CommonOptions, language);
            PopulateAssemblerSettings(ref toolchainProperties, settings.Assembler, settings.CommonOptions as Dictionary<string, List<string>>, language);
            PopulatePreprocessingAssemblerSettings(ref toolchainProperties, settings.PreprocessingAssembler, settings.CommonOptions as Dictionary<string, List<string>>, language);
            // The archiver runs last and rewrites the common options before setting only its flags
            // key. So for any key in CommonOptions other than that flags key, the common value
            // wins in the final output, even if a compiler, linker or assembler OtherProperties
            // map held the same key.
            PopulateArchiverSettings(ref toolchainProperties, settings.Archiver, settings.CommonOptions as Dictionary<string, List<string>>, language);

            // Renders the filled property set through the same template provider that produced it.
            return ToolchainProjectPropertyManager.GetModifiedPropertyXml(toolchainProperties, templateProvider);
        }
        #endregion

        #region Utilities
        #region Serialization
        /// <summary>
        /// Copies each common option into Properties by indexer, replacing any value already stored
        /// under that key; an empty map changes nothing. language is not read here, so entries with
        /// either prefix are copied whatever the project language is.
        /// </summary>
        private static void PopulateCommonSettings(ref ToolchainProperties tcProp, IDictionary<string, List<string>> commonOptions, Language language)
        {
            // A null commonOptions, as the as-cast at a call site can give, makes this foreach
            // throw NullReferenceException.
            foreach (KeyValuePair<string, List<string>> kvp in commonOptions)
            {
                // skip the common preprocessor defines
                if (!kvp.Key.Equals("armgcc.common.general.symbols", System.StringComparison.OrdinalIgnoreCase)
                    && !kvp.Key.Equals("armgcccpp.common.general.symbols", System.StringComparison.OrdinalIgnoreCase))
                {
                    // The match on the two symbols keys ignores case, so for example
                    // ARMGCC.COMMON.GENERAL.SYMBOLS is skipped too. Symbol defines reach
                    // Properties only through the per-tool settings.
                    tcProp.Properties[kvp.Key] = kvp.Value;
                }
            }
        }

        /// <summary>
        /// Writes C compiler settings under the fixed armgcc.compiler. prefix whatever the
        /// language; for example IncludePaths becomes armgcc.compiler.directories.IncludePaths.
        /// </summary>
        public static void PopulateCCompilerSettings(ref ToolchainProperties tcProp, CCompilerOptions compilerSettings, Dictionary<string, List<string>> commonOptions, Language language)
        {
            // Runs before the compiler keys, so a common option sharing a key with a compiler
            // setting is overwritten by the compiler value in this step.
            PopulateCommonSettings(ref tcProp, commonOptions, language);

            const string CompilerPath = "armgcc.compiler.";
            tcProp.SetProperty(string.Format("{0}directories.IncludePaths", CompilerPath), compilerSettings.IncludePaths);
            tcProp.SetProperty(string.Format("{0}preprocessor.UndefSymbols", CompilerPath), compilerSettings.SymbolUndefines);
            tcProp.SetProperty(string.Format("{0}symbols.DefSymbols", CompilerPath), compilerSettings.SymbolDefines);
            tcProp.SetProperty(string.Format("{0}optimization.DebugLevel", CompilerPath), compilerSettings.DebugLevel);
            tcProp.SetProperty(string.Format("{0}optimization.level", CompilerPath), compilerSettings.OptimizationLevel);
            tcProp.SetProperty(string.Format("{0}miscellaneous.OtherFlags", CompilerPath), compilerSettings.MiscellaneousSettings);
            // Verbose and WarningsAsErrors are stored as their Convert.ToString text, not as
            // lists.
            tcProp.SetProperty(string.Format("{0}miscellaneous.Verbose", CompilerPath), System.Convert.ToString(compilerSettings.Verbose));
            tcProp.SetProperty(string.Format("{0}warnings.WarningsAsErrors", CompilerPath), System.Convert.ToString(compilerSettings.WarningsAsErrors));

            // others
            IDictionary<string, IList<string>> projectProperties = tcProp.Properties;
            // OtherProperties is copied last, so an entry whose key matches one of the named
            // settings above replaces that value.
            foreach (KeyValuePair<string, IList<string>> kvp in compilerSettings.OtherProperties)
            {
                projectProperties[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Same as PopulateCCompilerSettings but with the armgcccpp.compiler. prefix.
        /// GetToolchainSettingsAsXml calls it only for C++ projects, between the C compiler and
        /// linker steps.
        /// </summary>
        public static void PopulateCppCompilerSettings(ref ToolchainProperties tcProp, CppCompilerOptions compilerSettings, Dictionary<string, List<string>> commonOptions, Language language)
        {
            PopulateCommonSettings(ref tcProp, commonOptions, language);

            const string CompilerPath = "armgcccpp.compiler.";
            tcProp.SetProperty(string.Format("{0}directories.IncludePaths", CompilerPath), compilerSettings.IncludePaths);
            tcProp.SetProperty(string.Format("{0}preprocessor.UndefSymbols", CompilerPath), compilerSettings.SymbolUndefines);
            tcProp.SetProperty(string.Format("{0}symbols.DefSymbols", CompilerPath), compilerSettings.SymbolDefines);
            tcProp.SetProperty(string.Format("{0}optimization.DebugLevel", CompilerPath), compilerSettings.DebugLevel);
            tcProp.SetProperty(string.Format("{0}optimization.level", CompilerPath), compilerSettings.OptimizationLevel);
            tcProp.SetProperty(string.Format("{0}miscellaneous.OtherFlags", CompilerPath), compilerSettings.MiscellaneousSettings);
            tcProp.SetProperty(string.Format("{0}miscellaneous.Verbose", CompilerPath), System.Convert.ToString(compilerSettings.Verbose));
            tcProp.SetProperty(string.Format("{0}warnings.WarningsAsErrors", CompilerPath), System.Convert.ToString(compilerSettings.WarningsAsErrors));

            // others
            IDictionary<string, IList<string>> projectProperties = tcProp.Properties;
            foreach (KeyValuePair<string, IList<string>> kvp in compilerSettings.OtherProperties)
            {
                projectProperties[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Linker keys use armgcc.linker. for Language.C and armgcccpp.linker. otherwise.
        /// Libraries, LibrarySearchPaths and LinkerFlags come from typed properties. Every other
        /// key listed here is written only when OtherProperties holds it under the prefix matching
        /// the language.
        /// </summary>
        public static void PopulateLinkerSettings(ref ToolchainProperties toolchainProperties, LinkerOptions linkerSettings, Dictionary<string, List<string>> commonOptions, Language language)
        {
            PopulateCommonSettings(ref toolchainProperties, commonOptions, language);

            // toolchainProps for GCCLinker
            string linkerPath = language == Language.C ? "armgcc.linker.libraries.Libraries" : "armgcccpp.linker.libraries.Libraries";
            toolchainProperties.SetProperty(linkerPath, linkerSettings.Libraries);
            linkerPath = language == Language.C ? "armgcc.linker.libraries.LibrarySearchPaths" : "armgcccpp.linker.libraries.LibrarySearchPaths";
            toolchainProperties.SetProperty(linkerPath, linkerSettings.LibrarySearchPaths);

            linkerPath = language == Language.C ? "armgcc.linker.general.DoNotUseStandardStartFiles" : "armgcccpp.linker.general.DoNotUseStandardStartFiles";
            IList<string> otherPropsValue;
            // A key that TryGetValue does not find is skipped, so Properties keeps whatever value
            // it already had. The same otherPropsValue variable is reused by each lookup below.
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.general.DoNotUseDefaultLibraries" : "armgcccpp.linker.general.DoNotUseDefaultLibraries";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.general.NoStartupOrDefaultLibs" : "armgcccpp.linker.general.NoStartupOrDefaultLibs";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.general.OmitAllSymbolInformation" : "armgcccpp.linker.general.OmitAllSymbolInformation";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.general.NoSharedLibraries" : "armgcccpp.linker.general.NoSharedLibraries";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.general.GenerateMAPFile" : "armgcccpp.linker.general.GenerateMAPFile";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.general.UseNewlibNano" : "armgcccpp.linker.general.UseNewlibNano";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }
            linkerPath = language == Language.C ? "armgcc.linker.general.AdditionalSpecs" : "armgcccpp.linker.general.AdditionalSpecs";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.optimization.GarbageCollectUnusedSections" : "armgcccpp.linker.optimization.GarbageCollectUnusedSections";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.optimization.EnableFastFloatingPointLibrary" : "armgcccpp.linker.optimization.EnableFastFloatingPointLibrary";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.optimization.EnableUnsafeMatchOptimizations" : "armgcccpp.linker.optimization.EnableUnsafeMatchOptimizations";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.optimization.EnableFastMath" : "armgcccpp.linker.optimization.EnableFastMath";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.optimization.GeneratePositionIndependentCode" : "armgcccpp.linker.optimization.GeneratePositionIndependentCode";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.optimization.PutReadOnlyDataInWritableDataSection" : "armgcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            // Memory settings are looked up the same way. An entry under the other language's
            // prefix is not matched here, but it still reaches Properties through the final copy
            // loop.
            linkerPath = language == Language.C ? "armgcc.linker.memorysettings.Flash" : "armgcccpp.linker.memorysettings.Flash";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.memorysettings.Sram" : "armgcccpp.linker.memorysettings.Sram";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.memorysettings.ExternalRAM" : "armgcccpp.linker.memorysettings.ExternalRAM";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.miscellaneous.OtherOptions" : "armgcccpp.linker.miscellaneous.OtherOptions";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.miscellaneous.OtherObjects" : "armgcccpp.linker.miscellaneous.OtherObjects";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }
            linkerPath = language == Language.C ? "armgcc.linker.miscellaneous.LinkerScripts" : "armgcccpp.linker.miscellaneous.LinkerScripts";
            if (linkerSettings.OtherProperties.TryGetValue(linkerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(linkerPath, otherPropsValue);
            }

            linkerPath = language == Language.C ? "armgcc.linker.miscellaneous.LinkerFlags" : "armgcccpp.linker.miscellaneous.LinkerFlags";
            // LinkerFlags is always set from MiscellaneousSettings, but an OtherProperties entry
            // with the same key replaces it in the loop below.
            toolchainProperties.SetProperty(linkerPath, linkerSettings.MiscellaneousSettings);

            // others
            IDictionary<string, IList<string>> projectProperties = toolchainProperties.Properties;
            // Copies every OtherProperties entry straight into Properties by indexer, including
            // the keys already set through SetProperty above. The earlier lookups therefore do not
            // limit which keys end up in the output.
            foreach (KeyValuePair<string, IList<string>> kvp in linkerSettings.OtherProperties)
            {
                projectProperties[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Writes only the archiver flags key, armgcc.archiver.general.ArchiverFlags for C and the
        /// armgcccpp. form otherwise. No OtherProperties map is copied for the archiver.
        /// </summary>
        public static void PopulateArchiverSettings(ref ToolchainProperties toolchainProperties, ArchiverOptions archiverSettings, Dictionary<string, List<string>> commonOptions, Language language)
        {
            PopulateCommonSettings(ref toolchainProperties, commonOptions, language);

            // toolchainProps for ArchiverLibrarian
            string archiverPath = language == Language.C ? "armgcc.archiver.general.ArchiverFlags" : "armgcccpp.archiver.general.ArchiverFlags";
            toolchainProperties.SetProperty(archiverPath, archiverSettings.MiscellaneousSettings);
        }

        /// <summary>
        /// Assembler keys follow the linker's prefix rule. IncludePaths, DebugLevel and
        /// AssemblerFlags are always set, AnounceVersion only when OtherProperties has it, and then
        /// all of OtherProperties is copied as it is.
        /// </summary>
        public static void PopulateAssemblerSettings(ref ToolchainProperties toolchainProperties, InlineAssemblerOptions assemblerSettings, Dictionary<string, List<string>> commonOptions, Language language)
        {
            PopulateCommonSettings(ref toolchainProperties, commonOptions, language);

            string assemblerPath = language == Language.C ? "armgcc.assembler.general.IncludePaths" : "armgcccpp.assembler.general.IncludePaths";
            toolchainProperties.SetProperty(assemblerPath, assemblerSettings.IncludePaths);

            assemblerPath = language == Language.C ? "armgcc.assembler.debugging.DebugLevel" : "armgcccpp.assembler.debugging.DebugLevel";
            toolchainProperties.SetProperty(assemblerPath, assemblerSettings.DebugLevel);

            assemblerPath = language == Language.C ? "armgcc.assembler.general.AssemblerFlags" : "armgcccpp.assembler.general.AssemblerFlags";
            toolchainProperties.SetProperty(assemblerPath, assemblerSettings.MiscellaneousSettings);

            // The key is spelled AnounceVersion, the same as the preprocessing assembler's key; an
            // OtherProperties entry must use this spelling to be picked up here.
            assemblerPath = language == Language.C ? "armgcc.assembler.general.AnounceVersion" : "armgcccpp.assembler.general.AnounceVersion";
            IList<string> otherPropsValue;
            if (assemblerSettings.OtherProperties.TryGetValue(assemblerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(assemblerPath, otherPropsValue);
            }

            // others
            IDictionary<string, IList<string>> projectProperties = toolchainProperties.Properties;
            foreach (KeyValuePair<string, IList<string>> kvp in assemblerSettings.OtherProperties)
            {
                projectProperties[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Follows the assembler's pattern for the preprocessing assembler: six typed settings, an
        /// optional AnounceVersion from OtherProperties, then a full copy of OtherProperties.
        /// </summary>
        public static void PopulatePreprocessingAssemblerSettings(ref ToolchainProperties toolchainProperties, PreprocessingAssemblerOptions preProcessingAssemblersettings, Dictionary<string, List<string>> commonOptions, Language language)
        {
            PopulateCommonSettings(ref toolchainProperties, commonOptions, language);

            // PreProcessingAssembler
            string preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.general.IncludePaths" : "armgcccpp.preprocessingassembler.general.IncludePaths";
            toolchainProperties.SetProperty(preProAssemblerPath, preProcessingAssemblersettings.IncludePaths);

            preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.general.SuppressWarnings" : "armgcccpp.preprocessingassembler.general.SuppressWarnings";
            // The SupressWarnings property feeds the SuppressWarnings key; the two spellings
            // differ.
            toolchainProperties.SetProperty(preProAssemblerPath, preProcessingAssemblersettings.SupressWarnings);

            preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.debugging.DebugLevel" : "armgcccpp.preprocessingassembler.debugging.DebugLevel";
            toolchainProperties.SetProperty(preProAssemblerPath, preProcessingAssemblersettings.DebugLevel);

            preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.general.AssemblerFlags" : "armgcccpp.preprocessingassembler.general.AssemblerFlags";
            toolchainProperties.SetProperty(preProAssemblerPath, preProcessingAssemblersettings.MiscellaneousSettings);

            preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.symbols.DefSymbols" : "armgcccpp.preprocessingassembler.symbols.DefSymbols";
            toolchainProperties.SetProperty(preProAssemblerPath, preProcessingAssemblersettings.SymbolDefines);

            preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.symbols.UndefSymbols" : "armgcccpp.preprocessingassembler.symbols.UndefSymbols";
            toolchainProperties.SetProperty(preProAssemblerPath, preProcessingAssemblersettings.SymbolUndefines);

            preProAssemblerPath = language == Language.C ? "armgcc.preprocessingassembler.general.AnounceVersion" : "armgcccpp.preprocessingassembler.general.AnounceVersion";
            IList<string> otherPropsValue;
            if (preProcessingAssemblersettings.OtherProperties.TryGetValue(preProAssemblerPath, out otherPropsValue))
            {
                toolchainProperties.SetProperty(preProAssemblerPath, otherPropsValue);
            }

            // others
            IDictionary<string, IList<string>> projectProperties = toolchainProperties.Properties;
            // Runs after the typed settings, so within this method an OtherProperties entry with
            // the same key as any setting above wins. The archiver step that follows can still
            // overwrite keys that also appear in the common options.
            foreach (KeyValuePair<string, IList<string>> kvp in preProcessingAssemblersettings.OtherProperties)
            {
                projectProperties[kvp.Key] = kvp.Value;
            }
        }
        #endregion
        #endregion
    }
    #endregion Class ArmGccSerializeToolchainSettingsHelper
}
