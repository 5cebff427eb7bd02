using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;
using ObvaFen.Utilities;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using ProjectImporter.Core.ProjectConfig;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// AvrStudio4 GCC toolchain converter.
    /// </summary>
    internal class GccToolChainConverter : IToolchainConverter
    {
        #region Variables.
        /// <summary>
        /// AvrStudio4 GCC project configuration Properties.
        /// </summary>
        private readonly AvrStudio4GccProjectConfigProperties _gccProjectProperties;

        /// <summary>
        /// Soucre folder.
        /// </summary>
        private readonly string _sourceFolder;

        /// <summary>
        /// Studio5 project folder.
        /// </summary>
        private readonly string _studio5ProjectFolder;

        /// <summary>
        /// Toolchain converted settings.
        /// </summary>
        private AVRStudio5ToolchainOptions _settings;

        private readonly string _deviceName;

        /// <summary>
        /// The C compiler toolchain.
        /// </summary>
        private ICCompilerToolchain _compilerToolchain;
        #endregion

        #region Properties
        public ICCompilerToolchain CompilerToolchain
        {

            get
            {
                // The toolchain is looked up once through the toolchain service on first use. It
                // can be injected through the internal setter, which avoids that service lookup.
                if (_compilerToolchain == null)
                {
                    _compilerToolchain =
                        (ICCompilerToolchain)ATServiceProvider.ToolchainService.GetDefaultToolchain(
                            ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.AVRGCC8", Language.C.ToString(), ""));
                }
                return _compilerToolchain;
            }

            internal set { _compilerToolchain = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GccToolChainConverter"/> class.
        /// </summary>
        /// <param name="gccProjectProperties">The gcc project properties.</param>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="studio5ProjectFolder">The Studio5 project folder.</param>
        /// <param name="deviceName">Name of the device.</param>
        public GccToolChainConverter(AvrStudio4GccProjectConfigProperties gccProjectProperties, string sourceFolder, string studio5ProjectFolder, string deviceName)
        {
            _studio5ProjectFolder = studio5ProjectFolder;
            _gccProjectProperties = gccProjectProperties;
            _sourceFolder = sourceFolder;
            _deviceName = deviceName;
        }
        #endregion

        #region IToolChainConvertor implementation.
        /// <summary>
        /// Converts the AvrStudio4 project to toolchain specific settings of AvrStudio5 project.
        /// </summary>
        /// <returns></returns>
        public AVRStudio5ToolchainOptions Convert()
        {
            //Create Options
            ProjectToolchainOptions projectToolchainOptions = GetProjectToolchainOptions();

            // The result is cached in _settings, and every call builds the options again from the
            // project properties.
            _settings = new AVRStudio5ToolchainOptions(projectToolchainOptions);

            return _settings;
        }
        #endregion

        #region other methods. 

        /// <summary>
        /// Gets the Project Toolchain Options.
        /// </summary>
        /// <returns>Toolchain Options.</returns>
        internal ProjectToolchainOptions GetProjectToolchainOptions()
        {
            // The toolchain creates defaults for the device first, and the imported values
            // overwrite or extend them.
            ProjectToolchainOptions projectToolchainOptions = this.CompilerToolchain.CreateProjectToolchainOptions(string.Empty, _deviceName);

            // Both include and library paths are resolved with the same source folder and the same
            // "OutPutFolder" location under the new project folder. The compiler and assembler
            // share one include list instance.
            IList<string> includeLocations = _gccProjectProperties.GetIncludeDirectoryList(_sourceFolder, this._studio5ProjectFolder + System.IO.Path.DirectorySeparatorChar + "OutPutFolder");
            projectToolchainOptions.CCompiler.IncludePaths = includeLocations;
            projectToolchainOptions.Assembler.IncludePaths = includeLocations;

            projectToolchainOptions.Linker.LibrarySearchPaths = _gccProjectProperties.GetLibDirectoryList(_sourceFolder, this._studio5ProjectFolder + System.IO.Path.DirectorySeparatorChar + "OutPutFolder");
            projectToolchainOptions.Linker.Libraries = _gccProjectProperties.LibList;

            if (_gccProjectProperties.OptionsForAll != null)
            {
                // Flags are split on " -" so that a value containing a hyphen but no preceding
                // space stays in its flag. The leading "-" of every flag after the first is
                // consumed by the split and put back below. For example, "-Os -DF_CPU=8000000
                // -Wall" becomes "-Os", "DF_CPU=8000000", "Wall" and is then restored to "-Os",
                // "-DF_CPU=8000000", "-Wall".
                List<string> actions = _gccProjectProperties.OptionsForAll.Trim().Split(new string[] { " -" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                if (actions.Count > 0)
                {
                    //Code duplicated to ensure first element mayn't be lost after trim.
                    actions[0] = actions[0].Trim();
                    for (int i = 1; i < actions.Count; ++i)
                    {
                        actions[i] = actions[i].Insert(0, "-").Trim();
                    }

                    // Each Set* step removes the flags it consumes from the list, so the order
                    // decides which handler claims a flag. Whatever none of them removes is joined
                    // into the compiler miscellaneous settings below.
                    SetAssemblerOptions(projectToolchainOptions, actions, _gccProjectProperties.OptionsForAll);
                    SetLinkerOptions(projectToolchainOptions, actions);
                    // This runs before the optimization and debug steps, so a flag that matches a
                    // generic compiler property entry is taken here first.
                    SetToolchainProjectProperties(projectToolchainOptions, actions, "Compiler");
                    SetCompilerOptimizationLevel(projectToolchainOptions, actions);
                    SetDebugLevel(projectToolchainOptions, actions);
                    SetSymbols(projectToolchainOptions, actions);

                    StringBuilder miscellaneousSettings = new StringBuilder();
                    foreach (string action in actions)
                    {
                        miscellaneousSettings.Append(action + " ");
                    }
                    projectToolchainOptions.CCompiler.MiscellaneousSettings = miscellaneousSettings.ToString();
                }
            }


            if (_gccProjectProperties.LinkerOptions != null)
            {
                // Linker options get the same split-and-restore treatment as the shared options.
                // Flags that none of the steps consume here are dropped, not kept as miscellaneous
                // settings.
                List<string> actions = _gccProjectProperties.LinkerOptions.Trim().Split(new string[] { " -" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                if (actions.Count > 0)
                {
                    //Code duplicated to ensure first element mayn't be lost after trim.
                    actions[0] = actions[0].Trim();
                    for (int i = 1; i < actions.Count; ++i)
                    {
                        actions[i] = actions[i].Insert(0, "-").Trim();
                    }

                    // The compiler debug level set from the shared options is kept when no debug
                    // flag is present here, because GetChosenOption then returns "None".
                    string sharedDebugLevel = projectToolchainOptions.CCompiler.DebugLevel;
                    SetDebugLevel(projectToolchainOptions, actions);
                    if (projectToolchainOptions.CCompiler.DebugLevel == "None")
                    {
                        projectToolchainOptions.CCompiler.DebugLevel = sharedDebugLevel;
                    }
                    // OptionsForAll is passed again on purpose, because the assembler debug level
                    // is always decided from the full shared option string plus any assembler
                    // flags found here.
                    SetAssemblerOptions(projectToolchainOptions, actions, _gccProjectProperties.OptionsForAll);
                    string sharedLinkerSettings = _gccProjectProperties.OptionsForAll != null ? projectToolchainOptions.Linker.MiscellaneousSettings : string.Empty;
                    SetLinkerOptions(projectToolchainOptions, actions);
                    projectToolchainOptions.Linker.MiscellaneousSettings = sharedLinkerSettings + projectToolchainOptions.Linker.MiscellaneousSettings;
                    SetToolchainProjectProperties(projectToolchainOptions, actions, "Linker");
                }
            }

            return projectToolchainOptions;
        }

        /// <summary>
        /// Gets the list of Compiler and assembler specific properties ids.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>List of property ids.</returns>
        private IEnumerable<string> GetCompilerPropertyId(string action)
        {
            return from toolchainConfigurationProperty in AvrStudio5GccDefaultToolchainOptions.ToolchainProperties
                   where toolchainConfigurationProperty.Action == action
                   && (toolchainConfigurationProperty.Id.Contains("avrgcc.compiler") || toolchainConfigurationProperty.Id.Contains("avrgcc.assembler"))
                   select toolchainConfigurationProperty.Id;
        }

        /// <summary>
        /// Gets the list of Linker specific properties ids.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>List of property ids.</returns>
        private IEnumerable<string> GetLinkerPropertyId(string action)
        {
            return from toolchainConfigurationProperty in AvrStudio5GccDefaultToolchainOptions.ToolchainProperties
                   where toolchainConfigurationProperty.Action == action
                   && toolchainConfigurationProperty.Id.Contains("avrgcc.linker")
                   select toolchainConfigurationProperty.Id;
        }

        /// <summary>
        /// Gets the list of property ids.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="propertyType">Type of the property(Linker/Compiler).</param>
        /// <returns>List of property Ids.</returns>
        private IEnumerable<string> GetPropertyId(string action, string propertyType)
        {
            switch (propertyType)
            {
                case "Compiler":
                    return GetCompilerPropertyId(action);

                case "Linker":
                    return GetLinkerPropertyId(action);

                default:
                    // Only "Compiler" and "Linker" are recognised, and any other value throws.
                    throw new ArgumentException("Unknown propertyType:" + propertyType);
            }
        }

        /// <summary>
        /// Sets the linker options for the given action.
        /// </summary>
        /// <param name="projectToolchainOptions">The toolchain options where the values needs to be set.</param>
        /// <param name="actions">The actions.</param>
        private void SetLinkerOptions(ProjectToolchainOptions projectToolchainOptions, List<string> actions)
        {
            StringBuilder miscellaneousSettings = new StringBuilder();

            for (int index = 0; index < actions.Count; ++index)
            {
                string action = actions[index];

                // Linker pass-through flags are consumed whether or not they map to a property. A
                // "--defsym=__stack" definition is dropped entirely and is not copied into the
                // miscellaneous settings.
                if (action.Length >= 4 && action.Substring(0, 4).Equals("-Wl,")) //ex: -Wl,-gc-sections
                {
                    if (!action.Contains("--defsym=__stack") && !SetToolchainProjectProperties(projectToolchainOptions, action, "Linker"))
                    {
                        miscellaneousSettings.Append(action + " ");
                    }

                    // The index is decremented after each removal so the element that shifts into
                    // this slot is still examined.
                    actions.RemoveAt(index--);
                }
                else if (action.Length >= 8 && action.Substring(0, 8).Equals("-Xlinker")) //ex: -Xlinker --relax
                {
                    // "-Xlinker" takes the next list entry as its argument. When the flag is the
                    // last entry, only the flag itself is removed.
                    actions.RemoveAt(index);
                    if (actions.Count > index)
                    {
                        action = actions[index];

                        if (!SetToolchainProjectProperties(projectToolchainOptions, action, "Linker"))
                        {
                            miscellaneousSettings.Append("-Xlinker " + action + " ");
                        }

                        // The index is decremented once after both removals, so scanning resumes
                        // at the entry that followed the argument.
                        actions.RemoveAt(index--);
                    }
                }
                else if (action.Contains("-mrelax"))
                {
                    //Relax Branches
                    projectToolchainOptions.CommonOptions["avrgcc.common.optimization.RelaxBranches"] = new List<string>() { "True" };

                    actions.RemoveAt(index--);
                }
            }

            projectToolchainOptions.Linker.MiscellaneousSettings = miscellaneousSettings.ToString();
        }



        /// <summary>
        /// Sets the assembler options.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="actions">The actions.</param>
        /// <param name="allOptions">All options.</param>
        private void SetAssemblerOptions(ProjectToolchainOptions projectToolchainOptions, List<string> actions, string allOptions)
        {
            StringBuilder assemblerMiscellaneousSettings = new StringBuilder();
            for (int index = 0; index < actions.Count; ++index)
            {
                string action = actions[index];

                if (action.Length >= 4 && action.Substring(0, 4).Equals("-Wa,"))
                {
                    // Only the text after "-Wa," is looked up, so for "-Wa,-gstabs" the lookup
                    // uses "-gstabs" against the compiler and assembler entries.
                    if (!SetToolchainProjectProperties(projectToolchainOptions, action.Substring(4, action.Length - 4), "Compiler"))
                    {
                        assemblerMiscellaneousSettings.Append(action + " ");
                    }
                    actions.RemoveAt(index--);
                }
                else if (action.Length >= 11 && action.Substring(0, 11).Equals("-Xassembler"))
                {
                    // "-Xassembler" and the argument after it are both copied verbatim. When it is
                    // the last entry, only the flag is copied.
                    assemblerMiscellaneousSettings.Append(action + " ");
                    actions.RemoveAt(index);
                    if (actions.Count > index)
                    {
                        assemblerMiscellaneousSettings.Append(actions[index] + " ");
                        actions.RemoveAt(index--);
                    }
                }
            }

            string assemblerOptions = assemblerMiscellaneousSettings.ToString();
            // The whole shared option string is appended, so debug flags anywhere in it affect the
            // assembler debug level. The remaining non-debug text also ends up in the assembler
            // miscellaneous settings.
            assemblerOptions += allOptions;

            // This pattern also matches the "-g3" inside "-Wa,-g3", so one assembler-level debug
            // flag is enough to enable assembler debugging.
            Regex findDebug = new Regex("-g[1-3]");
            Regex findAssemblerDebug = new Regex("-Wa,-g[1-3]");

            projectToolchainOptions.Assembler.DebugLevel = findDebug.IsMatch(assemblerOptions) ? "Default (-Wa,-g)" : "None";

            if (findAssemblerDebug.IsMatch(assemblerOptions))
            {
                // "-Wa,-g" forms are removed first. If the plain pattern ran first, it would leave
                // behind a dangling "-Wa,".
                assemblerOptions = findAssemblerDebug.Replace(assemblerOptions, "");
            }
            assemblerOptions = findDebug.Replace(assemblerOptions, "");

            // This appends to any existing value instead of replacing it, because the method runs
            // once for the shared options and again for the linker options.
            projectToolchainOptions.Assembler.MiscellaneousSettings += " " + assemblerOptions;
        }


        /// <summary>
        /// Sets the symbols.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="actions">The actions.</param>
        private void SetSymbols(ProjectToolchainOptions projectToolchainOptions, List<string> actions)
        {
            List<string> definedSymbols = new List<string>();
            List<string> undefinedSymbols = new List<string>();
            for (int index = 0; index < actions.Count; ++index)
            {
                string action = actions[index];
                // This assumes every action has at least two characters. A one-character action,
                // such as a lone "-", would make Substring throw.
                if (action.Substring(0, 2).Equals("-D"))
                {
                    definedSymbols.Add(action.Substring(2, action.Length - 2));
                    actions.RemoveAt(index--);
                }
                else if (action.Substring(0, 2).Equals("-U"))
                {
                    undefinedSymbols.Add(action.Substring(2, action.Length - 2));
                    actions.RemoveAt(index--);
                }
            }

            if (definedSymbols.Count > 0)
            {
                // The existing collection is extended only when it is really a List<string>.
                // Otherwise it is replaced with a new list containing only the symbols found here.
                List<string> value = projectToolchainOptions.CCompiler.SymbolDefines as List<string>;
                if (value != null)
                {
                    value.AddRange(definedSymbols);
                }
                else
                {
                    projectToolchainOptions.CCompiler.SymbolDefines = new List<string>(definedSymbols);
                }

                List<string> list = projectToolchainOptions.Assembler.SymbolDefines as List<string>;
                if (list != null)
                {
                    list.AddRange(definedSymbols);
                }
                else
                {
                    projectToolchainOptions.Assembler.SymbolDefines = new List<string>(definedSymbols);
                }
            }
            if (undefinedSymbols.Count > 0)
            {
                List<string> undefines = projectToolchainOptions.CCompiler.SymbolUndefines as List<string>;
                if (undefines != null)
                {
                    undefines.AddRange(undefinedSymbols);
                }
                else
                {
                    projectToolchainOptions.CCompiler.SymbolUndefines = new List<string>(undefinedSymbols);
                }

                List<string> list2 = projectToolchainOptions.Assembler.SymbolUndefines as List<string>;
                if (list2 != null)
                {
                    list2.AddRange(undefinedSymbols);
                }
                else
                {
                    projectToolchainOptions.Assembler.SymbolUndefines = new List<string>(undefinedSymbols);
                }
            }
        }

        /// <summary>
        /// Gets the value for optimization level from the compiler options.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="actions">The actions.</param>
        /// <exception cref="ArgumentException"></exception>
        private void SetCompilerOptimizationLevel(ProjectToolchainOptions projectToolchainOptions, List<string> actions)
        {
            // When no optimization flag is present, the result is "None (-O0)".
            string optimizeLevel = GetChosenOption("avrgcc.compiler.optimization.level", actions);

            projectToolchainOptions.CCompiler.OptimizationLevel = optimizeLevel;
        }

        /// <summary>
        /// Gets the value for debug level from the compiler options and sets it into central toolchain settings.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="actions">The actions.</param>
        /// <exception cref="ArgumentException"></exception>
        private void SetDebugLevel(ProjectToolchainOptions projectToolchainOptions, List<string> actions)
        {
            string debugLevel = GetChosenOption("avrgcc.compiler.optimization.DebugLevel", actions);

            projectToolchainOptions.CCompiler.DebugLevel = debugLevel;
        }

        /// <summary>
        /// Gets the chosen option.
        /// </summary>
        /// <param name="propertyIdWithOptions">The property id with options.</param>
        /// <param name="currentActions">The current actions.</param>
        /// <returns>Chosen option.</returns>
        /// <exception cref="ArgumentException"></exception>
        private string GetChosenOption(string propertyIdWithOptions, List<string> currentActions)
        {
            // First throws when no property has this id, so the null check that follows never
            // triggers.
            var prop = AvrStudio5GccDefaultToolchainOptions.ToolchainProperties.First(_ => _.Id.Equals(propertyIdWithOptions));

            if (prop == null)
                throw new ArgumentException("Unknown property id " + propertyIdWithOptions);
            
            string defaultValue = string.Empty;
            if (propertyIdWithOptions.Equals("avrgcc.compiler.optimization.level"))
            {
                defaultValue = "None (-O0)";
            }
            else
            {
                defaultValue = "None";
            }
            
            // ToDictionary throws if two options of the property share the same action string.
            Dictionary<string, ToolchainConfigurationOptionInfo> actionNameDictionary = prop.OptionList.ToDictionary(option => option.Action);

            // Intersect keeps the order of currentActions, so the first matching flag in the
            // command line wins. Only that flag is removed, and later competing flags stay in the
            // list and fall into miscellaneous settings.
            IEnumerable<string> intersectActions = currentActions.Intersect(actionNameDictionary.Keys);

            // The result is the option's display name, not the raw flag, which is the form the
            // toolchain settings expect.
            string chosenOption = intersectActions.Any() ? actionNameDictionary[intersectActions.First()].Name : defaultValue;

            //Remove processed options.
            if (intersectActions.Any())
            {
                currentActions.Remove(intersectActions.First());
            }

            return chosenOption;
        }

        /// <summary>
        /// Sets the toolchain project properties based on the type of property.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="actions">The actions.</param>
        /// <param name="propertyType">Type of the property.</param>
        private void SetToolchainProjectProperties(ProjectToolchainOptions projectToolchainOptions, List<string> actions, string propertyType)
        {
            for (int index = 0; index < actions.Count; ++index)
            {
                string action = actions[index].Trim();
                var propertyIds = GetPropertyId(action, propertyType);
                // A flag can map to several property ids. All of them are set and the flag is
                // removed once.
                if (propertyIds.Count() > 0)
                {
                    foreach (string propertyId in propertyIds)
                    {
                        SetPropertyValue(projectToolchainOptions, propertyType, propertyId);
                    }
                    actions.RemoveAt(index--);
                }
            }
        }

        /// <summary>
        /// Sets the toolchain project properties based on the type of property.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="action">The action.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <returns>Whether the action was performed or not.</returns>
        private bool SetToolchainProjectProperties(ProjectToolchainOptions projectToolchainOptions, string action, string propertyType)
        {
            var propertyIds = GetPropertyId(action, propertyType);

            if (propertyIds.Count() > 0)
            {
                foreach (string propertyId in propertyIds)
                {
                    SetPropertyValue(projectToolchainOptions, propertyType, propertyId);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="propertyId">The property identifier.</param>
        private static void SetPropertyValue(ProjectToolchainOptions projectToolchainOptions, string propertyType, string propertyId)
        {
            // For the "Compiler" type, both compiler and assembler ids are accepted, matching
            // GetCompilerPropertyId. Assembler ids go to the assembler options and every other id
            // goes to the C compiler.
            if (propertyType.Equals("Compiler")) // Task item is matching the categoryName of compiler from the property file.
            {
                if (propertyId.StartsWith("avrgcc.assembler"))//After parsing the assembler id begins with avrgcc.assembler
                {
                    SetGivenComponentValue(projectToolchainOptions.Assembler, propertyId);
                }
                else if (propertyId.Equals("avrgcc.compiler.miscellaneous.Verbose"))
                {
                    projectToolchainOptions.CCompiler.Verbose = true;
                }
                else if (propertyId.Equals("avrgcc.compiler.warnings.WarningsAsErrors"))
                {
                    projectToolchainOptions.CCompiler.WarningsAsErrors = true;
                }
                else
                {
                    SetGivenComponentValue(projectToolchainOptions.CCompiler, propertyId);
                }
            }
            else if (propertyType.Equals("Linker")) //Task item is matching the categoryName of Linker from the property file.
            {
                SetGivenComponentValue(projectToolchainOptions.Linker, propertyId);
            }
        }

        /// <summary>
        /// Sets the value for the property in the given component.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="propertyId">The property id.</param>
        private static void SetGivenComponentValue(OptionsBase options, string propertyId)
        {
            if (options.OtherProperties.Keys.Any(key => key.Equals(propertyId)))
            {
                // The value is always the single string "true", so only flags that work as on/off
                // switches can be carried over this way.
                options.OtherProperties[propertyId] = new List<string> { "true" };
            }
            else
            {
                options.OtherProperties.Add(propertyId, new List<string> { "true" });
            }
        }

        #endregion
    }
}
