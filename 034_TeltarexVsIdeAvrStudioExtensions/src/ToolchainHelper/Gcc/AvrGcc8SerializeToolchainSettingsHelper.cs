/*
 * Turns an AVR GCC project's toolchain option objects into the toolchain's property XML.
 * GetToolchainSettingsAsXml loads a property set through the template provider, and the Populate
 * methods write into it one after another: common options, the C compiler, the C++ compiler for
 * C++ projects only, then the linker, assembler and archiver. It then asks the property manager
 * for the changed XML. Keys are built from fixed prefixes. Compiler keys use "avrgcc.compiler."
 * for C and "avrgcccpp.compiler." for C++, and linker, assembler and archiver keys switch between
 * "avrgcc." and "avrgcccpp." by language. Each tool's OtherProperties entries are copied under
 * their own keys after that tool's fixed keys.
 */
using System.Collections.Generic;

using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc
{
    /// <summary>
    /// Holds no state; every method is static and works only on the ToolchainProperties it is
    /// passed.
    /// </summary>
    internal class AvrGcc8SerializeToolchainSettingsHelper
    {
        /// <summary>
        /// Populates toolchain options with values from the specified toolchain settings and template provider and returns them as XML.
        /// </summary>
        internal static string GetToolchainSettingsAsXml(ProjectToolchainOptions settings, Language language, IToolchainOptionsXmlTemplateProvider templateProvider) {
            // Each Populate call below writes into this one property set, and the same template
            // provider is passed back at the end to produce the XML.
            ToolchainProperties toolchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);

            // CommonOptions must be an actual Dictionary<string, List<string>>; for any other type
            // the as cast passes null, and the loop in PopulateCommonSettings cannot enumerate it.
            PopulateCommonSettings(ref toolchainProperties, settings.CommonOptions as Dictionary<string, List<string>>);
            // These are explicit casts, so a settings object holding a different option type
            // throws InvalidCastException here before any XML is produced.
            PopulateCCompilerSettings(ref toolchainProperties, (CCompilerOptions)settings.CCompiler, language);
            // C++ compiler keys are written only for C++ projects; a C project leaves the
            // template's avrgcccpp.compiler values as the provider supplied them.
            if (language == Language.CPP) {
                PopulateCppCompilerSettings(ref toolchainProperties, (CppCompilerOptions)settings.CppCompiler, language);
            }
            // Linker, assembler and archiver are filled for both languages, and each picks its own
            // key prefix from the language argument.
            PopulateLinkerSettings(ref toolchainProperties, (LinkerOptions)settings.Linker, language);
            PopulateAssemblerSettings(ref toolchainProperties, (InlineAssemblerOptions)settings.Assembler, language);
            PopulateArchiverSettings(ref toolchainProperties, (ArchiverOptions)settings.Archiver, language);

            // Serializes the filled property set with the same template provider, so the XML
            // follows the template's layout.
            return ToolchainProjectPropertyManager.GetModifiedPropertyXml(toolchainProperties, templateProvider);
        }

        /// <summary>
        /// Populates common toolchain options.
        /// </summary>
        /// <remarks>
        /// Do not modify, the ObvaFen toolchain service deserializes the toolchain properties from the ObvaFen 7 native format! 
        /// </remarks>
        public static void PopulateCommonSettings(ref ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions) {
            // Every entry is copied as is, key and value list, with no prefix added, so the keys
            // in CommonOptions must already be full toolchain property names.
            foreach (var option in commonOptions) {
                toolchainProperties.Properties[option.Key] = option.Value;
            }
        }

        /// <summary>
        /// Populates the C compiler options.
        /// </summary>
        /// <remarks>
        /// Do not modify, the ObvaFen toolchain service deserializes the toolchain properties from the ObvaFen 7 native format! 
        /// </remarks>
        public static void PopulateCCompilerSettings(ref ToolchainProperties tcProp, CCompilerOptions compSettings, Language language) {
            // Fixed keys are this prefix plus a category path; for example, the include paths go
            // to "avrgcc.compiler.directories.IncludePaths".
            string c_avrgcc_prefix = "avrgcc.compiler.";
            tcProp.SetProperty(string.Format("{0}directories.IncludePaths", c_avrgcc_prefix), compSettings.IncludePaths);
            tcProp.SetProperty(string.Format("{0}preprocessor.UndefSymbols", c_avrgcc_prefix), compSettings.SymbolUndefines);
            tcProp.SetProperty(string.Format("{0}symbols.DefSymbols", c_avrgcc_prefix), compSettings.SymbolDefines);
            tcProp.SetProperty(string.Format("{0}optimization.DebugLevel", c_avrgcc_prefix), compSettings.DebugLevel);
            tcProp.SetProperty(string.Format("{0}optimization.level", c_avrgcc_prefix), compSettings.OptimizationLevel);
            // Booleans are stored as bool.TrueString or bool.FalseString, that is "True" or
            // "False", not as a bool.
            tcProp.SetProperty(string.Format("{0}warnings.WarningsAsErrors", c_avrgcc_prefix), compSettings.WarningsAsErrors ? bool.TrueString : bool.FalseString);
            tcProp.SetProperty(string.Format("{0}miscellaneous.OtherFlags", c_avrgcc_prefix), compSettings.MiscellaneousSettings);
            tcProp.SetProperty(string.Format("{0}miscellaneous.Verbose", c_avrgcc_prefix), compSettings.Verbose ? bool.TrueString : bool.FalseString);

            // OtherProperties are applied after the fixed keys, so an entry with the same name as
            // a fixed key is the last value written to it.
            var toolchainProperties = tcProp.Properties;
            var otherProperties = compSettings.OtherProperties;
            foreach (var property in otherProperties) {
                toolchainProperties[property.Key] = property.Value;
            }
        }

        /// <summary>
        /// Mirrors PopulateCCompilerSettings field for field and only changes the prefix to
        /// "avrgcccpp.compiler.", for example "avrgcccpp.compiler.optimization.level". The caller
        /// runs it only when the language is C++.
        /// </summary>
        public static void PopulateCppCompilerSettings(ref ToolchainProperties tcProp, CppCompilerOptions compSettings, Language language) {
            string c_avrgcc_prefix = "avrgcccpp.compiler.";
            tcProp.SetProperty(string.Format("{0}directories.IncludePaths", c_avrgcc_prefix), compSettings.IncludePaths);
            tcProp.SetProperty(string.Format("{0}preprocessor.UndefSymbols", c_avrgcc_prefix), compSettings.SymbolUndefines);
            tcProp.SetProperty(string.Format("{0}symbols.DefSymbols", c_avrgcc_prefix), compSettings.SymbolDefines);
            tcProp.SetProperty(string.Format("{0}optimization.DebugLevel", c_avrgcc_prefix), compSettings.DebugLevel);
            tcProp.SetProperty(string.Format("{0}optimization.level", c_avrgcc_prefix), compSettings.OptimizationLevel);
            tcProp.SetProperty(string.Format("{0}warnings.WarningsAsErrors", c_avrgcc_prefix), compSettings.WarningsAsErrors ? bool.TrueString : bool.FalseString);
            tcProp.SetProperty(string.Format("{0}miscellaneous.OtherFlags", c_avrgcc_prefix), compSettings.MiscellaneousSettings);
            tcProp.SetProperty(string.Format("{0}miscellaneous.Verbose", c_avrgcc_prefix), compSettings.Verbose ? bool.TrueString : bool.FalseString);

            var toolchainProperties = tcProp.Properties;
            var otherProperties = compSettings.OtherProperties;
            foreach (var property in otherProperties) {
                toolchainProperties[property.Key] = property.Value;
            }
        }

        /// <summary>
        /// Populates the linker options.
        /// </summary>
        /// <remarks>
        /// Do not modify, the ObvaFen toolchain service deserializes the toolchain properties from the ObvaFen 7 native format! 
        /// </remarks>
        public static void PopulateLinkerSettings(ref ToolchainProperties toolchainProperties, LinkerOptions linkerSettings, Language language) {
            // Any language other than Language.C takes the C++ key; for C the key is
            // "avrgcc.linker.libraries.Libraries", otherwise
            // "avrgcccpp.linker.libraries.Libraries".
            var propertyKey = language == Language.C ? "avrgcc.linker.libraries.Libraries" : "avrgcccpp.linker.libraries.Libraries";
            toolchainProperties.SetProperty(propertyKey, linkerSettings.Libraries);

            propertyKey = language == Language.C ? "avrgcc.linker.libraries.LibrarySearchPaths" : "avrgcccpp.linker.libraries.LibrarySearchPaths";
            toolchainProperties.SetProperty(propertyKey, linkerSettings.LibrarySearchPaths);

            propertyKey = language == Language.C ? "avrgcc.linker.general.DoNotUseStandardStartFiles" : "avrgcccpp.linker.general.DoNotUseStandardStartFiles";
            // Each of the optional linker keys below is written only when OtherProperties holds it
            // under the prefix that matches the language; a missing key leaves the property
            // untouched.
            IList<string> value;
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.general.DoNotUseDefaultLibraries" : "avrgcccpp.linker.general.DoNotUseDefaultLibraries";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.general.NoStartupOrDefaultLibs" : "avrgcccpp.linker.general.NoStartupOrDefaultLibs";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.general.OmitAllSymbolInformation" : "avrgcccpp.linker.general.OmitAllSymbolInformation";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.general.NoSharedLibraries" : "avrgcccpp.linker.general.NoSharedLibraries";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.general.GenerateMAPFile" : "avrgcccpp.linker.general.GenerateMAPFile";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.general.UseVprintfLibrary" : "avrgcccpp.linker.general.UseVprintfLibrary";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.optimization.GarbageCollectUnusedSections" : "avrgcccpp.linker.optimization.GarbageCollectUnusedSections";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.optimization.PutReadOnlyDataInWritableDataSection" : "avrgcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.optimization.RelaxBranches" : "avrgcccpp.linker.optimization.RelaxBranches";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            // The memory settings keys for the initial stack, flash, SRAM and EEPROM follow the
            // same pattern: they are set only when present in OtherProperties.
            propertyKey = language == Language.C ? "avrgcc.linker.memorysettings.InitialStack" : "avrgcccpp.linker.memorysettings.InitialStack";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.memorysettings.Flash" : "avrgcccpp.linker.memorysettings.Flash";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.memorysettings.Sram" : "avrgcccpp.linker.memorysettings.Sram";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            propertyKey = language == Language.C ? "avrgcc.linker.memorysettings.Eeprom" : "avrgcccpp.linker.memorysettings.Eeprom";
            if (linkerSettings.OtherProperties.TryGetValue(propertyKey, out value)) {
                toolchainProperties.SetProperty(propertyKey, value);
            }
            // Unlike the optional keys above, the linker flags are always written from
            // MiscellaneousSettings.
            propertyKey = language == Language.C ? "avrgcc.linker.miscellaneous.LinkerFlags" : "avrgcccpp.linker.miscellaneous.LinkerFlags";
            toolchainProperties.SetProperty(propertyKey, linkerSettings.MiscellaneousSettings);

            // All OtherProperties entries are copied here, including the ones set one by one above
            // and any other keys, so every linker extra ends up in the property set.
            var toolchainOtherProperties = toolchainProperties.Properties;
            var otherProperties = linkerSettings.OtherProperties;
            foreach (var property in otherProperties) {
                toolchainOtherProperties[property.Key] = property.Value;
            }
        }

        /// <summary>
        /// Populates the Archiver options.
        /// </summary>
        /// <remarks>
        /// Do not modify, the ObvaFen toolchain service deserializes the toolchain properties from the ObvaFen 7 native format! 
        /// </remarks>
        public static void PopulateArchiverSettings(ref ToolchainProperties toolchainProperties, ArchiverOptions archiverSettings, Language language) {
            // The archiver contributes one key only, its flags, taken from MiscellaneousSettings;
            // it has no OtherProperties loop.
            string propertyKey = language == Language.C ? "avrgcc.archiver.general.ArchiverFlags" : "avrgcccpp.archiver.general.ArchiverFlags";
            toolchainProperties.SetProperty(propertyKey, archiverSettings.MiscellaneousSettings);
        }

        /// <summary>
        /// Populates the Assembler options.
        /// </summary>
        /// <remarks>
        /// Do not modify, the ObvaFen toolchain service deserializes the toolchain properties from the ObvaFen 7 native format!
        /// </remarks>
        public static void PopulateAssemblerSettings(ref ToolchainProperties toolchainProperties, InlineAssemblerOptions assemberSettings, Language language) {
            // Include paths, debug level and assembler flags are always written under the prefix
            // that matches the language.
            string propertyKey = language == Language.C ? "avrgcc.assembler.general.IncludePaths" : "avrgcccpp.assembler.general.IncludePaths";
            toolchainProperties.SetProperty(propertyKey, assemberSettings.IncludePaths);

            propertyKey = language == Language.C ? "avrgcc.assembler.debugging.DebugLevel" : "avrgcccpp.assembler.debugging.DebugLevel";
            toolchainProperties.SetProperty(propertyKey, assemberSettings.DebugLevel);

            propertyKey = language == Language.C ? "avrgcc.assembler.general.AssemblerFlags" : "avrgcccpp.assembler.general.AssemblerFlags";
            toolchainProperties.SetProperty(propertyKey, assemberSettings.MiscellaneousSettings);

            IList<string> value;
            propertyKey = language == Language.C ? "avrgcc.assembler.general.AnounceVersion" : "avrgcccpp.assembler.general.AnounceVersion";
            // The TryGetValue result is not checked. When the key is absent, value stays at its
            // default of null, and SetProperty is still called with that null.
            assemberSettings.OtherProperties.TryGetValue(propertyKey, out value);
            toolchainProperties.SetProperty(propertyKey, value);

            // The copy loop runs last, so an AnounceVersion entry in OtherProperties is written
            // again here with the same value list.
            var toolchainOtherProperties = toolchainProperties.Properties;
            var otherProperties = assemberSettings.OtherProperties;
            foreach (var property in otherProperties) {
                toolchainOtherProperties[property.Key] = property.Value;
            }
        }
    }
}
