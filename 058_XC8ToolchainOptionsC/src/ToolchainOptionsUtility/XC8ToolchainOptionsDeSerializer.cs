/*
 * Builds the XC8 project option objects from saved toolchain settings.
 * XC8DefaultIncludePathProvider derives the system include folders from the package base path, and
 * XC8ToolchainHelper asks an MDFP path provider for a device pack and formats it as a quoted path
 * and as an -mdfp option. XC8ToolchainOptionsDeSerializer puts those values into a
 * token-replacement dictionary and reads the property set through ToolchainProjectPropertyManager.
 * It then fills common, compiler, linker, assembler and archiver options in that order. The
 * compiler step writes extra entries into the shared common-options dictionary.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using XC8ToolchainOptions.C.ToolchainOptions;


namespace XC8ToolchainOptions.C.ToolchainOptionsUtility
{
    /// <summary>
    /// Paths are built by string combination. Only the parent of the package base path is checked
    /// for existence; the derived folders are not.
    /// </summary>
    public class XC8DefaultIncludePathProvider
    {
        /// <summary>
        /// Gives List of default include paths for the project for XC8
        /// </summary>
        /// <returns>List of include paths with which a new XC8 project should be instantiated</returns>
        public virtual IList<string> GetDefaultIncludePaths(string deviceName, string packageBasePath)
        {
            var paths = new List<string>();
            string avrBasePath = packageBasePath;
            // With a null or empty base path, no folder is derived and an empty list is returned.
            if (string.IsNullOrEmpty(avrBasePath))
            {
                //if basePath is not valid, return an empty list.
                return paths;
            }
            // The parent of the given path is the tool root. For example, "/opt/xc8/bin" gives
            // "/opt/xc8", and the first entry becomes "/opt/xc8/avr/avr/include".
            string avrToolBasePath = Path.GetDirectoryName(avrBasePath);
            if (!string.IsNullOrEmpty(avrToolBasePath) && Directory.Exists(avrToolBasePath))
            {
                //fixed path
                var xc8BasePath = Path.Combine(avrToolBasePath, "avr");
                var xc8Includepath = Path.Combine(xc8BasePath, "avr", "include");
                paths.Add(xc8Includepath);
                if (xc8BasePath != null)
                {
                    string xc8LibPath = Path.Combine(xc8BasePath, "lib", "gcc", "avr");
                    // The GCC version folder is found rather than fixed. For example,
                    // "/opt/xc8/avr/lib/gcc/avr/5.4.0" adds its include-fixed and include folders.
                    string xc8VersionDir = this.GetVersionDir(xc8LibPath);

                    paths.AddRange(new[] { Path.Combine(xc8VersionDir, "include-fixed"), Path.Combine(xc8VersionDir, "include") });
                }

                // The device-pack folder is added last, after the fixed and versioned folders.
                addDFPPath(paths, avrToolBasePath, deviceName);
            }
            return paths;
        }

        /// <summary>
        /// The folder depends only on the tool root. It is "&lt;toolPath&gt;/dfp/xc8/avr/include"
        /// for any device name.
        /// </summary>
        static private void addDFPPath(List<string> list, string toolPath, string deviceName)
        {
            //Dynamic path
            //Following is the XC8 pack path
            var xc8IncludeFolder = Path.Combine(new[]
                {
                    toolPath,
                    "dfp",
                    "xc8",
                    "avr",
                    "include"
                });
            list.Add(xc8IncludeFolder);
        }

        /// <summary>
        /// Returns the full path of the first subfolder that the file system lists under libDir. If
        /// there is none, or libDir does not exist, it returns an empty string. Other I/O
        /// exceptions propagate to the caller.
        /// </summary>
        internal string GetVersionDir(string libDir)
        {
            string versionString = string.Empty;
            try
            {
                versionString = Directory.EnumerateDirectories(libDir).FirstOrDefault() ?? string.Empty;
            }
            catch (DirectoryNotFoundException)
            {
                versionString = string.Empty;
            }
            return versionString;
        }
    }

    /// <summary>
    /// Wraps an injectable MDFP path provider; the parameterless constructor creates the default
    /// one.
    /// </summary>
    public class XC8ToolchainHelper
    {
        private Toolchain.XC8ToolchainProvider.XC8Common.ToolchainOptionsHelper.XC8MdfpPathProvider MDFPPathProvider;

        public XC8ToolchainHelper()
            :this(new Toolchain.XC8ToolchainProvider.XC8Common.ToolchainOptionsHelper.XC8MdfpPathProvider())
        { }

        public XC8ToolchainHelper(Toolchain.XC8ToolchainProvider.XC8Common.ToolchainOptionsHelper.XC8MdfpPathProvider pathProvider)
        {
            // A null provider is refused here so that later calls never reach a null field.
            if (pathProvider == null)
            {
                throw new ArgumentNullException("pathProvider");
            }

            MDFPPathProvider = pathProvider;
        }

        /// <summary>
        /// returns MDFP pack path
        /// </summary>
        /// <returns> string containing the path to the MDFP pack with quotes, empty string if the MDFP pack not available </returns>
        public string GetMDFPPath(string deviceName)
        {
            string mdfpFilePath = string.Empty;
            // The provider reports success and fills the out value. Only on success is the path
            // wrapped in double quotes, so paths containing spaces stay one argument. On failure,
            // whatever the provider wrote to the out value is returned unchanged.
            bool success = MDFPPathProvider.GetMdfpPath(deviceName, out mdfpFilePath);
            if (success)
            {
                mdfpFilePath = "\"" + mdfpFilePath + "\"";
            }

            return mdfpFilePath;
        }

        /// <summary>
        /// returns pack used for the toolchain
        /// </summary>
        /// <returns> string containing options to be consumed by XC8 toolchain, empty string if the pack not available </returns>
        public string GetPackOptions(string deviceName)
        {
            string packOption = string.Empty;
            string mdfpFile = GetMDFPPath(deviceName);
            if (!string.IsNullOrEmpty(mdfpFile))
            {
                // Spaces on both sides let the option be concatenated into a command line. For
                // example, a pack at "C:\p" gives " -mdfp="C:\p" ".
                packOption = string.Format(" -mdfp={0} ", mdfpFile);
            }
            return packOption;
        }
    }

    public class XC8ToolchainOptionsDeSerializer
    {
        /// <summary>
        /// The replacement dictionary is built first, because both the property parsing and every
        /// options object receive it. The compiler step must run after CommonOptions is set. It
        /// adds optimisation and code-generation flags to the common-options dictionary it
        /// receives, and the linker, assembler and archiver steps then receive the same
        /// CommonOptions value.
        /// </summary>
        public XC8ProjectToolchainOptions GetAsToolchainSettings(string toolchainSettings, string deviceName, IToolchainOptionsXmlTemplateProvider templateProvider, IToolchain toolchain, IList<string> defaultIncludePaths)
        {
            var replacementsDictionary = GetReplacementDictionary(deviceName, defaultIncludePaths, toolchain);

            // The saved settings string is read against the XML template, and the token dictionary
            // is used to fill template values.
            var toolchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, templateProvider, replacementsDictionary);

            var xc8ProjectToolchainOptions = new XC8ProjectToolchainOptions(replacementsDictionary);
            if (xc8ProjectToolchainOptions != null)
            {



                // Common options
                xc8ProjectToolchainOptions.CommonOptions = GetCommonOptions(toolchainProperties, deviceName, templateProvider, toolchain);


                xc8ProjectToolchainOptions.CCompiler = GetCompilerSettings(deviceName, defaultIncludePaths, toolchainProperties, xc8ProjectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacementsDictionary);
                xc8ProjectToolchainOptions.Linker = GetLinkerSettings(toolchainProperties, xc8ProjectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacementsDictionary);
                xc8ProjectToolchainOptions.Assembler = GetAssemblerSettings(toolchainProperties, xc8ProjectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacementsDictionary);
                xc8ProjectToolchainOptions.Archiver = GetArchiverSettings(toolchainProperties, xc8ProjectToolchainOptions.CommonOptions as Dictionary<string, List<string>>, replacementsDictionary);
            }

            return xc8ProjectToolchainOptions;
        }

        // Substitution tokens. These tokens should match the ones in tool-configuration.xml
        private Dictionary<string, string> GetReplacementDictionary(string deviceName, IList<string> defaultIncludePaths, IToolchain toolchain)
        {

            IDeviceSupportInformation deviceSupportInfo = new XC8ToolchainOptions.C.XC8LanguageDeviceSupportInformation();
            var toolchainHelper = new XC8ToolchainHelper();
            var dictionary = new Dictionary<string, string>();
            dictionary.Add("($DEVICE)", deviceSupportInfo.GetToolchainFriendlyDeviceName(deviceName));
            // All default include paths go into one value, separated by the platform newline.
            dictionary.Add("($DefaultIncludePaths)", string.Join(Environment.NewLine, defaultIncludePaths));
            dictionary.Add("($MemoryFile)", Resources.memoryFileName);
            dictionary.Add("($DeviceMacro)", GetDeviceMacro(deviceName));
            // The quoted pack path and the full -mdfp option come from the same provider lookup
            // logic, so they agree for a device.
            dictionary.Add("($MDFPPath)", toolchainHelper.GetMDFPPath(deviceName));
            dictionary.Add("($PackOptions)", toolchainHelper.GetPackOptions(deviceName));
            return dictionary;
        }

        /// <summary>
        /// This function extracts the properties common to the different compilation steps (compile, assemble, link)
        /// </summary>
        /// <param name="toolchainProperties">Collection of properties and their values</param>
        /// <returns> A dictionary containing properties common to all steps </returns>
        private Dictionary<string, List<string>> GetCommonOptions(ToolchainProperties toolchainProperties, string deviceName, IToolchainOptionsXmlTemplateProvider templateProvider, IToolchain toolchain)
        {
            var toolchainHelper = new XC8ToolchainHelper();
            var commonOptions = new Dictionary<string, List<string>>();
            string[] commonPropertiesWithBoolValue = new[] { 
              "com.norvador.xc8.common.optimization.RelaxBranches"
            };

            // Each listed boolean property is stored as "True" or "False". If the value fails to
            // parse, TryParse leaves false. First() throws if the property yields an empty list.
            for (int i = 0; i < commonPropertiesWithBoolValue.Count(); i++)
            {
                bool propertyValue;
                bool.TryParse(toolchainProperties.GetToolchainPropertyValue(commonPropertiesWithBoolValue[i]).First(), out propertyValue);
                commonOptions.Add(commonPropertiesWithBoolValue[i], new List<string>() { propertyValue.ToString() });
            }

            string commonMiscFlags;

            // A missing flags value becomes an empty string, so the entry is always present with
            // one element.
            commonMiscFlags = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.common.miscellaneous.CommonFlags").FirstOrDefault() ?? string.Empty;
            commonOptions.Add("com.norvador.xc8.common.miscellaneous.CommonFlags", new List<string>() { commonMiscFlags });

            return commonOptions;
        }

        /// <summary>
        /// This function extracts compiler specific properties for the project
        /// </summary>
        /// <param name="toolchainProperties">Collection of properties and their values</param>
        private CCompilerOptions GetCompilerSettings(string deviceName, IList<string> defaultIncludePaths, ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // Go over the list of all properties for compiler. Take out default ones as some of them need
            // special treatment
            string[] propertiesToExclude =
            {
                "com.norvador.xc8.compiler.Command",
                "com.norvador.xc8.compiler.directories.IncludePaths",
                "com.norvador.xc8.compiler.preprocessor.UndefSymbols",
                "com.norvador.xc8.compiler.symbols.DefSymbols",
                "com.norvador.xc8.compiler.warnings.WarningsAsErrors",
                "com.norvador.xc8.compiler.optimization.level",
                "com.norvador.xc8.compiler.miscellaneous.OtherFlags",
                "com.norvador.xc8.compiler.optimization.DebugLevel",
                "com.norvador.xc8.compiler.miscellaneous.Verbose",
                "com.norvador.xc8.compiler.Command",
                "com.norvador.xc8.compiler.AllOptions",
                "com.norvador.xc8.compiler.general",
                "com.norvador.xc8.compiler.symbols",
                "com.norvador.xc8.compiler.directories",
                "com.norvador.xc8.compiler.optimization",
                "com.norvador.xc8.compiler.warnings",
                "com.norvador.xc8.compiler.miscellaneous",
                "com.norvador.xc8.compiler.debugging"
            };

            XC8CCompilerOptions settings = new XC8CCompilerOptions(replacableDictionary,commonOptions);

            settings.IncludePaths = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.directories.IncludePaths");
            settings.SymbolUndefines = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.preprocessor.UndefSymbols");
            settings.DefaultIncludePaths = defaultIncludePaths;
            settings.SymbolDefines = getSymbolDefined(deviceName, toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.symbols.DefSymbols"));
            // First() throws InvalidOperationException if any of these properties yields an empty
            // list. Each is read as a single value.
            settings.DebugLevel = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.optimization.DebugLevel").First();
            settings.OptimizationLevel = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.optimization.level").First();
            bool isVerbose = false;
            // TryParse accepts only "true" or "false" in any letter case. Any other text leaves
            // the flag false.
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.miscellaneous.Verbose").First(), out isVerbose);
            settings.Verbose = isVerbose;
            bool isWae = false;
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.warnings.WarningsAsErrors").First(), out isWae);
            settings.WarningsAsErrors = isWae;
            settings.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.compiler.miscellaneous.OtherFlags").First();

            // Only keys starting with the compiler prefix and not excluded are kept. The result is
            // a new dictionary, so later changes to it do not touch toolchainProperties.
            var nonEssentials = toolchainProperties.Properties.Where(x => !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith("com.norvador.xc8.compiler")).ToDictionary(x => x.Key, x => x.Value);

            settings.OtherProperties = nonEssentials;

            // Runs after OtherProperties and OptimizationLevel are set, because it reads both.
            addOptimizationPropertyToCommonOption(commonOptions, settings);

            return settings;
        }

        private IList<string> getSymbolDefined(string deviceName, IList<string> symbolDefined)
        {
            // The copy leaves the caller's list untouched. The device token is appended only if
            // absent, so it appears once. It is later replaced through the "($DeviceMacro)" entry
            // of the dictionary.
            IList<string> list = new List<string>(symbolDefined);
            if (!list.Contains("($DeviceMacro)"))
            {
                list.Add("($DeviceMacro)");
            }
            return list;
        }

        private string GetDeviceMacro(string deviceName)
        {
            return string.Format("__{0}__", deviceName);
        }

        private static void addOptimizationPropertyToCommonOption(Dictionary<string, List<string>> commonOptions, XC8CCompilerOptions compilerSettings)
        {
            // Boolean compiler flags that are also shared with the other steps.
            string[] commonPropertiesInOptmiziationWithBoolValue = new[] { 
              "com.norvador.xc8.compiler.general.ChangeDefaultBitFieldUnsigned",
              "com.norvador.xc8.compiler.general.ChangeDefaultCharTypeUnsigned",
              "com.norvador.xc8.compiler.optimization.PackStructureMembers",
              "com.norvador.xc8.compiler.optimization.AllocateBytesNeededForEnum",
              "com.norvador.xc8.compiler.optimization.PrepareFunctionsForGarbageCollection",
              "com.norvador.xc8.compiler.PrepareDataForGarbageCollection"
            };


            // Only flags present in OtherProperties are copied, overwriting any existing entry
            // with the same key. Absent flags leave the common options without that key.
            foreach (var prop in compilerSettings.OtherProperties)
            {
                if (commonPropertiesInOptmiziationWithBoolValue.Contains(prop.Key) && prop.Key.StartsWith("com.norvador.xc8.compiler"))
                {
                    commonOptions[prop.Key] = prop.Value as List<string>;
                }
            }

            // The optimisation level is always set, even when empty. An indexer assignment is used
            // rather than Add, so a repeated call overwrites instead of throwing.
            commonOptions["com.norvador.xc8.compiler.optimization.level"] = new System.Collections.Generic.List<string>() { compilerSettings.OptimizationLevel };
        }

        private LinkerOptions GetLinkerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            LinkerOptions settings = new XC8LinkerOptions(replacableDictionary,commonOptions);

            settings.MiscellaneousSettings = toolchainProperties.GetToolchainPropertyValue("com.norvador.xc8.linker.miscellaneous.LinkerFlags").First();

            // A fresh dictionary is needed because AddToOtherProperties adds into it.
            // Dictionary.Add would throw on a repeated name, and each name below is distinct.
            settings.OtherProperties = new Dictionary<string, IList<string>>();

            IList<string> propertyValue;
            // Libraries and search paths are set only when the property exists. Otherwise the
            // constructor's values remain.
            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.linker.libraries.Libraries", out propertyValue))
            {
                settings.Libraries = propertyValue as List<string>;
            }

            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.linker.libraries.LibrarySearchPaths", out propertyValue))
            {
                settings.LibrarySearchPaths = propertyValue as List<string>;
            }

            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.optimization.RelaxBranches");
            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.miscellaneous.OtherCommonFlags");
            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.general.DoNotUseDefaultLibraries");
            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.optimization.GarbageCollectUnusedSections");
            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.general.UseVprintfLibrary");
            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.general.GenerateMAPFile");
            AddToOtherProperties(toolchainProperties, settings, "com.norvador.xc8.linker.miscellaneous.MemorySummary");

            // When the property is present, this assigns the same first value that was read above.
            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.linker.miscellaneous.LinkerFlags", out propertyValue))
            {
                settings.MiscellaneousSettings = propertyValue.First();
            }

            return settings;
        }

        /// <summary>
        /// Copies one property into OtherProperties under its own name, and only when the property
        /// set contains it.
        /// </summary>
        private void AddToOtherProperties(ToolchainProperties toolchainProperties, OptionsBase settings, string propertyName)
        {
            IList<string> propertyValue;
            if (toolchainProperties.TryGetToolchainPropertyValue(propertyName, out propertyValue))
            {
                settings.OtherProperties.Add(propertyName, propertyValue);
            }
        }

        private InlineAssemblerOptions GetAssemblerSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // Every assembler property is optional. Properties that are not found keep the values
            // set by the constructor, and DebugLevel and flags take only the first value.
            XC8AssemblerOptions settings = new XC8AssemblerOptions(replacableDictionary, commonOptions);

            IList<string> propertyValue;
            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.assembler.general.IncludePaths", out propertyValue))
            {
                settings.IncludePaths = propertyValue as List<string>;
            }

            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.assembler.debugging.DebugLevel", out propertyValue))
            {
                settings.DebugLevel = propertyValue.First();
            }

            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.assembler.miscellaneous.AssemblerFlags", out propertyValue))
            {
                settings.MiscellaneousSettings = propertyValue.First();
            }

            return settings;
        }

        private ArchiverOptions GetArchiverSettings(ToolchainProperties toolchainProperties, Dictionary<string, List<string>> commonOptions, Dictionary<string, string> replacableDictionary)
        {
            // Only the archiver flags are read, and they take the first value when the property
            // exists.
            ArchiverOptions settings = new XC8ArchiverOptions(replacableDictionary, commonOptions);

            IList<string> propertyValue;
            if (toolchainProperties.TryGetToolchainPropertyValue("com.norvador.xc8.archiver.general.ArchiverFlags", out propertyValue))
            {
                settings.MiscellaneousSettings = propertyValue.First();
            }

            return settings;
        }
    }
}
