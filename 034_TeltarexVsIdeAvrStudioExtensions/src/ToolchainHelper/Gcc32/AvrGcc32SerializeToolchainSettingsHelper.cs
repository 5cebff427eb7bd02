/*
 * Turns a project's ProjectToolchainOptions for the 32-bit GCC toolchain into toolchain settings
 * XML. GetToolchainSettingsAsXml loads the property set described by a template provider. It then
 * lets one Populate method per tool write its keys into that shared ToolchainProperties in a fixed
 * order, and asks ToolchainProjectPropertyManager to render the modified set as XML. Keys are
 * dotted strings starting with avr32gcc for C and avr32gcccpp for C++. Writes through
 * Properties[key] are plain overwrites, so a later write to the same key wins. Each tool's
 * OtherProperties, except the archiver's, are applied after its named settings.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32
{
    /// <summary>
    /// Stateless: every member is static and works only on the ToolchainProperties and options
    /// passed in.
    /// </summary>
    internal class AvrGcc32SerializeToolchainSettingsHelper
    {
        /// <summary>
        /// Builds the XML in one pass. The language decides whether the C++ compiler section runs
        /// and which prefix the linker, assembler, preprocessing assembler and archiver keys get.
        /// The settings object is only read.
        /// </summary>
        internal static string GetToolchainSettingsAsXml(ProjectToolchainOptions settings, Language language, IToolchainOptionsXmlTemplateProvider templateProvider)
        {
            // Starting set of properties that the Populate calls below change, each receiving it
            // by ref.
            var toolchainProjectProperties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);

            // Common options go first, so a tool key with the same name written later through
            // Properties[key] replaces the common value.
            PopulateCommonSettings(ref toolchainProjectProperties, settings.CommonOptions);
            // The C compiler section runs for every language, always under the avr32gcc.compiler.
            // prefix.
            PopulateCCompilerSettings(ref toolchainProjectProperties, settings.CCompiler, language);

            // For any language other than Language.CPP, the C++ compiler section is skipped
            // entirely.
            if (language == Language.CPP)
                PopulateCppCompilerSettings(ref toolchainProjectProperties, settings.CppCompiler, language);

            // The remaining sections run in this order. When two sections copy the same
            // OtherProperties key, the archiver writes nothing from OtherProperties, so of the
            // rest the preprocessing assembler's copy is the last and wins.
            PopulateLinkerSettings(ref toolchainProjectProperties, settings.Linker, language);
            PopulateAssemblerSettings(ref toolchainProjectProperties, settings.Assembler, language);
            PopulatePreprocessingAssemblerSettings(ref toolchainProjectProperties, settings.PreprocessingAssembler, language);
            PopulateArchiverSettings(ref toolchainProjectProperties, settings.Archiver, language);

            // The modified set goes back to the manager together with the same template provider
            // to produce the XML string.
            return ToolchainProjectPropertyManager.GetModifiedPropertyXml(toolchainProjectProperties, templateProvider);      
        }

        /// <summary>
        /// Copies every common option into Properties and replaces any existing key. An empty
        /// dictionary leaves the set unchanged.
        /// </summary>
        public static void PopulateCommonSettings(ref ToolchainProperties toolchainProperties, IDictionary<string, List<string>> commonOptions) 
        {
            foreach(KeyValuePair<string, List<string>> common in commonOptions)
                toolchainProperties.Properties[common.Key] = common.Value;
        }

        /// <summary>
        /// Writes the C compiler settings under the fixed avr32gcc.compiler. prefix whatever the
        /// language argument is, then copies the options' OtherProperties on top.
        /// </summary>
        public static void PopulateCCompilerSettings(ref ToolchainProperties tcProp, CCompilerOptions compilerSettings, Language language)
        {
            // With this prefix the format calls below give keys such as
            // avr32gcc.compiler.directories.IncludePaths and avr32gcc.compiler.optimization.level.
            string path = "avr32gcc.compiler.";

            // Include Directories
            tcProp.SetProperty(string.Format("{0}directories.IncludePaths", path), compilerSettings.IncludePaths);

            // Undefine Symbols
            tcProp.SetProperty(string.Format("{0}preprocessor.UndefSymbols", path), compilerSettings.SymbolUndefines);

            // Define Symbols
            tcProp.SetProperty(string.Format("{0}symbols.DefSymbols", path), compilerSettings.SymbolDefines);

            // Optimization - Debug Level
            tcProp.SetProperty(string.Format("{0}optimization.DebugLevel", path), compilerSettings.DebugLevel);

            // Optimization - Level
            tcProp.SetProperty(string.Format("{0}optimization.level", path), compilerSettings.OptimizationLevel);

            // Miscellaneous - Other Flags
            tcProp.SetProperty(string.Format("{0}miscellaneous.OtherFlags", path), compilerSettings.MiscellaneousSettings);

            // Miscellaneous - Verbose
            tcProp.SetProperty(string.Format("{0}miscellaneous.Verbose", path), Convert.ToString(compilerSettings.Verbose));

            // Warnings - Treat Warnings as Errors
            tcProp.SetProperty(string.Format("{0}warnings.WarningsAsErrors", path), Convert.ToString(compilerSettings.WarningsAsErrors));

            // OtherProperties are copied last, so an entry whose key equals one set above
            // overrides it. For example, an entry avr32gcc.compiler.optimization.level replaces
            // the value taken from OptimizationLevel.
            var xmlProperties = tcProp.Properties;
            
            foreach (var other in compilerSettings.OtherProperties)
                xmlProperties[other.Key] = other.Value;
          }

        /// <summary>
        /// Same layout as the C compiler method, with the avr32gcccpp.compiler. prefix.
        /// GetToolchainSettingsAsXml calls it only for C++ projects.
        /// </summary>
        public static void PopulateCppCompilerSettings(ref ToolchainProperties tcProp, CppCompilerOptions compilerSettings, Language language)
        {
            string path = "avr32gcccpp.compiler.";

            // Include Directories
            tcProp.SetProperty(string.Format("{0}directories.IncludePaths", path), compilerSettings.IncludePaths);

            // Undefine Symbols
            tcProp.SetProperty(string.Format("{0}preprocessor.UndefSymbols", path), compilerSettings.SymbolUndefines);

            // Define Symbols
            tcProp.SetProperty(string.Format("{0}symbols.DefSymbols", path), compilerSettings.SymbolDefines);

            // Optimization - Debug Level
            tcProp.SetProperty(string.Format("{0}optimization.DebugLevel", path), compilerSettings.DebugLevel);

            // Optimization - Level
            tcProp.SetProperty(string.Format("{0}optimization.level", path), compilerSettings.OptimizationLevel);

            // Miscellaneous - Other Flags
            tcProp.SetProperty(string.Format("{0}miscellaneous.OtherFlags", path), compilerSettings.MiscellaneousSettings);

            // Miscellaneous - Verbose
            tcProp.SetProperty(string.Format("{0}miscellaneous.Verbose", path), Convert.ToString(compilerSettings.Verbose));

            // Warnings - Treat Warnings as Errors
            tcProp.SetProperty(string.Format("{0}warnings.WarningsAsErrors", path), Convert.ToString(compilerSettings.WarningsAsErrors));

            // Copied last, so any entry overrides a C++ compiler key set above with the same name.
            var xmlProperties = tcProp.Properties;

            foreach (var other in compilerSettings.OtherProperties)
                xmlProperties[other.Key] = other.Value;
        }

        /// <summary>
        /// Writes linker keys with the avr32gcc prefix for Language.C and avr32gcccpp for every
        /// other language. For Language.CPP the first key becomes
        /// avr32gcccpp.linker.libraries.Libraries.
        /// </summary>
        public static void PopulateLinkerSettings(ref ToolchainProperties toolchainProperties, LinkerOptions linkerSettings, Language language)
        {
            string path = language == Language.C ? "avr32gcc.linker.libraries.Libraries" : "avr32gcccpp.linker.libraries.Libraries";
            // Libraries and search paths come from named members and are set unconditionally.
            toolchainProperties.SetProperty(path, linkerSettings.Libraries);

            path = language == Language.C ? "avr32gcc.linker.libraries.LibrarySearchPaths" : "avr32gcccpp.linker.libraries.LibrarySearchPaths";
            toolchainProperties.SetProperty(path, linkerSettings.LibrarySearchPaths);

            path = language == Language.C ? "avr32gcc.linker.general.DoNotUseStandardStartFiles" : "avr32gcccpp.linker.general.DoNotUseStandardStartFiles";
            IList<string> standardStartFilesFlags;
            // Each optional general and optimization flag below is set only when OtherProperties
            // holds that exact language-prefixed key. If the key is absent, SetProperty is not
            // called for it.
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.general.DoNotUseDefaultLibraries" : "avr32gcccpp.linker.general.DoNotUseDefaultLibraries";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.general.NoStartupOrDefaultLibs" : "avr32gcccpp.linker.general.NoStartupOrDefaultLibs";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.general.OmitAllSymbolInformation" : "avr32gcccpp.linker.general.OmitAllSymbolInformation";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.general.NoSharedLibraries" : "avr32gcccpp.linker.general.NoSharedLibraries";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.general.GenerateMAPFile" : "avr32gcccpp.linker.general.GenerateMAPFile";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.GarbageCollectUnusedSections" : "avr32gcccpp.linker.optimization.GarbageCollectUnusedSections";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.EnableFastFloatingPointLibrary" : "avr32gcccpp.linker.optimization.EnableFastFloatingPointLibrary";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.EnableUnsafeMatchOptimizations" : "avr32gcccpp.linker.optimization.EnableUnsafeMatchOptimizations";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.EnableFastMath" : "avr32gcccpp.linker.optimization.EnableFastMath";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.GeneratePositionIndependentCode" : "avr32gcccpp.linker.optimization.GeneratePositionIndependentCode";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.PutReadOnlyDataInWritableDataSection" : "avr32gcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.optimization.AllowDirectReferencesToDataSection" : "avr32gcccpp.linker.optimization.AllowDirectReferencesToDataSection";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            // Other options and other objects follow the same lookup pattern as the flags above.
            path = language == Language.C ? "avr32gcc.linker.miscellaneous.OtherOptions" : "avr32gcccpp.linker.miscellaneous.OtherOptions";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);

            path = language == Language.C ? "avr32gcc.linker.miscellaneous.OtherObjects" : "avr32gcccpp.linker.miscellaneous.OtherObjects";
            if (linkerSettings.OtherProperties.TryGetValue(path, out standardStartFilesFlags))
                toolchainProperties.SetProperty(path, standardStartFilesFlags);


            // MiscellaneousSettings fill the LinkerFlags key unconditionally.
            path = language == Language.C ? "avr32gcc.linker.miscellaneous.LinkerFlags" : "avr32gcccpp.linker.miscellaneous.LinkerFlags";
            toolchainProperties.SetProperty(path, linkerSettings.MiscellaneousSettings);

            var props = toolchainProperties.Properties;

            // Finally every OtherProperties entry is copied as is, whatever its prefix, including
            // the flags already set above, and overwrites what those keys held.
            foreach (var other in linkerSettings.OtherProperties)
                props[other.Key] = other.Value;
        }

        /// <summary>
        /// Writes only the archiver flags key, taken from MiscellaneousSettings. The archiver's
        /// other properties are not copied here.
        /// </summary>
        public static void PopulateArchiverSettings(ref ToolchainProperties toolchainProperties, ArchiverOptions archiverSettings, Language language)
        {
            string path = language == Language.C ? "avr32gcc.archiver.general.ArchiverFlags" : "avr32gcccpp.archiver.general.ArchiverFlags";

            toolchainProperties.SetProperty(path, archiverSettings.MiscellaneousSettings);
        }

        /// <summary>
        /// Writes include paths, debug level and flags, then AnounceVersion if present, then all
        /// OtherProperties on top. The key prefix depends on the language, as in the linker method.
        /// </summary>
        public static void PopulateAssemblerSettings(ref ToolchainProperties toolchainProperties, InlineAssemblerOptions assemblerSettings, Language language)
        {
            // General.Include Pathes
            string path = language == Language.C ? "avr32gcc.assembler.general.IncludePaths" : "avr32gcccpp.assembler.general.IncludePaths";
            toolchainProperties.SetProperty(path, assemblerSettings.IncludePaths);

            // Debugging.Debug Level
            path = language == Language.C ? "avr32gcc.assembler.debugging.DebugLevel" : "avr32gcccpp.assembler.debugging.DebugLevel";
            toolchainProperties.SetProperty(path, assemblerSettings.DebugLevel);

            // General.AssemblerFlags
            path = language == Language.C ? "avr32gcc.assembler.general.AssemblerFlags" : "avr32gcccpp.assembler.general.AssemblerFlags";
            toolchainProperties.SetProperty(path, assemblerSettings.MiscellaneousSettings);

            path = language == Language.C ? "avr32gcc.assembler.general.AnounceVersion" : "avr32gcccpp.assembler.general.AnounceVersion";
            IList<string> assemblerVersion;
            // Set only when OtherProperties contains this key.
            if (assemblerSettings.OtherProperties.TryGetValue(path, out assemblerVersion))
                toolchainProperties.SetProperty(path, assemblerVersion);


            var props = toolchainProperties.Properties;

            // Copied last, so OtherProperties override the include paths, debug level or flags
            // when a key matches.
            foreach (var other in assemblerSettings.OtherProperties)
                props[other.Key] = other.Value;
        }

        /// <summary>
        /// Writes the preprocessing assembler's include paths, warning suppression, debug level,
        /// flags, and defined and undefined symbols. It then sets AnounceVersion if present and
        /// finally copies all OtherProperties. The key prefix follows the language as in the other
        /// tool sections.
        /// </summary>
        public static void PopulatePreprocessingAssemblerSettings(ref ToolchainProperties toolchainProperties, PreprocessingAssemblerOptions preProcessingAssemblersettings, Language language)
        {
            //Include Path
            string path = language == Language.C ? "avr32gcc.preprocessingassembler.general.IncludePaths" : "avr32gcccpp.preprocessingassembler.general.IncludePaths";
            toolchainProperties.SetProperty(path, preProcessingAssemblersettings.IncludePaths);

            //Pre - processing assembler Path
            path = language == Language.C ? "avr32gcc.preprocessingassembler.general.SuppressWarnings" : "avr32gcccpp.preprocessingassembler.general.SuppressWarnings";
            // The SuppressWarnings key is filled from the options member SupressWarnings.
            toolchainProperties.SetProperty(path, preProcessingAssemblersettings.SupressWarnings);

            // Debugging.Debug Level
            path = language == Language.C ? "avr32gcc.preprocessingassembler.debugging.DebugLevel" : "avr32gcccpp.preprocessingassembler.debugging.DebugLevel";
            toolchainProperties.SetProperty(path, preProcessingAssemblersettings.DebugLevel);

            // General.AssemblerFlags
            path = language == Language.C ? "avr32gcc.preprocessingassembler.general.AssemblerFlags" : "avr32gcccpp.preprocessingassembler.general.AssemblerFlags";
            toolchainProperties.SetProperty(path, preProcessingAssemblersettings.MiscellaneousSettings);

            //Defined Symbols
            path = language == Language.C ? "avr32gcc.preprocessingassembler.symbols.DefSymbols" : "avr32gcccpp.preprocessingassembler.symbols.DefSymbols";
            // Defined and undefined symbols go to separate keys, so their order does not change
            // the result.
            toolchainProperties.SetProperty(path, preProcessingAssemblersettings.SymbolDefines);


            //Undefined symbols
            path = language == Language.C ? "avr32gcc.preprocessingassembler.symbols.UndefSymbols" : "avr32gcccpp.preprocessingassembler.symbols.UndefSymbols";
            toolchainProperties.SetProperty(path, preProcessingAssemblersettings.SymbolUndefines);

            path = language == Language.C ? "avr32gcc.preprocessingassembler.general.AnounceVersion" : "avr32gcccpp.preprocessingassembler.general.AnounceVersion";
            IList<string> setting;
            // Set only when OtherProperties contains this key.
            if (preProcessingAssemblersettings.OtherProperties.TryGetValue(path, out setting))
                toolchainProperties.SetProperty(path, setting);


            var props = toolchainProperties.Properties;

            // Copied last, so OtherProperties win over every key this method set with the same
            // name.
            foreach (var other in preProcessingAssemblersettings.OtherProperties)
                props[other.Key] = other.Value;
        }

    }
}
