/*
 * Rebuilds the per-tool option objects of an ARM GCC project from a serialized toolchain settings
 * string. GetAsToolchainSettings first builds a token-to-value dictionary from the device,
 * toolchain and default include paths, then hands it with the settings string and template
 * provider to ToolchainProjectPropertyManager, which yields a ToolchainProperties keyed by
 * property name. It then picks a C or C++ options container by language and fills it in a fixed
 * order: common options come first, because that same dictionary is passed into the constructor of
 * every tool's settings object. Each tool builder copies a set of named properties into typed
 * fields and puts the remainder, unchanged, into OtherProperties. Keys use the "armgcc." prefix
 * for C and "armgcccpp." for C++, except the C compiler settings, which always read "armgcc."
 * keys.
 */
namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::ObvaFen.Extensibility.Services;
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Library.Toolchain;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolInformation;
    using static Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolInformation.ArmGccToolchainSettings;


    #endregion

    /// <summary>
    /// Helper methods to convert ToolchainProperties object to ProjectToolchainOptions for backward compatibility.
    /// </summary>
    internal class ArmGccDeserializeToolchainSettingsHelper
    {
        #region Internal interface

        /// <summary>
        /// Maps toolchain Properties to Toolchain specific object for backward compatibility.
        /// </summary>
        /// <param name="toolchainSettings">The toolchain settings.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="language">The language.</param>
        /// <param name="templateProvider">The template provider.</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="packageName">The package name.</param>
        /// <returns>Toolchain specific object.</returns>
        internal static ProjectToolchainOptions GetAsToolchainSettings(string toolchainSettings, string deviceName, Language language, IToolchainOptionsXmlTemplateProvider templateProvider, IToolchain toolchain, IList<string> defaultIncludePaths, string packageName)
        {
            // The replaceable dictionary is built first because both the property manager and
            // every options object constructed below receive the same instance.
            var replacableDictionary = GetReplacableDictinary(deviceName, toolchain, defaultIncludePaths, packageName);
            // The resulting ToolchainProperties is the single source that every Get*Settings
            // helper below reads by key.
            var toolchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, templateProvider, replacableDictionary);
            ProjectToolchainOptions projectToolchainOptions = null;
            // Only Language.C and Language.CPP are handled; any other value leaves
            // projectToolchainOptions null, so no tool settings are read and the method returns
            // null.
            switch (language)
            {
                case Language.C:
                    projectToolchainOptions = new CProjectToolchainOptions(replacableDictionary);
                    break;
                case Language.CPP:
                    projectToolchainOptions = new CppProjectToolchainOptions(replacableDictionary);
                    break;
            }

            if (projectToolchainOptions != null)
            {
                // CommonOptions is assigned before any tool builder runs, because each following
                // call reads it back and passes it to a tool constructor; the casts recover the
                // Dictionary that GetCommonSettings returned.
                projectToolchainOptions.CommonOptions = GetCommonSettings(toolchainProperties, deviceName);
                // C compiler settings are filled for both languages and always from
                // "armgcc.compiler" keys, so a C++ project carries them as well as its C++
                // compiler settings.
                projectToolchainOptions.CCompiler = GetCCompilerSettings(toolchain, defaultIncludePaths, toolchainProperties, projectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictionary, deviceName, toolchain.Info.Name);
                // For a C project CppCompiler is set to null rather than left as constructed.
                projectToolchainOptions.CppCompiler = language == Language.CPP ? GetCppCompilerSettings(toolchain, defaultIncludePaths, toolchainProperties, (Dictionary<string, List<string>>)projectToolchainOptions.CommonOptions, replacableDictionary, deviceName, toolchain.Info.Name) : null;
                // The linker, assembler, archiver and preprocessing assembler builders take the
                // language so they can choose between the "armgcc." and "armgcccpp." key prefixes.
                projectToolchainOptions.Linker = GetLinkerSettings(toolchainProperties, language, projectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictionary);
                projectToolchainOptions.Assembler = GetAssemblerSettings(toolchain, toolchainProperties, language, projectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictionary, deviceName);
                projectToolchainOptions.Archiver = GetArchiverSettings(toolchainProperties, language, projectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictionary);
                projectToolchainOptions.PreprocessingAssembler = GetPreprocessingAssemblerSettings(toolchain, toolchainProperties, language, projectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacableDictionary, deviceName);
            }

            return projectToolchainOptions;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the common settings.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        private static Dictionary<string, List<string>> GetCommonSettings(ToolchainProperties toolchainProperties, string deviceName)
        {
            // At most seven entries are produced: the optional processor mode and symbols, plus
            // the five output-file flags, which are always added.
            Dictionary<string, List<string>> commonSettings = new Dictionary<string, List<string>>();
            // Processor mode is copied only when the key exists; the "as List<string>" cast stores
            // null if the stored list is some other IList type.
            if (toolchainProperties.Properties.Keys.Contains("armgcc.common.general.processormode"))
            {
                var processorMode = toolchainProperties.Properties["armgcc.common.general.processormode"];
                commonSettings.Add("armgcc.common.general.processormode", processorMode as List<string>);
            }

            // The key's presence only decides whether symbols are included; its stored value is
            // ignored and replaced by a one-item list holding the formatted device name.
            if (toolchainProperties.Properties.Keys.Contains("armgcc.common.general.symbols"))
            {
                var symbols = new List<string> { ARMGCCDeviceNameFormatter.GetFormattedDeviceName(deviceName) };
                commonSettings.Add("armgcc.common.general.symbols", symbols);
            }

            // All five output-file flags are added whether or not they are set; each value is
            // normalized through a bool round-trip.
            var outputPropertiesInBoolean = new string[] { "armgcc.common.outputfiles.hex", "armgcc.common.outputfiles.lss", "armgcc.common.outputfiles.eep", "armgcc.common.outputfiles.bin", "armgcc.common.outputfiles.srec" };
            foreach (var outputPropertyInBoolean in outputPropertiesInBoolean)
            {
                bool boolValue;
                // bool.TryParse accepts "true" or "false" in any case and sets false on anything
                // else, so "TRUE" becomes "True" and "yes" or "1" becomes "False"; First() throws
                // if the property returns an empty list.
                bool.TryParse(toolchainProperties.GetToolchainPropertyValue(outputPropertyInBoolean).First(), out boolValue);
                commonSettings.Add(outputPropertyInBoolean, new List<string> { boolValue.ToString() });
            }

            return commonSettings;
        }

        /// <summary>
        /// Gets the replacable dictinary.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="packageName">The package name.</param>
        /// <returns></returns>
        private static Dictionary<string, string> GetReplacableDictinary(string deviceName, IToolchain toolchain, IList<string> defaultIncludePaths, string packageName)
        {
            // Maps placeholder tokens to the text they stand for; the device entry is always
            // present.
            var replacableDictionary = new Dictionary<string, string>();
            replacableDictionary.Add(ReplaceablePropertyNames.Device, deviceName);
            // The toolchain's device support provider translates the device name into the name the
            // toolchain itself uses.
            string toolChainAbsoluteDeviceName = toolchain.GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName(deviceName);
            // When that lookup gives null or empty, neither the DeviceCore nor the ($DEVICE_MACRO)
            // entry is added, so those tokens have no value in the dictionary.
            if (!string.IsNullOrEmpty(toolChainAbsoluteDeviceName))
            {
                replacableDictionary.Add(ReplaceablePropertyNames.DeviceCore, toolChainAbsoluteDeviceName);
                replacableDictionary.Add("($DEVICE_MACRO)", ARMGCCDeviceNameFormatter.GetFormattedDeviceName(deviceName));
            }

            // The memory-settings linker token is always present and always maps to an empty
            // string.
            replacableDictionary.Add(ReplaceablePropertyNames.LinkerCommandForMemorySettings, string.Empty);
            // Paths are joined one per line, e.g. ["inc", "cmsis"] becomes "inc" +
            // Environment.NewLine + "cmsis"; an empty list gives an empty string, and a null list
            // makes string.Join throw ArgumentNullException.
            replacableDictionary.Add("($DefaultIncludePaths)", string.Join(Environment.NewLine, defaultIncludePaths));
            return replacableDictionary;
        }

        /// <summary>
        /// Gets the c compiler settings.
        /// </summary>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="toolchainName">Name of the toolchain.</param>
        /// <returns></returns>
        private static CCompilerOptions GetCCompilerSettings(IToolchain toolchain, IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary, string deviceName, string toolchainName)
        {
            // The settings object shares the caller's replaceable dictionary and common options
            // rather than copies of them.
            CCompilerSettings cCompilerSettings = new CCompilerSettings(replacableDictionary, commonOptions);
            // The exclusion list holds every key copied into a typed field below, the Command and
            // AllOptions keys and the group-level keys such as "armgcc.compiler.general"; none of
            // these reach OtherProperties.
            var propertiesToExclude = new string[] { "armgcc.compiler.directories.IncludePaths", "armgcc.compiler.preprocessor.UndefSymbols", "armgcc.compiler.optimization.DebugLevel", "armgcc.compiler.symbols.DefSymbols", "armgcc.compiler.optimization.level", "armgcc.compiler.miscellaneous.OtherFlags", "armgcc.compiler.Command", "armgcc.compiler.AllOptions", "armgcc.compiler.general", "armgcc.compiler.preprocessor", "armgcc.compiler.symbols", "armgcc.compiler.directories", "armgcc.compiler.optimization", "armgcc.compiler.debugging", "armgcc.compiler.warnings", "armgcc.compiler.miscellaneous", "armgcc.compiler.warnings.WarningsAsErrors", "armgcc.compiler.miscellaneous.Verbose" };
            #region Copy the backward compatible properties
            // List-valued properties such as include paths and undefined symbols are assigned
            // whole, while scalar fields below take First(), which throws if that property's list
            // is empty.
            cCompilerSettings.IncludePaths = toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.directories.IncludePaths");
            cCompilerSettings.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.preprocessor.UndefSymbols");
            cCompilerSettings.DebugLevel = toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.optimization.DebugLevel").First();
            // DefaultIncludePaths comes from the caller's list, not from the stored properties.
            cCompilerSettings.DefaultIncludePaths = defaultIncludePaths;
            cCompilerSettings.SymbolDefines = toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.symbols.DefSymbols");
            cCompilerSettings.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.optimization.level").First();
            cCompilerSettings.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.miscellaneous.OtherFlags").First();
            // One variable serves both flags; TryParse always overwrites it, writing false when
            // parsing fails, so the Verbose result never carries over into WarningsAsErrors.
            bool boolOut_1 = false;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.miscellaneous.Verbose").First(), out boolOut_1);
            cCompilerSettings.Verbose = boolOut_1;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("armgcc.compiler.warnings.WarningsAsErrors").First(), out boolOut_1);
            cCompilerSettings.WarningsAsErrors = boolOut_1;
            #endregion
            // Every remaining key with the "armgcc.compiler" prefix is kept with its value list;
            // "armgcccpp.compiler.*" keys do not match, because the character after "armgcc" is
            // "c", not ".".
            cCompilerSettings.OtherProperties = toolchainProperties.Properties.Where(x => !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("armgcc.compiler")).ToDictionary(x => x.Key, x => x.Value);

            return cCompilerSettings;
        }

        /// <summary>
        /// Gets the CPP compiler settings.
        /// </summary>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="toolchainName">Name of the toolchain.</param>
        /// <returns></returns>
        private static CppCompilerOptions GetCppCompilerSettings(IToolchain toolchain, IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary, string deviceName, string toolchainName)
        {
            // Mirrors the C compiler builder exactly, but every key uses the "armgcccpp." prefix.
            CppCompilerSettings cppCompilerSettings = new CppCompilerSettings(replacableDictionary, commonOptions);
            // The same exclusions as the C compiler builder, renamed to "armgcccpp.compiler" keys,
            // so typed and group-level keys stay out of OtherProperties.
            var propertiesToExclude = new string[] { "armgcccpp.compiler.directories.IncludePaths", "armgcccpp.compiler.preprocessor.UndefSymbols", "armgcccpp.compiler.optimization.DebugLevel", "armgcccpp.compiler.symbols.DefSymbols", "armgcccpp.compiler.optimization.level", "armgcccpp.compiler.miscellaneous.OtherFlags", "armgcccpp.compiler.Command", "armgcccpp.compiler.AllOptions", "armgcccpp.compiler.general", "armgcccpp.compiler.preprocessor", "armgcccpp.compiler.symbols", "armgcccpp.compiler.directories", "armgcccpp.compiler.optimization", "armgcccpp.compiler.debugging", "armgcccpp.compiler.warnings", "armgcccpp.compiler.miscellaneous", "armgcccpp.compiler.warnings.WarningsAsErrors", "armgcccpp.compiler.miscellaneous.Verbose" };

            #region Copy the backward compatible properties
            cppCompilerSettings.IncludePaths = toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.directories.IncludePaths");
            cppCompilerSettings.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.preprocessor.UndefSymbols");
            cppCompilerSettings.DebugLevel = toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.optimization.DebugLevel").First();
            cppCompilerSettings.DefaultIncludePaths = defaultIncludePaths;
            cppCompilerSettings.SymbolDefines = toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.symbols.DefSymbols");
            cppCompilerSettings.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.optimization.level").First();
            cppCompilerSettings.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.miscellaneous.OtherFlags").First();
            // TryParse resets boolOut on each call, so a "true" Verbose value cannot leak into
            // WarningsAsErrors when that value fails to parse.
            bool boolOut = false;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.miscellaneous.Verbose").First(), out boolOut);
            cppCompilerSettings.Verbose = boolOut;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("armgcccpp.compiler.warnings.WarningsAsErrors").First(), out boolOut);
            cppCompilerSettings.WarningsAsErrors = boolOut;
            #endregion
            // Only "armgcccpp.compiler" keys are collected, so "armgcc.compiler.*" entries in the
            // same properties never appear in the C++ OtherProperties.
            cppCompilerSettings.OtherProperties = toolchainProperties.Properties.Where(x => !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("armgcccpp.compiler")).ToDictionary(x => x.Key, x => x.Value);

            return cppCompilerSettings;
        }


        /// <summary>
        /// Gets the linker settings.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="language">The language.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns></returns>
        private static LinkerOptions GetLinkerSettings(ToolchainProperties toolchainProperties, Language language, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // Any language other than C gets the C++ linker; in practice only C or CPP reach here,
            // because the caller returns early for other languages.
            LinkerOptions linkerSettings = language != Language.C ? (LinkerOptions)new CppLinkerSettings(replacableDictionary, commonOptions) : new CLinkerSettings(replacableDictionary, commonOptions);
            // OtherProperties starts as a new, empty dictionary so the AddToOtherProperties calls
            // below can fill it; each name is added once, so Dictionary.Add never sees a repeated
            // key.
            linkerSettings.OtherProperties = new Dictionary<string, IList<string>>();

            #region Copy the backward compatible properties
            IList<string> propertyValue;
            // This one variable is reused for every linker key below, not only for the library
            // keys.
            string librariesPropertyName = language == Language.C ? "armgcc.linker.libraries.Libraries" : "armgcccpp.linker.libraries.Libraries";
            // A missing key leaves Libraries as the constructor set it; a stored list that is not
            // a List<string> becomes null through the "as" cast.
            if (toolchainProperties.TryGetToolchainPropertyValue(librariesPropertyName, out propertyValue))
            {
                linkerSettings.Libraries = propertyValue as List<string>;
            }

            librariesPropertyName = language == Language.C ? "armgcc.linker.libraries.LibrarySearchPaths" : "armgcccpp.linker.libraries.LibrarySearchPaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(librariesPropertyName, out propertyValue))
            {
                linkerSettings.LibrarySearchPaths = propertyValue as List<string>;
            }

            // From here on, each flag is passed through unchanged as its raw string list under its
            // full language-specific key, e.g. "armgcccpp.linker.general.GenerateMAPFile" for a
            // C++ project; absent keys are skipped.
            librariesPropertyName = language == Language.C ? "armgcc.linker.general.DoNotUseStandardStartFiles" : "armgcccpp.linker.general.DoNotUseStandardStartFiles";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.DoNotUseDefaultLibraries" : "armgcccpp.linker.general.DoNotUseDefaultLibraries";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.NoStartupOrDefaultLibs" : "armgcccpp.linker.general.NoStartupOrDefaultLibs";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.OmitAllSymbolInformation" : "armgcccpp.linker.general.OmitAllSymbolInformation";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.NoSharedLibraries" : "armgcccpp.linker.general.NoSharedLibraries";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.GenerateMAPFile" : "armgcccpp.linker.general.GenerateMAPFile";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.UseNewlibNano" : "armgcccpp.linker.general.UseNewlibNano";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.general.AdditionalSpecs" : "armgcccpp.linker.general.AdditionalSpecs";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.optimization.GarbageCollectUnusedSections" : "armgcccpp.linker.optimization.GarbageCollectUnusedSections";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.optimization.EnableFastFloatingPointLibrary" : "armgcccpp.linker.optimization.EnableFastFloatingPointLibrary";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.optimization.EnableUnsafeMatchOptimizations" : "armgcccpp.linker.optimization.EnableUnsafeMatchOptimizations";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.optimization.EnableFastMath" : "armgcccpp.linker.optimization.EnableFastMath";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.optimization.GeneratePositionIndependentCode" : "armgcccpp.linker.optimization.GeneratePositionIndependentCode";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.optimization.PutReadOnlyDataInWritableDataSection" : "armgcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            // The Flash, Sram and ExternalRAM memory settings are likewise only carried in
            // OtherProperties, not mapped to typed fields.
            librariesPropertyName = language == Language.C ? "armgcc.linker.memorysettings.Flash" : "armgcccpp.linker.memorysettings.Flash";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.memorysettings.Sram" : "armgcccpp.linker.memorysettings.Sram";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.memorysettings.ExternalRAM" : "armgcccpp.linker.memorysettings.ExternalRAM";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.miscellaneous.LinkerScripts" : "armgcccpp.linker.miscellaneous.LinkerScripts";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.miscellaneous.OtherOptions" : "armgcccpp.linker.miscellaneous.OtherOptions";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            librariesPropertyName = language == Language.C ? "armgcc.linker.miscellaneous.OtherObjects" : "armgcccpp.linker.miscellaneous.OtherObjects";
            AddToOtherProperties(toolchainProperties, linkerSettings, librariesPropertyName);

            // LinkerFlags becomes the linker's MiscellaneousSettings, not an OtherProperties
            // entry.
            librariesPropertyName = language == Language.C ? "armgcc.linker.miscellaneous.LinkerFlags" : "armgcccpp.linker.miscellaneous.LinkerFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(librariesPropertyName, out propertyValue))
            {
                // FirstOrDefault on an empty list yields null, which is coalesced to an empty
                // string, so a present but empty property gives "" instead of throwing.
                linkerSettings.MiscellaneousSettings = propertyValue.FirstOrDefault() ?? string.Empty;
            }
            #endregion
            return linkerSettings;
        }

        /// <summary>
        /// Adds the to other properties.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="propertyName">Name of the property.</param>
        private static void AddToOtherProperties(ToolchainProperties toolchainProperties, OptionsBase settings, string propertyName)
        {
            // Copies one property under its own key only when it exists; callers must give
            // settings a non-null OtherProperties first, and every caller here assigns a new
            // dictionary before calling.
            IList<string> propertyValue;
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                // The value list from TryGetToolchainPropertyValue is stored as is; a second call
                // with the same name would throw on Dictionary.Add.
                settings.OtherProperties.Add(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Gets the assembler settings.
        /// </summary>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="language">The language.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        private static InlineAssemblerOptions GetAssemblerSettings(IToolchain toolchain, ToolchainProperties toolchainProperties, Language language, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary, string deviceName)
        {
            // Chooses the C++ or C inline assembler by language, and both receive the shared
            // replaceable dictionary and common options.
            InlineAssemblerOptions assembler = language != Language.C ? (InlineAssemblerOptions)new CppAssembler(replacableDictionary, commonOptions) : new CAssembler(replacableDictionary, commonOptions);

            #region Copy the backward compatible properties
            // A fresh dictionary is needed before AddToOtherProperties runs at the end of this
            // method.
            assembler.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> propertyValue;
            string propertyName = language == Language.C ? "armgcc.assembler.general.IncludePaths" : "armgcccpp.assembler.general.IncludePaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                // Include paths are assigned as the IList returned, with no List<string> cast, so
                // they cannot become null through a failed cast.
                assembler.IncludePaths = propertyValue;
            }

            propertyName = language == Language.C ? "armgcc.assembler.debugging.DebugLevel" : "armgcccpp.assembler.debugging.DebugLevel";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                // DebugLevel uses First(), so a key that is present but holds an empty list
                // throws, unlike the flags below, which fall back to an empty string.
                assembler.DebugLevel = propertyValue.First();
            }

            propertyName = language == Language.C ? "armgcc.assembler.general.AssemblerFlags" : "armgcccpp.assembler.general.AssemblerFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                // A present but empty AssemblerFlags list yields "" through FirstOrDefault and the
                // null coalesce.
                assembler.MiscellaneousSettings = propertyValue.FirstOrDefault() ?? string.Empty;
            }

            // The version-announce flag has no typed field and is only passed through
            // OtherProperties when present.
            propertyName = language == Language.C ? "armgcc.assembler.general.AnounceVersion" : "armgcccpp.assembler.general.AnounceVersion";
            AddToOtherProperties(toolchainProperties, assembler, propertyName);
            #endregion
            return assembler;
        }

        /// <summary>
        /// Gets the archiver settings.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="language">The language.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns></returns>
        private static ArchiverOptions GetArchiverSettings(ToolchainProperties toolchainProperties, Language language, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // Chooses the C++ or C archiver by language; the cast on the C branch gives both
            // branches a common type.
            ArchiverOptions archiver = language != Language.C ? new CppArchiverSettings(replacableDictionary, commonOptions) : (ArchiverOptions)new CArchiverSettings(replacableDictionary, commonOptions);
            // OtherProperties starts empty and nothing is added to it here; ArchiverFlags is the
            // only archiver property read.
            archiver.OtherProperties = new Dictionary<string, IList<string>>();

            IList<string> propertyValue;
            string propertyName = language == Language.C ? "armgcc.archiver.general.ArchiverFlags" : "armgcccpp.archiver.general.ArchiverFlags";
            // The first flag string becomes MiscellaneousSettings; an empty list gives "" and a
            // missing key leaves the constructor's value.
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                archiver.MiscellaneousSettings = propertyValue.FirstOrDefault() ?? string.Empty;
            }

            return archiver;
        }

        /// <summary>
        /// Gets the preprocessing assembler settings.
        /// </summary>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="language">The language.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        private static PreprocessingAssemblerOptions GetPreprocessingAssemblerSettings(IToolchain toolchain, ToolchainProperties toolchainProperties, Language language, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary, string deviceName)
        {
            // Chooses the C++ or C preprocessing assembler by language, with the same shared
            // dictionaries as the other tools.
            PreprocessingAssemblerOptions preprocessingAssembler = language != Language.C ? (PreprocessingAssemblerOptions)new CppPreProcessingAssembler(replacableDictionary, commonOptions) : new CPreProcessingAssembler(replacableDictionary, commonOptions);

            #region Copy the backward compatible properties
            // OtherProperties is created before the guarded block, so even when nothing is copied
            // it is returned as an empty dictionary.
            preprocessingAssembler.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> propertyValue;
            string propertyName = language == Language.C ? "armgcc.preprocessingassembler.general.IncludePaths" : "armgcccpp.preprocessingassembler.general.IncludePaths";
            // Every other preprocessing-assembler property is read only inside this block; if the
            // IncludePaths key is missing, the object is returned with none of the symbols, flags
            // or debug settings copied.
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                preprocessingAssembler.IncludePaths = propertyValue;

                var propertyName2 = language == Language.C ? "armgcc.preprocessingassembler.general.DefaultIncludePath" : "armgcccpp.preprocessingassembler.general.DefaultIncludePath";
                // DefaultIncludePath is read unconditionally, without TryGet, once IncludePaths
                // exists, and First() below throws if its list is empty.
                var defaultValue = toolchainProperties.GetToolchainPropertyValue(propertyName2);
                bool defaultIncludePath;
                bool.TryParse(defaultValue.First(), out defaultIncludePath);
                // The raw value list is stored under its full key exactly as read from the
                // properties.
                preprocessingAssembler.OtherProperties.Add(propertyName2, defaultValue);

                propertyName = language == Language.C ? "armgcc.preprocessingassembler.symbols.DefSymbols" : "armgcccpp.preprocessingassembler.symbols.DefSymbols";
                if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
                {
                    // Defined and undefined symbols go through an "as List<string>" cast, so a
                    // stored list of another IList type is assigned as null.
                    preprocessingAssembler.SymbolDefines = propertyValue as List<string>;
                }

                propertyName = language == Language.C ? "armgcc.preprocessingassembler.symbols.UndefSymbols" : "armgcccpp.preprocessingassembler.symbols.UndefSymbols";
                if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
                {
                    preprocessingAssembler.SymbolUndefines = propertyValue as List<string>;
                }

                propertyName = language == Language.C ? "armgcc.preprocessingassembler.general.SuppressWarnings" : "armgcccpp.preprocessingassembler.general.SuppressWarnings";
                if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
                {
                    // SupressWarnings takes only the first string, and a present but empty list
                    // throws here.
                    preprocessingAssembler.SupressWarnings = propertyValue.First();
                }

                propertyName = language == Language.C ? "armgcc.preprocessingassembler.general.AnounceVersion" : "armgcccpp.preprocessingassembler.general.AnounceVersion";
                if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
                {
                    // This does the same thing as AddToOtherProperties, inline: the value list is
                    // passed through under its full key only when the key exists.
                    preprocessingAssembler.OtherProperties.Add(propertyName, propertyValue);
                }

                propertyName = language == Language.C ? "armgcc.preprocessingassembler.debugging.DebugLevel" : "armgcccpp.preprocessingassembler.debugging.DebugLevel";
                if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
                {
                    // DebugLevel takes the first value, and a present but empty list throws, as in
                    // the inline assembler builder.
                    preprocessingAssembler.DebugLevel = propertyValue.First();
                }

                propertyName = language == Language.C ? "armgcc.preprocessingassembler.general.AssemblerFlags" : "armgcccpp.preprocessingassembler.general.AssemblerFlags";
                if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
                {
                    // Flags fall back to "" when the list is present but empty, matching the
                    // assembler and archiver builders.
                    preprocessingAssembler.MiscellaneousSettings = propertyValue.FirstOrDefault() ?? string.Empty;
                }
                #endregion
            }

            // Returns the object even when IncludePaths was absent, with only the constructor's
            // values and an empty OtherProperties.
            return preprocessingAssembler;
        }

        #endregion
    }
}
