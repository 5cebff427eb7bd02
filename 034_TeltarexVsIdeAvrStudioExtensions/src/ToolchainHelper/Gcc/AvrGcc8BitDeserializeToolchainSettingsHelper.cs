/*
 * Rebuilds a typed AVR 8-bit toolchain options object from the XML toolchain settings stored in a
 * project. GetAsToolchainSettings builds a one-entry substitution dictionary from the default
 * include paths and has ToolchainProjectPropertyManager parse the XML into a property bag. It then
 * picks the C or C++ options object by language and fills its common options first, because every
 * per-tool builder after that receives that same dictionary along with the substitution
 * dictionary. The compiler builders read their required keys with First, which throws on an empty
 * result. The linker, assembler and archiver builders probe with TryGetToolchainPropertyValue and
 * leave absent values unset.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc
{
    using System.Collections.Generic;
    using System.Linq;

    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Library.Toolchain;
    using System;
    using System.ComponentModel.Design;

    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation.Gcc;

    /// <summary>
    /// The deserializer helper.
    /// </summary>
    internal class AvrGcc8BitDeserializeToolchainSettingsHelper
    {
        #region Methods

        /// <summary>
        /// Converts toolchainsettings string (that is the XML format content from a project file) to a ProjectToolChainOptions object.
        /// </summary>
        /// <param name="toolchainSettings">
        /// The toolchain settings.
        /// </param>
        /// <param name="deviceName">
        /// The device name.
        /// </param>
        /// <param name="language">
        /// The language.
        /// </param>
        /// <param name="templateProvider">
        /// The template provider.
        /// </param>
        /// <param name="toolchain">
        /// The toolchain.
        /// </param>
        /// <param name="defaultIncludePaths">
        /// The default include paths.
        /// </param>
        /// <param name="toolPath">
        /// The tool path.
        /// </param>
        /// <returns>
        /// The deserialized toolchain settings
        /// </returns>
        internal static ProjectToolchainOptions GetAsToolchainSettings(
            string toolchainSettings, 
            string deviceName, 
            Language language, 
            IToolchainOptionsXmlTemplateProvider templateProvider, 
            IToolchain toolchain, 
            IList<string> defaultIncludePaths, 
            string toolPath)
        {
            // The substitution dictionary is built once and shared. It goes to the property parser
            // and also to the options object and to every tool settings object built below, so all
            // of them see the same default include path text.
            var replacableDictinary = GetReplacableDictinary(defaultIncludePaths);
            var projectProperties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, templateProvider, replacableDictinary);
            ProjectToolchainOptions avr8BitProjectProperties = null;
            ToolFullVersionInfo toolVersionInfo = null;
            // Only C and CPP produce an options object. Any other language leaves
            // avr8BitProjectProperties null, so no tool settings are read and the method returns
            // null.
            switch (language)
        {
                case Language.C:
                    var cOptions = new C8BitProjectToolchainOptions(replacableDictinary, deviceName, toolchain, toolPath);
                    // The version info comes from the options object just built. GetCommonOptions
                    // later uses it to decide whether a -mmcu device flag is generated or the
                    // stored device value is reused.
                    toolVersionInfo = cOptions.Toolversioninfo;
                    avr8BitProjectProperties = cOptions;
                    break;
                case Language.CPP:
                    var cppOptions = new Cpp8BitProjectToolchainOptions(replacableDictinary, deviceName, toolchain, toolPath);
                    toolVersionInfo = cppOptions.Toolversioninfo;
                    avr8BitProjectProperties = cppOptions;
                    break;
                default:
                    break;
            }

            if (avr8BitProjectProperties != null)
            {
                // Common options are set first because each following builder receives them, read
                // back from this property through the Dictionary cast, and passes them into its
                // settings object's constructor.
                avr8BitProjectProperties.CommonOptions = GetCommonOptions(projectProperties, deviceName, toolVersionInfo, toolchain);
                // The C compiler settings are filled for both languages, so a C++ project carries
                // C compiler settings as well.
                avr8BitProjectProperties.CCompiler = GetCompilerSettings(defaultIncludePaths, projectProperties, avr8BitProjectProperties.CommonOptions as Dictionary<string, List<string>>, replacableDictinary);
                // C++ compiler settings are built only for CPP projects; for C projects
                // CppCompiler is left null.
                avr8BitProjectProperties.CppCompiler = language == Language.CPP ? GetCppCompilerSettings(defaultIncludePaths, projectProperties, avr8BitProjectProperties.CommonOptions as Dictionary<string, List<string>>, replacableDictinary) : null;
                // The language is passed on so that the linker, assembler and archiver builders
                // choose between the avrgcc and avrgcccpp key prefixes.
                avr8BitProjectProperties.Linker = GetLinkerSettings(projectProperties, avr8BitProjectProperties.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
                avr8BitProjectProperties.Assembler = GetAssemblerSettings(projectProperties, avr8BitProjectProperties.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
                avr8BitProjectProperties.Archiver = GetArchiverSettings(projectProperties, avr8BitProjectProperties.CommonOptions as Dictionary<string, List<string>>, language, replacableDictinary);
            }

            return avr8BitProjectProperties;
        }

        /// <summary>
        /// Gets the replacable dictinary.
        /// </summary>
        /// <param name="defaultIncludePaths">
        /// The default include paths.
        /// </param>
        /// <returns>
        /// The replacable dictinary.
        /// </returns>
        private static Dictionary<string, string> GetReplacableDictinary(IEnumerable<string> defaultIncludePaths)
        {
            // The single token "($DefaultIncludePaths)" maps to all default include paths joined
            // by Environment.NewLine. For example, paths "p1" and "p2" become "p1", a newline,
            // then "p2". An empty list gives an empty string, and a null argument makes
            // string.Join throw ArgumentNullException.
            return new Dictionary<string, string> { { "($DefaultIncludePaths)", string.Join(Environment.NewLine, defaultIncludePaths) } };
        }

        /// <summary>
        /// Checks if the support Specs is supported
        /// </summary>
        /// <param name="deviceName">the canonical device name</param>
        /// <param name="fullVersionInfo">the versioninfo</param>
        /// <param name="toolchain">the toolchain from which we can get the right device name</param>
        /// <returns>the device name script part -mmcu=DEVICENAME</returns>
        private static string GetDeviceScript(string deviceName, ToolFullVersionInfo fullVersionInfo, IToolchain toolchain)
        {
            // An empty result tells GetCommonOptions to fall back to the device value stored in
            // the project.
            var ret = string.Empty;
            // A device flag is generated only for WinAVR or for toolchains without specs support.
            // In every other case this method returns an empty string.
            if (fullVersionInfo.IsWinAVR || !fullVersionInfo.IsSpecsSupported)
            {
                // The canonical device name is translated through the toolchain's device support
                // provider. A null or empty friendly name leaves the result empty, which also
                // triggers the fallback in GetCommonOptions.
                var friendlyDeviceName = toolchain.GetDeviceSupportInformationProvider().GetToolchainFriendlyDeviceName(deviceName);
                if (!string.IsNullOrEmpty(friendlyDeviceName))
                {
                    // The flag is padded with a space on each side, so that a friendly name "dev"
                    // yields " -mmcu=dev ".
                    ret = string.Format(" -mmcu={0} ", friendlyDeviceName);
                }
            }

            return ret;
        }

        /// <summary>
        /// Gets the common Options
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="deviceName">
        /// Name of the device.
        /// </param>
        /// <param name="toolFullVersionInfo">The tool full version info.</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <returns>
        /// the common options
        /// </returns>
        private static Dictionary<string, List<string>> GetCommonOptions(ToolchainProperties toolchainProperties, string deviceName, ToolFullVersionInfo toolFullVersionInfo, IToolchain toolchain)
        {
            // These seven keys are all handled as booleans. Each one must yield at least one
            // value, otherwise First throws.
            var commonOptionKeys = new [] { "avrgcc.common.outputfiles.hex", "avrgcc.common.outputfiles.lss", "avrgcc.common.outputfiles.eep", "avrgcc.common.outputfiles.srec", "avrgcc.common.outputfiles.usersignatures", "avrgcc.common.optimization.RelaxBranches", "avrgcc.common.ExternalRamMemOvflw" };
            var commonOptions = new Dictionary<string, List<string>>();
            foreach (var commonOptionKey in commonOptionKeys)
            {
                bool commonOption;
                // Unparsable text leaves commonOption false. Parsing is case-insensitive, so
                // "true" or "TRUE" becomes true, while "1", "yes" or an empty string becomes
                // false.
                bool.TryParse(toolchainProperties.GetToolchainPropertyValue(commonOptionKey).First(), out commonOption);
                // The value is written back through bool.ToString, so every stored entry is
                // normalized to exactly "True" or "False".
                commonOptions.Add(commonOptionKey, new List<string> { commonOption.ToString() });
            }

            // For WinAVR or toolchains without specs support this produces the -mmcu flag;
            // otherwise it is empty.
            var script = GetDeviceScript(deviceName, toolFullVersionInfo, toolchain);

            if (string.IsNullOrEmpty(script))
            {
                // FirstOrDefault and the ?? operator make a missing or empty stored device value
                // become an empty string instead of throwing.
                script = toolchainProperties.GetToolchainPropertyValue("avrgcc.common.Device").FirstOrDefault() ?? string.Empty;
            }

            // The device entry always holds exactly one string, which is either the generated
            // flag, the stored value or an empty string.
            commonOptions.Add("avrgcc.common.Device", new[] { script }.ToList());
            return commonOptions;
        }

        /// <summary>
        /// The get compiler settings.
        /// </summary>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>
        /// The compiler settings.
        /// </returns>
        private static CCompilerOptions GetCompilerSettings(IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            var ret = new C8BitCompilerSettings(replacableDictionary, commonOptions);
            // These keys are excluded from OtherProperties. The first eight are copied into
            // dedicated properties below, and the rest are command, all-options and group keys.
            var propertiesToExclude = new[]
                                              {
                                                 "avrgcc.compiler.directories.IncludePaths", "avrgcc.compiler.preprocessor.UndefSymbols", "avrgcc.compiler.optimization.DebugLevel", "avrgcc.compiler.symbols.DefSymbols", "avrgcc.compiler.optimization.level", "avrgcc.compiler.miscellaneous.OtherFlags", "avrgcc.compiler.miscellaneous.Verbose",
                                                  "avrgcc.compiler.warnings.WarningsAsErrors", "avrgcc.compiler.Command", "avrgcc.compiler.AllOptions", "avrgcc.compiler.general", "avrgcc.compiler.preprocessor", "avrgcc.compiler.symbols", "avrgcc.compiler.directories", "avrgcc.compiler.optimization",
                                                  "avrgcc.compiler.debugging", "avrgcc.compiler.warnings", "avrgcc.compiler.miscellaneous"
                                              };
            ret.IncludePaths = toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.directories.IncludePaths");
            ret.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.preprocessor.UndefSymbols");
            // DebugLevel, OptimizationLevel and MiscellaneousSettings keep only the first value of
            // their key, and First throws if the key yields none.
            ret.DebugLevel = toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.optimization.DebugLevel").First();
            // The raw include path list is stored here as well as in the substitution dictionary
            // passed to the constructor.
            ret.DefaultIncludePaths = defaultIncludePaths;
            ret.SymbolDefines = toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.symbols.DefSymbols");
            ret.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.optimization.level").First();
            ret.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.miscellaneous.OtherFlags").First();
            bool isVerbose;
            // An unparsable value leaves isVerbose false, so Verbose is on only for text that
            // parses as true.
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.miscellaneous.Verbose").First(), out isVerbose);
            ret.Verbose = isVerbose;
            bool isWarningsAsErrors;
            // As with Verbose, any text that does not parse as a boolean turns WarningsAsErrors
            // off.
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avrgcc.compiler.warnings.WarningsAsErrors").First(), out isWarningsAsErrors);
            ret.WarningsAsErrors = isWarningsAsErrors;
            // Every remaining key that starts with "avrgcc.compiler" is kept with its full value
            // list. C++ keys are not picked up, because in "avrgcccpp.compiler" the character
            // after "avrgcc" is "c", not ".". ToDictionary throws if the same key appears twice.
            var otherProperties = (from x in toolchainProperties.Properties where !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("avrgcc.compiler") select x).ToDictionary(x => x.Key, x => x.Value);
            ret.OtherProperties = otherProperties;

            return ret;
        }

        /// <summary>
        /// The get cpp compiler settings.
        /// </summary>
        /// <param name="defaultIncludePaths">The default include paths.</param>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>
        /// the filled CppCompilerOptions
        /// </returns>
        private static CppCompilerOptions GetCppCompilerSettings(IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // This mirrors GetCompilerSettings key for key, using the avrgcccpp prefix and the C++
            // settings type.
            var ret = new Cpp8BitCompilerSettings(replacableDictionary, commonOptions);
            var propertiesToExclude = new[]
                                              {
                                                  "avrgcccpp.compiler.directories.IncludePaths", "avrgcccpp.compiler.preprocessor.UndefSymbols", "avrgcccpp.compiler.optimization.DebugLevel", "avrgcccpp.compiler.symbols.DefSymbols", "avrgcccpp.compiler.optimization.level", "avrgcccpp.compiler.miscellaneous.OtherFlags", "avrgcccpp.compiler.miscellaneous.Verbose",
                                                  "avrgcccpp.compiler.warnings.WarningsAsErrors", "avrgcccpp.compiler.Command", "avrgcccpp.compiler.AllOptions", "avrgcccpp.compiler.general", "avrgcccpp.compiler.preprocessor", "avrgcccpp.compiler.symbols", "avrgcccpp.compiler.directories", "avrgcccpp.compiler.optimization",
                                                  "avrgcccpp.compiler.debugging", "avrgcccpp.compiler.warnings", "avrgcccpp.compiler.miscellaneous"
                                              };
            ret.IncludePaths = toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.directories.IncludePaths");
            ret.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.preprocessor.UndefSymbols");
            ret.DebugLevel = toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.optimization.DebugLevel").First();
            ret.DefaultIncludePaths = defaultIncludePaths;
            ret.SymbolDefines = toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.symbols.DefSymbols");
            ret.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.optimization.level").First();
            ret.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.miscellaneous.OtherFlags").First();
            bool isVerbose;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.miscellaneous.Verbose").First(), out isVerbose);
            ret.Verbose = isVerbose;
            bool isWarningsAsErrors;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avrgcccpp.compiler.warnings.WarningsAsErrors").First(), out isWarningsAsErrors);
            ret.WarningsAsErrors = isWarningsAsErrors;
            // The "avrgcccpp.compiler" prefix matches only C++ compiler keys. None of the C keys
            // start with it.
            var otherProperties = (from x in toolchainProperties.Properties where !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("avrgcccpp.compiler") select x).ToDictionary(x => x.Key, x => x.Value);
            ret.OtherProperties = otherProperties;

            return ret;
        }

        /// <summary>
        /// Gets the linker settings.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>
        /// The linker settings.
        /// </returns>
        private static LinkerOptions GetLinkerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            // C selects the C linker type, and every other language, which here can only be CPP,
            // selects the C++ type. Both are used through the LinkerOptions base.
            var ret = language == Language.C ? (LinkerOptions)new C8BitLinkerSettings(replacableDictionary, commonOptions) : new Cpp8BitLinkerSettings(replacableDictionary, commonOptions);
            // OtherProperties is replaced by a new empty dictionary before any
            // AddToOtherProperties call, because those calls Add into it.
            ret.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> temp;
            var propertyName = language == Language.C ? "avrgcc.linker.libraries.Libraries" : "avrgcccpp.linker.libraries.Libraries";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // Libraries is set only when the key exists. If the stored list is not a
                // List<string>, the cast makes Libraries null.
                ret.Libraries = temp as List<string>;
            }

            propertyName = language == Language.C ? "avrgcc.linker.libraries.LibrarySearchPaths" : "avrgcccpp.linker.libraries.LibrarySearchPaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // LibrarySearchPaths follows the same rule: it is set only if the key exists, and
                // a list of another type casts to null.
                ret.LibrarySearchPaths = temp as List<string>;
            }

            // Each general, optimization and memory setting is copied under its full key with all
            // of its values, and only when the project holds that key. Absent keys are skipped
            // without error.
            propertyName = language == Language.C ? "avrgcc.linker.general.DoNotUseStandardStartFiles" : "avrgcccpp.linker.general.DoNotUseStandardStartFiles";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.general.DoNotUseDefaultLibraries" : "avrgcccpp.linker.general.DoNotUseDefaultLibraries";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.general.NoStartupOrDefaultLibs" : "avrgcccpp.linker.general.NoStartupOrDefaultLibs";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.general.OmitAllSymbolInformation" : "avrgcccpp.linker.general.OmitAllSymbolInformation";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.general.NoSharedLibraries" : "avrgcccpp.linker.general.NoSharedLibraries";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.general.GenerateMAPFile" : "avrgcccpp.linker.general.GenerateMAPFile";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.general.UseVprintfLibrary" : "avrgcccpp.linker.general.UseVprintfLibrary";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.optimization.GarbageCollectUnusedSections" : "avrgcccpp.linker.optimization.GarbageCollectUnusedSections";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.optimization.PutReadOnlyDataInWritableDataSection" : "avrgcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.optimization.RelaxBranches" : "avrgcccpp.linker.optimization.RelaxBranches";
            // The linker's own RelaxBranches key is kept separate from
            // avrgcc.common.optimization.RelaxBranches in the common options.
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.memorysettings.InitialStack" : "avrgcccpp.linker.memorysettings.InitialStack";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.memorysettings.Flash" : "avrgcccpp.linker.memorysettings.Flash";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.memorysettings.Sram" : "avrgcccpp.linker.memorysettings.Sram";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.memorysettings.Eeprom" : "avrgcccpp.linker.memorysettings.Eeprom";
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            propertyName = language == Language.C ? "avrgcc.linker.miscellaneous.LinkerFlags" : "avrgcccpp.linker.miscellaneous.LinkerFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // Only the first value of the linker flags key is kept. If the key exists with an
                // empty list, First throws.
                ret.MiscellaneousSettings = temp.First();
            }
            
            return ret;
        }

        /// <summary>
        /// Adds to other properties only if exists.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="propertyName">Name of the property.</param>
        private static void AddToOtherProperties(ToolchainProperties toolchainProperties, OptionsBase settings, string propertyName)
        {
            // The caller must have set OtherProperties to a dictionary first. Every caller in this
            // class does so before its first call.
            IList<string> temp;
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // Dictionary.Add throws if the key is already present. Each caller passes a
                // distinct key once, so that does not happen here.
                settings.OtherProperties.Add(propertyName, temp);
            }
        }

        /// <summary>
        /// Gets the assembler settings.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>the asssembler settings</returns>
        private static InlineAssemblerOptions GetAssemblerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            // The same C8BitAssembler type is used for both languages. Only the key prefix depends
            // on the language.
            var ret = new C8BitAssembler(replacableDictionary, commonOptions);
            ret.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> temp;
            var propertyName = language == Language.C ? "avrgcc.assembler.general.IncludePaths" : "avrgcccpp.assembler.general.IncludePaths";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // IncludePaths is set only if the key exists, and a list that is not a
                // List<string> becomes null through the cast.
                ret.IncludePaths = temp as List<string>;
            }

            propertyName = language == Language.C ? "avrgcc.assembler.debugging.DebugLevel" : "avrgcccpp.assembler.debugging.DebugLevel";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // Only the first value of the debug level is kept. It is read only when the key
                // exists, but an empty value list would still make First throw.
                ret.DebugLevel = temp.First();
            }

            propertyName = language == Language.C ? "avrgcc.assembler.general.AssemblerFlags" : "avrgcccpp.assembler.general.AssemblerFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // Only the first value of the assembler flags is kept, so any further values for
                // this key are dropped.
                ret.MiscellaneousSettings = temp.First();
            }

            propertyName = language == Language.C ? "avrgcc.assembler.general.AnounceVersion" : "avrgcccpp.assembler.general.AnounceVersion";
            // The key is spelled "AnounceVersion" and must match that spelling in the project XML
            // to be found.
            AddToOtherProperties(toolchainProperties, ret, propertyName);
            return ret;
        }

        /// <summary>
        /// The get archiver settings.
        /// </summary>
        /// <param name="toolchainProperties">The toolchain properties.</param>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="language">The language.</param>
        /// <param name="replacableDictionary">The replacable dictionary.</param>
        /// <returns>
        /// The archiver settings
        /// </returns>
        private static ArchiverOptions GetArchiverSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Language language, Dictionary<string, string> replacableDictionary)
        {
            // The same C8BitArchiverSettings type is used for C and C++. Only the flags key prefix
            // differs.
            var ret = new C8BitArchiverSettings(replacableDictionary, commonOptions);
            ret.OtherProperties = new Dictionary<string, IList<string>>();
            IList<string> temp;
            var propertyName = language == Language.C ? "avrgcc.archiver.general.ArchiverFlags" : "avrgcccpp.archiver.general.ArchiverFlags";
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out temp))
            {
                // Only the first value of the archiver flags is kept. If the key is absent,
                // MiscellaneousSettings stays at whatever the constructor set.
                ret.MiscellaneousSettings = temp.First();
            }

            return ret;
        }
        #endregion
    }
}
