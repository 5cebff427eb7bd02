/*
 * Turns a flat property dictionary, in which each key maps to a list of strings, into a
 * ProjectToolchainOptions split into common, C compiler, linker, assembler and archiver sections.
 * GetToolchainSettings is the public entry point. It calls one private builder per section, and
 * every builder reads the same dictionary without changing it. Well-known keys become typed
 * fields, and single-valued fields take the first list element. Other keys go into
 * OtherProperties: the compiler section takes them by prefix minus an exclusion list, while the
 * linker and assembler sections take them from a fixed list through AddToOtherProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;

namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    public class ProjectToolchainOptionProvider
    {
        /// <summary>
        /// toolchainProperties must not be null, because each builder calls TryGetValue on it. A
        /// key that is missing leaves the matching field at its default. A key whose list is empty
        /// makes First() throw InvalidOperationException wherever a single value is read.
        /// </summary>
        public ProjectToolchainOptions GetToolchainSettings(Dictionary<string, List<string>> toolchainProperties)
        {
            ProjectToolchainOptions projectToolchainOptions = new GCCProjectToolchainOptions();
            if(projectToolchainOptions != null)
            {
                projectToolchainOptions.CommonOptions = GetCommonOptions(toolchainProperties);
                projectToolchainOptions.CCompiler = GetCompilerSettings(toolchainProperties);
                projectToolchainOptions.Linker = GetLinkerSettings(toolchainProperties);
                projectToolchainOptions.Assembler = GetAssemblerSettings(toolchainProperties);
                projectToolchainOptions.Archiver = GetArchiverSettings(toolchainProperties);
            }
            return projectToolchainOptions;
        }

        /// <summary>
        /// Looks only at seven boolean keys. A key is left out of the result when it is absent or
        /// when its first value does not parse as a bool. A kept value is rewritten through
        /// bool.ToString.
        /// </summary>
        private Dictionary<string, List<string>> GetCommonOptions(Dictionary<string, List<string>> toolchainProperties)
        {
            string[] validProperties = { GccToolchainConstants.GenerateHex, GccToolchainConstants.GenerateLSS, GccToolchainConstants.GenerateEEP, GccToolchainConstants.GenerateSREC, GccToolchainConstants.GenerateUserSignatures, GccToolchainConstants.mRelax, GccToolchainConstants.ExternalRamMemoryOverflow};

            var properties = new Dictionary<string, List<string>>();
            foreach (var property in validProperties)
            {
                bool boolValue;
                List<string> stringValues = new List<string>();
                if (toolchainProperties.TryGetValue(property, out stringValues))
                {
                    // bool.TryParse ignores case and surrounding whitespace. For example, ["TRUE"]
                    // is stored as ["True"], while ["1"] fails to parse and the key is dropped.
                    if (bool.TryParse(stringValues.First(), out boolValue))
                    {
                        properties.Add(property, new List<string> { boolValue.ToString() });
                    }
                }
            }
            
            return properties;
        }

        /// <summary>
        /// Maps the include paths, the undefined and defined symbols, the debug and optimization
        /// levels, the miscellaneous flags, Verbose and WarningsAsErrors to typed fields.
        /// List-valued fields share the input's list instances.
        /// </summary>
        private CCompilerOptions GetCompilerSettings(Dictionary<string, List<string>> toolchainProperties)
        {
            CCompilerOptions compilerSettings = new CCompilerOptions();
            // Holds the keys that become typed fields plus the Command, AllOptions and group keys.
            // All of them are kept out of OtherProperties below.
            string[] propertiesToExclude = {
                GccToolchainConstants.CompilerIncludePaths,
                GccToolchainConstants.UndefSumbols, 
                GccToolchainConstants.DebugLevel, 
                GccToolchainConstants.DefSymbols, 
                GccToolchainConstants.Optimization, 
                GccToolchainConstants.CompilerMiscellaneous, 
                GccToolchainConstants.Verbose, 
                GccToolchainConstants.WarningsAsErrors, 
                GccToolchainConstants.Command, 
                GccToolchainConstants.AllOptions, 
                GccToolchainConstants.GeneralGroup,
                GccToolchainConstants.PreProcessorGroup,
                GccToolchainConstants.SymbolGroup,
                GccToolchainConstants.DirectoryGroup,
                GccToolchainConstants.OptimizationGroup,
                GccToolchainConstants.DebuggingGroup,
                GccToolchainConstants.WarningGroup,
                GccToolchainConstants.CompilerMiscellaneousGroup};
            List<string> propertyValue;
            if (toolchainProperties.TryGetValue(GccToolchainConstants.CompilerIncludePaths, out propertyValue))
            {
                compilerSettings.IncludePaths = propertyValue;
            }
            if (toolchainProperties.TryGetValue(GccToolchainConstants.UndefSumbols, out propertyValue))
            {
                compilerSettings.SymbolUndefines = propertyValue;
            }
            if (toolchainProperties.TryGetValue(GccToolchainConstants.DebugLevel, out propertyValue))
            {
                compilerSettings.DebugLevel = propertyValue.First();
            }
            if (toolchainProperties.TryGetValue(GccToolchainConstants.DefSymbols, out propertyValue))
            {
                compilerSettings.SymbolDefines = propertyValue;
            }
            if (toolchainProperties.TryGetValue(GccToolchainConstants.Optimization, out propertyValue))
            {
                compilerSettings.OptimizationLevel = propertyValue.First();
            }
            if (toolchainProperties.TryGetValue(GccToolchainConstants.CompilerMiscellaneous, out propertyValue))
            {
                compilerSettings.MiscellaneousSettings = propertyValue.First();
            }
            // Defaults to false. TryParse also writes false when the value does not parse, so
            // "yes" gives false rather than an error.
            bool compilerVerbose = false;
            if (toolchainProperties.TryGetValue(GccToolchainConstants.Verbose, out propertyValue))
            {
                Boolean.TryParse(propertyValue.First(), out compilerVerbose);
            }
            compilerSettings.Verbose = compilerVerbose;

            bool compilerWarningsAsErrors = false;
            if (toolchainProperties.TryGetValue(GccToolchainConstants.WarningsAsErrors, out propertyValue))
            {
                Boolean.TryParse(propertyValue.First(), out compilerWarningsAsErrors);
            }
            compilerSettings.WarningsAsErrors = compilerWarningsAsErrors;

            // Picks every key that begins with "avrgcc.compiler" and is not excluded. For example,
            // "avrgcc.compiler.optimization.OtherFlags" is included, but
            // "avrgcc.compiler.optimization.level" is not. The casted lists are the same objects
            // held in the input dictionary.
            var compilerOtherProperties = toolchainProperties
                .Where(x => !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith(GccToolchainConstants.Compiler))
                .ToDictionary(x => x.Key, x => (IList<string>)x.Value);
            compilerSettings.OtherProperties = compilerOtherProperties;

            return compilerSettings;     
        }

        /// <summary>
        /// Returns the list stored under propertyName, or a new empty list when the key is absent,
        /// so the result is never null.
        /// </summary>
        private IList<string> getValueFrom(string propertyName, Dictionary<string, List<string>> toolchainProperties)
        {
          IList<string> propertyValue = new List<string>();
          List<string> tmpPropertyValue;
          if (toolchainProperties.TryGetValue(propertyName, out tmpPropertyValue))
          {
            propertyValue = tmpPropertyValue;
          }
          
          return propertyValue;
        }

        /// <summary>
        /// Libraries and LibrarySearchPaths are taken as whole lists, and LinkerMiscellaneous
        /// contributes its first value. Each boolean, optimization and memory-segment key that is
        /// present is copied into OtherProperties under its own name.
        /// </summary>
        private LinkerOptions GetLinkerSettings(Dictionary<string, List<string>> toolchainProperties)
        {
            LinkerOptions linkerSettings = new LinkerOptions();
            // Created before any AddToOtherProperties call, because that method adds straight into
            // this dictionary.
            linkerSettings.OtherProperties = new Dictionary<string, IList<string>>();

            List<string> propertyValue;
            var propertyName = GccToolchainConstants.Libraries;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                linkerSettings.Libraries = propertyValue;
            }
            propertyName = GccToolchainConstants.LibrarySearchPaths;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                linkerSettings.LibrarySearchPaths = propertyValue;
            }
            //Do not use standard start files
            propertyName = GccToolchainConstants.DoNotUseStandardFiles;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName); 
            //Do not use default libraries
            propertyName = GccToolchainConstants.DoNotUseDefaultLibraries;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName); 
            propertyName = GccToolchainConstants.NoStartupOrDefaultLibs;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //Omit all symbol information
            propertyName = GccToolchainConstants.OmitAllSymbolInformation;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //Dont create shared library
            propertyName = GccToolchainConstants.NoSharedLibraries;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = GccToolchainConstants.GenerateMapFile;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = GccToolchainConstants.EnablePrintfSupport;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //gc-sections
            propertyName = GccToolchainConstants.GarbageCollectUnusedSections;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            propertyName = GccToolchainConstants.PutReadOnlyDataInWritableDataSection;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //relax
            propertyName = GccToolchainConstants.RelaxBranches;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //initial
            propertyName = GccToolchainConstants.InitialStack;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //flash
            propertyName = GccToolchainConstants.FlashSegement;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //ram
            propertyName = GccToolchainConstants.SramSegment;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //eeprom
            propertyName = GccToolchainConstants.EepromSegment;
            AddToOtherProperties(toolchainProperties, linkerSettings, propertyName);
            //additional
            propertyName = GccToolchainConstants.LinkerMiscellaneous;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                linkerSettings.MiscellaneousSettings = propertyValue.First();
            }

            return linkerSettings;
        }

        /// <summary>
        /// Copies a key and its list into settings.OtherProperties only when the key is present.
        /// Dictionary.Add throws ArgumentException on a duplicate key, so each name must be passed
        /// at most once per settings object.
        /// </summary>
        private void AddToOtherProperties(Dictionary<string, List<string>> toolchainProperties, OptionsBase settings,
            string propertyName)
        {
            List<string> propertyValue;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                settings.OtherProperties.Add(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Fills the include paths and the first values of the debug level and the assembler flags.
        /// The announce-version key is copied into OtherProperties.
        /// </summary>
        private InlineAssemblerOptions GetAssemblerSettings(Dictionary<string, List<string>> toolchainProperties)
        {
            InlineAssemblerOptions assemblerSettings = new InlineAssemblerOptions();
            List<string> propertyValue;
            var propertyName = GccToolchainConstants.AssemblerIncludePaths;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                assemblerSettings.IncludePaths = propertyValue;
            }
            propertyName = GccToolchainConstants.AssemblerDebugLevel;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                assemblerSettings.DebugLevel = propertyValue.First();
            }
            propertyName = GccToolchainConstants.AssemblerFlags;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                assemblerSettings.MiscellaneousSettings = propertyValue.First();
            }
            //anounceVersion
            propertyName = GccToolchainConstants.AssemblerAnounceVersion;
            AddToOtherProperties(toolchainProperties, assemblerSettings, propertyName);

            return assemblerSettings;
        }

        /// <summary>
        /// Only ArchiverFlags is read; when it is absent, MiscellaneousSettings keeps its default.
        /// </summary>
        private ArchiverOptions GetArchiverSettings(Dictionary<string, List<string>> toolchainProperties)
        {
            ArchiverOptions archiverSettings = new ArchiverOptions();
            List<string> propertyValue;
            var propertyName = GccToolchainConstants.ArchiverFlags;
            if (toolchainProperties.TryGetValue(propertyName, out propertyValue))
            {
                archiverSettings.MiscellaneousSettings = propertyValue.First();
            }

            return archiverSettings;
        }
    }
}
