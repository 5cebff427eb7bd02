/*
 * Converts a dictionary of AVR32 toolchain properties, keyed by dotted names such as
 * "avr32gcc.compiler.symbols.DefSymbols", into a ProjectToolchainOptions object, and from that
 * into a compiler flag string for one source file. ConvertToolChainPropertyToCompilerFlags asks
 * ConstructAvrStudio5ToolChainData for filled options. That method starts from the default options
 * the toolchain service creates and passes the entries, filtered by key substring, through
 * builders for the compiler, linker, assembler, preprocessing assembler and archiver, in that
 * order. Each builder maps the keys it knows onto typed fields, sends enumeration values through
 * SetEnumerationType to fixed level labels, and stores the rest in OtherProperties. The flag
 * string is the filled command line with the tokens of a second, untouched default command line
 * cut out. The toolchain service field and the lock object are static and shared by every call,
 * and a null service makes every conversion return null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Utilities;
using CompilerOptions = ObvaFen.Extensibility.Toolchain.CompilerOptions;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    /// <summary>
    /// Holds no state besides the two static fields. Most methods take SyncLock, and the methods
    /// that don't are only called from inside a locked method. A C# lock can be re-entered by the
    /// thread that holds it, so the nested calls from the public methods down to the Set* helpers
    /// don't block each other.
    /// </summary>
    public static class AVR32ToAVRStudio5ToolChainGenerator
    {
        #region Fields

        /// <summary>
        /// Service that GetProjectToolchainOptions asks for default options. It is read from
        /// ATServiceProvider when the type is initialized and can be replaced through
        /// SetToolchainService. While it is null, no options can be created.
        /// </summary>
        private static IToolchainService _toolchainService = ATServiceProvider.ToolchainService;
        /// <summary>
        /// Lock object shared by all conversions, so that building a ProjectToolchainOptions and
        /// its nested helper calls do not interleave with another conversion through this class.
        /// </summary>
        private static readonly object SyncLock = new object();

        #endregion

        #region Local Constants

        /// <summary>
        /// Prefix that, joined with an enum member name, forms an exact enumeration value that
        /// SetEnumerationType recognises. For example, OptimizationKeyValue plus "most" gives
        /// "gnu.c.optimization.level.most", which is compared while ignoring case.
        /// </summary>
        private const string OptimizationKeyValue = "gnu.c.optimization.level.";
        /// <summary>
        /// C compiler debug prefix. It is one of four debug prefixes that are all accepted whatever
        /// the section being filled.
        /// </summary>
        private const string DebugLevelKeyValue = "gnu.c.debugging.level.";
        /// <summary>
        /// C++ counterparts of the C prefixes above; an optimization value is matched only against
        /// this prefix and OptimizationKeyValue.
        /// </summary>
        private const string OptimizationCppKeyValue = "gnu.cpp.compiler.optimization.level.";
        private const string DebugLevelCppKeyValue = "gnu.cpp.compiler.debugging.level.";
        /// <summary>
        /// Prefixes used only for debug levels coming from the assembler and preprocessing
        /// assembler properties; no optimization prefix exists for those tools.
        /// </summary>
        private const string DebugLevelAsmKeyValue = "avr32.both.asm.debugging.level.";
        private const string DebugLevelPreprocessorAsmKeyValue = "avr32.both.preprocessor.debugging.level.";
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the toolchain service.
        /// </summary> 
        /// <param name="toolchainService">The toolchain service.</param>
        public static void SetToolchainService(IToolchainService toolchainService)
        {
            // The new service is not checked. Passing null makes GetProjectToolchainOptions return
            // null, so every later conversion yields null until a service is set again, for all
            // callers, because the field is static.
            _toolchainService = toolchainService;
        }

        /// <summary>
        /// Converts the tool chain property to compiler flags.
        /// </summary>
        /// <param name="mappedDictionary">The mapped dictionary.</param>
        /// <param name="isCppProject">if set to <c>true</c> [is CPP project].</param>
        /// <param name="fileName">Name of the file</param>
        /// <returns>Compiler Flags</returns>
        public static string ConvertToolChainPropertyToCompilerFlags(IDictionary<string, AVR32ToolChainItemProperty> mappedDictionary,
                                                                     bool isCppProject, string fileName)
        {
            // The whole conversion, both filling the options and reading the defaults to subtract,
            // runs under SyncLock.
            lock (SyncLock)
            {
                // For a C project fileName is never consulted: only the C compiler section is
                // turned into flags, whatever the file's extension.
                if (!isCppProject)
                {
                    // Options built from the "C" defaults and filled from mappedDictionary; this
                    // is null when no toolchain service is available.
                    ProjectToolchainOptions projectToolchainOptions = ConstructAvrStudio5ToolChainData(mappedDictionary, "C");
                    if (projectToolchainOptions != null)
                    {
                        // A second options object from the service that is left unfilled. Its C
                        // command line supplies the default tokens to strip from the filled one.
                        ProjectToolchainOptions toolchainDefinedOptions = GetDefaultProjectToolchainOptions("C");
                        // An empty filled command line gives null rather than an empty string. The
                        // caller sees null both for that case and for a missing service.
                        if (!string.IsNullOrEmpty(projectToolchainOptions.CCompiler.CommandLine))
                        {
                            // Returns only what the mapped properties add on top of the defaults,
                            // or an empty string when nothing but spaces is left.
                            return RemoveDefaultToolchainValues(toolchainDefinedOptions.CCompiler.CommandLine, projectToolchainOptions.CCompiler.CommandLine);
                        }
                    }
                    return null;
                }
                // In a C++ project both compiler sections of the "CPP" options are filled, and the
                // file name decides which one becomes flags.
                ProjectToolchainOptions projectOptions = ConstructAvrStudio5ToolChainData(mappedDictionary, "CPP");
                if (projectOptions != null)
                {
                    ProjectToolchainOptions projectToolchainOptions = GetDefaultProjectToolchainOptions("CPP");
                    // Path.GetExtension keeps the dot and this comparison is ordinal, so only a
                    // lower-case ".c" file uses the C compiler section. "main.C", "main.cpp", a
                    // name without an extension, or a null fileName (whose extension is null) all
                    // go to the C++ section below.
                    if (string.Equals(Path.GetExtension(fileName), ".c"))
                    {
                        if (!string.IsNullOrEmpty(projectOptions.CCompiler.CommandLine))
                        {
                            // Same subtraction as on the C project path, but against the C section
                            // of the C++ project's defaults.
                            return RemoveDefaultToolchainValues(projectToolchainOptions.CCompiler.CommandLine, projectOptions.CCompiler.CommandLine);
                        }
                        // A .c file in a C++ project with an empty C command line gets null; it
                        // never falls back to the C++ section.
                        return null;
                    }
                    // Every file that is not ".c" gets its flags from the C++ compiler section.
                    if (!string.IsNullOrEmpty(projectOptions.CppCompiler.CommandLine))
                    {
                        return RemoveDefaultToolchainValues(projectToolchainOptions.CppCompiler.CommandLine, projectOptions.CppCompiler.CommandLine);
                    }
                    
                }
                // Reached when no options could be created or when the C++ command line is empty.
                return null;
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Remove the DefaultToolchainValues from comand line
        /// </summary>
        /// <param name="defaultSettings">Default settings.</param>
        /// <param name="currentSettings">Current settings.</param>
        /// <returns>Cleaned out string</returns>
        private static string RemoveDefaultToolchainValues(string defaultSettings, string currentSettings)
        {
            // The default line is split on single spaces, and the empty tokens that runs of spaces
            // produce are skipped. Each remaining token removes its first occurrence from the
            // current line, matched as a plain substring. For example, defaults "-O0 -Wall"
            // against "-O0 -Wall -DFOO" leave "  -DFOO". A default token missing from the current
            // line changes nothing, and a token present twice in the current line is removed once.
            currentSettings = defaultSettings.Split(' ').Where(defaultFlag => !string.IsNullOrEmpty(defaultFlag))
                .Aggregate(currentSettings, (current, defaultFlag) => ReplaceFirstOccurrance(current, defaultFlag, string.Empty));

            // Split(' ').Length - 1 is the number of spaces, so the two counts are equal only when
            // the string holds nothing but spaces or is empty. In the example, "  -DFOO" has
            // length 7 against 2 spaces and is trimmed. A leftover "  " has length 2 and 2 spaces
            // and yields an empty string.
            if (currentSettings.Length != currentSettings.Split(' ').Length - 1)
            {
                // Only the spaces at either end are trimmed. Double spaces left inside by the
                // removals stay, for example "-x  -y" when a default token sat between them.
                return currentSettings.Trim(' ');
            }

            // Every character left was a space, so the current line held nothing beyond the
            // defaults.
            return string.Empty;
        }



        /// <summary> 
        ///  Replace the first occruacne of old value with new based on the bool parameters provided
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns>Required string value</returns>
        private static string ReplaceFirstOccurrance(string original, string oldValue, string newValue)
        {
            // An empty or null original yields an empty string, never null. An empty oldValue
            // returns the text unchanged, and a null newValue is treated as empty.
            if (string.IsNullOrEmpty(original)) return string.Empty;
            if (string.IsNullOrEmpty(oldValue)) return original;
            if (string.IsNullOrEmpty(newValue)) newValue = string.Empty;

            // Only the first match is taken; later copies of oldValue remain in the result.
            int loc = original.IndexOf(oldValue);

            // it should at least appeared once in the string, otherwise there is no block
            if (loc != -1)
            {
                // Cuts oldValue out at its first position and puts newValue there. For example, "a
                // -g2 b" with "-g2" and "" becomes "a  b", keeping both spaces for
                // RemoveDefaultToolchainValues to trim or count.
                return original.Remove(loc, oldValue.Length).Insert(loc, newValue);
            }
            // No match leaves the input string as it was.
            return original;
        }

        /// <summary>
        /// Get the default tool chain options from extensions.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>Project tool chain options for the requested language</returns>
        private static ProjectToolchainOptions GetDefaultProjectToolchainOptions(string language)
        {
            Language lang;
            // Parses "C" or "CPP" into Language while ignoring case. The TryParse result is not
            // checked, so an unknown name leaves lang at the enum's default value and the lookup
            // goes on with that.
            System.Enum.TryParse<Language>(language, true, out lang);
            // Returns null when there is no service or when the parsed language is neither C nor
            // CPP.
            return GetProjectToolchainOptions(lang);
        }

        /// <summary>
        /// Construct AVR Studio 5 tool chain data based on tool chain properties
        /// </summary>
        /// <param name="mappedDictionary">The mapped dictionary. </param>
        /// <param name="language">The language.</param>
        /// <returns>Tool Chain settings for AVR Studio</returns>
        public static ProjectToolchainOptions ConstructAvrStudio5ToolChainData(IDictionary<string, AVR32ToolChainItemProperty> mappedDictionary, string language)
        {
            // This method is public, so it takes the lock itself as well as when it is called from
            // ConvertToolChainPropertyToCompilerFlags.
            lock (SyncLock)
            {
                // The service's default options are the starting point, so every field that no
                // mapped entry touches keeps its default value.
                ProjectToolchainOptions projectToolchainOptions = GetDefaultProjectToolchainOptions(language);

                if (projectToolchainOptions != null)
                {
                    // The builders run in this order: compiler, linker, assembler, preprocessing
                    // assembler, archiver. Both compiler sections are filled whenever matching
                    // keys exist, whatever language the options were created for.
                    CreateCompilerSettings(projectToolchainOptions, mappedDictionary);

                    CreateLinkerSettings(projectToolchainOptions, mappedDictionary);

                    CreateAssemblerSettings(projectToolchainOptions, mappedDictionary);

                    CreatePreprocessingAssemblerSettings(projectToolchainOptions, mappedDictionary);

                    CreateArchiverSettings(projectToolchainOptions, mappedDictionary);

                    return projectToolchainOptions;
                }

                // Null when the service is missing or produced no options;
                // ConvertToolChainPropertyToCompilerFlags treats that as having no flags.
                return null;
            }
        }
        /// <summary>
        /// Create Archiver settings
        /// </summary>
        /// <param name="projectToolchainOptions"> Project Tool Chain data which needs to value to be set </param>
        /// <param name="mappedDictionary"> Dictionary containing the tool chain settings</param>
        private static void CreateArchiverSettings(ProjectToolchainOptions projectToolchainOptions,
                                                        IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> mappedDictionary)
        {
            lock (SyncLock)
            {
                // Unlike the other sections, the archiver section has no count check before
                // filling it; the loop simply runs zero times when no key contains either archiver
                // prefix.
                foreach (
                    KeyValuePair<string, AVR32ToolChainItemProperty> toolchainEntry in
                        mappedDictionary.Where(
                            entry =>
                            entry.Key.Contains("avr32gcc.archiver") || entry.Key.Contains("avr32gcccpp.archiver")))
                {
                    // An ArchiverFlags entry of string type becomes the archiver's miscellaneous
                    // settings. With any other value type it falls through to OtherProperties,
                    // which for the archiver keeps only boolean and string values.
                    if (toolchainEntry.Key.Equals("avr32gcc.archiver.general.ArchiverFlags") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.archiver.general.ArchiverFlags"))
                    {
                        if (toolchainEntry.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.Archiver.MiscellaneousSettings = toolchainEntry.Value.StringValue;
                            continue;
                        }
                    }

                    // Every other archiver entry is stored under its full key if its value is
                    // boolean or string, and is not stored otherwise.
                    SetProjectToolchainOptionsOtherProperties(projectToolchainOptions,
                                                              ProjectToolchainOptionsConstants.PTCOType.Archiver,
                                                              toolchainEntry);
                }
            }
        }

        /// <summary>
        /// Create Preprocessing Assembler settings
        /// </summary>
        /// <param name="projectToolchainOptions"> Project Tool Chain data which needs to value to be set </param>
        /// <param name="mappedDictionary"> Dictionary containing the tool chain settings</param>
        private static void CreatePreprocessingAssemblerSettings(ProjectToolchainOptions projectToolchainOptions,
                                                                 IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> mappedDictionary)
        {
            lock (SyncLock)
            {
                // Where is lazy: Count() below enumerates the filtered entries once, and
                // ConstructPreprocessingAssemblerSettings enumerates them again.
                IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> preprocessingAssemblerSettings =
                mappedDictionary.Where(
                    entry =>
                    entry.Key.Contains("avr32gcc.preprocessingassembler") ||
                    entry.Key.Contains("avr32gcccpp.preprocessingassembler"));
                // Skips the call when no key matches, leaving the preprocessing assembler defaults
                // untouched.
                if (preprocessingAssemblerSettings.Count() > 0)
                {
                    ConstructPreprocessingAssemblerSettings(projectToolchainOptions, preprocessingAssemblerSettings);
                }
            }
        }

        /// <summary>
        /// Create Assembler settings
        /// </summary>
        /// <param name="projectToolchainOptions"> Project Tool Chain data which needs to value to be set </param>
        /// <param name="mappedDictionary"> Dictionary containing the tool chain settings</param>
        private static void CreateAssemblerSettings(ProjectToolchainOptions projectToolchainOptions,
                                                    IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> mappedDictionary)
        {
            lock (SyncLock)
            {
                // This filter does not catch preprocessing assembler keys, because those continue
                // with "preprocessing" after "avr32gcc." instead of "assembler", so the two
                // assembler builders see separate entries.
                IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> assemblerSettings =
                    mappedDictionary.Where(
                        entry =>
                        entry.Key.Contains("avr32gcc.assembler") || entry.Key.Contains("avr32gcccpp.assembler"));
                // No matching entry means the assembler section keeps every default.
                if (assemblerSettings.Count() > 0)
                {
                    ConstructAssemblerSettigs(projectToolchainOptions, assemblerSettings);
                }
            }
        }

        /// <summary>
        /// Create Linker Settings
        /// </summary>
        /// <param name="projectToolchainOptions"> Project Tool Chain data which needs to value to be set </param>
        /// <param name="mappedDictionary"> Dictionary containing the tool chain settings</param>
        private static void CreateLinkerSettings(ProjectToolchainOptions projectToolchainOptions,
                                                 IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> mappedDictionary)
        {
            lock (SyncLock)
            {
                // C and C++ linker keys share one filter and write the same Linker fields. When
                // both forms of a key are present, the one the dictionary enumerates later wins.
                IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> linkerSettings =
                    mappedDictionary.Where(
                        entry => entry.Key.Contains("avr32gcc.linker") || entry.Key.Contains("avr32gcccpp.linker"));
                if (linkerSettings.Count() > 0)
                {
                    ConstructLinkerSettings(projectToolchainOptions, linkerSettings);
                }
            }
        }

        /// <summary>
        /// Create the complier settings from mapped dictionary and pass to project tool chain options provided
        /// </summary>
        /// <param name="projectToolchainOptions"> Project Tool Chain data which needs to value to be set </param>
        /// <param name="mappedDictionary"> Dictionary containing the tool chain settings</param>
        private static void CreateCompilerSettings(ProjectToolchainOptions projectToolchainOptions,
                                                   IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> mappedDictionary)
        {
            lock (SyncLock)
            {
                // "avr32gcccpp.compiler..." keys are not caught here, because in them "cpp" rather
                // than a dot follows "avr32gcc". The C and C++ entries are therefore split cleanly
                // between the two builders.
                IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> cSettings =
                    mappedDictionary.Where(entry => entry.Key.Contains("avr32gcc.compiler"));
                if (cSettings.Count() > 0)
                {
                    ConstructCComplierSettings(projectToolchainOptions, cSettings);
                }

                // The C++ entries go to ConstructCppCompilerSettings, which writes only the
                // CppCompiler section.
                IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> cppSettings =
                    mappedDictionary.Where(entry => entry.Key.Contains("avr32gcccpp.compiler"));
                if (cppSettings.Count() > 0)
                {
                    ConstructCppCompilerSettings(projectToolchainOptions, cppSettings);
                }
            } 
        }

        /// <summary>
        /// Construct Preprocessing Assembler Settings from mapped dictionary and update the project tool chain options accordingly
        /// </summary>
        /// <param name="projectToolchainOptions">Project Tool Chain data which needs to value to be set</param>
        /// <param name="preprocessingAssemblerSettings">Preprocessing Assembler Settings</param>
        private static void ConstructPreprocessingAssemblerSettings(ProjectToolchainOptions projectToolchainOptions,
                                                                    IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> preprocessingAssemblerSettings)
        {
            lock (SyncLock)
            {
                 foreach (
                    KeyValuePair<string, AVR32ToolChainItemProperty> toolchainEntry in preprocessingAssemblerSettings)
                {
                    // Each key this method knows is handled only when its value has the expected
                    // type. A known key with another type falls through the remaining checks and
                    // ends up in SetProjectToolchainOptionsOtherProperties.
                    if (toolchainEntry.Key.Equals("avr32gcc.preprocessingassembler.general.IncludePaths") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.preprocessingassembler.general.IncludePaths"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainListType))
                        {
                            // The list is assigned in one step. When both the C and C++ forms are
                            // present, the later one in enumeration order is what remains.
                            projectToolchainOptions.PreprocessingAssembler.IncludePaths =
                                toolchainEntry.Value.ListValues;
                            continue;
                        }
                    }
                    if (toolchainEntry.Key.Equals(
                        "avr32gcc.preprocessingassembler.general.SuppressWarnings") ||
                        toolchainEntry.Key.Equals(
                        "avr32gcccpp.preprocessingassembler.general.SuppressWarnings"))
                    {
                        // The boolean's text is stored as it is, without conversion.
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainBooleanType))
                        {
                            projectToolchainOptions.PreprocessingAssembler.SupressWarnings =
                                toolchainEntry.Value.StringValue;
                            continue;
                        }
                    }

                    if (toolchainEntry.Key.Equals(
                        "avr32gcc.preprocessingassembler.debugging.DebugLevel") ||
                        toolchainEntry.Key.Equals(
                        "avr32gcccpp.preprocessingassembler.debugging.DebugLevel"))
                    {
                        // SetEnumerationType decides from the property's SuperClass, not from this
                        // key, whether the value is a debug level. For this section
                        // SetDebugLevelSettings then keeps only the split between none and any
                        // debug level.
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainEnumerationType))
                        {
                            SetEnumerationType(projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType.PreprocessingAssembler, toolchainEntry);
                            continue;
                        }
                    }
                    
                    if (toolchainEntry.Key.Equals(
                        "avr32gcc.preprocessingassembler.general.AssemblerFlags") ||
                        toolchainEntry.Key.Equals(
                        "avr32gcccpp.preprocessingassembler.general.AssemblerFlags"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainStringType))
                        {
                            string avr32GccPreAssemblyMiscFlags = toolchainEntry.Value.StringValue;
                            // An empty flags string is skipped entirely, so the defines, undefines
                            // and miscellaneous settings keep their defaults.
                            if (string.IsNullOrEmpty(avr32GccPreAssemblyMiscFlags))
                            {
                                continue;
                            }
                            // -D and -U tokens are pulled out into the symbol lists and removed
                            // from the string, so the remainder stored below holds only the other
                            // flags. For example, "-DFOO -x -UBAR" gives defines [FOO], undefines
                            // [BAR] and miscellaneous " -x ", which is not trimmed.
                            if (avr32GccPreAssemblyMiscFlags.Contains("-D"))
                            {
                                projectToolchainOptions.PreprocessingAssembler.SymbolDefines = ParseSymbols(ref avr32GccPreAssemblyMiscFlags, "-D");
                            }
                            // The -U pass works on the string that the -D pass has already
                            // shortened through the ref parameter.
                            if (avr32GccPreAssemblyMiscFlags.Contains("-U"))
                            {
                                projectToolchainOptions.PreprocessingAssembler.SymbolUndefines = ParseSymbols(ref avr32GccPreAssemblyMiscFlags, "-U");
                            }
                            // The miscellaneous settings are assigned even when they are only
                            // spaces, for example " " left from "-DFOO -UBAR".
                            projectToolchainOptions.PreprocessingAssembler.MiscellaneousSettings = avr32GccPreAssemblyMiscFlags;
                            continue;
                        }
                    }

                    // Unknown preprocessing assembler entries, and known keys of the wrong type,
                    // are stored only when they are boolean or string.
                    SetProjectToolchainOptionsOtherProperties(projectToolchainOptions,
                                                              ProjectToolchainOptionsConstants.PTCOType.
                                                                  PreprocessingAssembler,
                                                              toolchainEntry);
                }
            } 
        }

        /// <summary>
        /// Construct Assembler Settings from mapped dictionary and update the project tool chain options accordingly
        /// </summary>
        /// <param name="projectToolchainOptions">Project Tool Chain data which needs to value to be set</param>
        /// <param name="assemblerSettings">Assembler Settings</param>
        private static void ConstructAssemblerSettigs(ProjectToolchainOptions projectToolchainOptions, IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> assemblerSettings)
        {
            lock (SyncLock)
            {
                foreach (KeyValuePair<string, AVR32ToolChainItemProperty> toolchainEntry in assemblerSettings)
                {
                    // This method mirrors the preprocessing assembler builder but writes the
                    // Assembler section. Its one difference is the conversion of SuppressWarnings
                    // below.
                    if (toolchainEntry.Key.Equals("avr32gcc.assembler.general.IncludePaths") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.assembler.general.IncludePaths"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainListType))
                        {
                            projectToolchainOptions.Assembler.IncludePaths = toolchainEntry.Value.ListValues;
                            continue;
                        }
                    }
                    if (toolchainEntry.Key.Equals("avr32gcc.assembler.general.SuppressWarnings") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.assembler.general.SuppressWarnings"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainBooleanType))
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any case and returns
                            // false for null. Any other text throws FormatException, which ends
                            // the whole conversion.
                            projectToolchainOptions.Assembler.SupressWarnings =
                                System.Convert.ToBoolean(toolchainEntry.Value.StringValue);
                            continue;
                        }
                    }

                    if (toolchainEntry.Key.Equals("avr32gcc.assembler.debugging.DebugLevel") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.assembler.debugging.DebugLevel"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainEnumerationType))
                        {
                            // Any debug level other than none becomes the assembler's single
                            // default label in SetDebugLevelSettings.
                            SetEnumerationType(projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType.Assembler, toolchainEntry);
                            continue;
                        }
                    }

                    if (toolchainEntry.Key.Equals("avr32gcc.assembler.general.AssemblerFlags") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.assembler.general.AssemblerFlags"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainStringType))
                        {
                            string avr32GccAssemblyMiscFlags = toolchainEntry.Value.StringValue;
                            if (string.IsNullOrEmpty(avr32GccAssemblyMiscFlags))
                            {
                                continue;
                            }
                            // Same extraction as for the preprocessing assembler: attached -DNAME
                            // and -UNAME tokens become symbol lists and the rest becomes
                            // miscellaneous settings.
                            if (avr32GccAssemblyMiscFlags.Contains("-D"))
                            {
                                projectToolchainOptions.Assembler.SymbolDefines = ParseSymbols(ref avr32GccAssemblyMiscFlags, "-D");
                            }
                            if (avr32GccAssemblyMiscFlags.Contains("-U"))
                            {
                                projectToolchainOptions.Assembler.SymbolUndefines = ParseSymbols(ref avr32GccAssemblyMiscFlags, "-U");
                            }
                            projectToolchainOptions.Assembler.MiscellaneousSettings = avr32GccAssemblyMiscFlags;
                            continue;
                        }
                    }

                    // Remaining assembler entries go to OtherProperties only when they are boolean
                    // or string.
                    SetProjectToolchainOptionsOtherProperties(projectToolchainOptions,
                                                              ProjectToolchainOptionsConstants.PTCOType.Assembler,
                                                              toolchainEntry);
                }
            }
        }

        /// <summary>
        /// Collects every "&lt;command&gt;NAME" token from assemblerFlags and removes it from the
        /// caller's string through the ref parameter. A token runs from the command to the next
        /// space or to the end of the string, and the symbol is the token without its first two
        /// characters. The command must therefore be two characters long and attached to its name:
        /// "-D FOO" yields an empty symbol and leaves "FOO" behind.
        /// </summary>
        private static IList<string> ParseSymbols(ref string assemblerFlags, string command)
        {
            List<string> symbolList = new List<string>();
            while (true)
            {
                // Searching from the start on each pass works because every token found is removed
                // before the next pass.
                int index = assemblerFlags.IndexOf(command);
                if (index < 0)
                {
                    break;
                }
                // The space can't sit at index or index + 1, because those hold the command
                // itself. So length is at least 2, each pass removes text, and the loop always
                // ends.
                int lastIndex = assemblerFlags.IndexOf(" ", index);
                int length = 0;
                if (lastIndex > 0)
                {
                    length = assemblerFlags.IndexOf(" ", index) - index;
                }
                else
                {
                    // With no space after the command, the token runs to the end of the string.
                    // For example, "-UBAR" at index 4 of " -x -UBAR" gives length 9 - 4 = 5.
                    length = assemblerFlags.Length - index;
                }
                string test = assemblerFlags.Substring(index, length);
                // Substring(2) drops the command, so "-DFOO" yields "FOO".
                symbolList.Add(test.Substring(2));
                // Replace removes every copy of the token, so a repeated "-DFOO -DFOO" adds FOO
                // only once. The spaces around the removed tokens stay in place.
                assemblerFlags = assemblerFlags.Replace(test, string.Empty);
            }
            return symbolList;
        }
        

        /// <summary>
        /// Construct Linker Settings from mapped dictionary and update the project tool chain options accordingly
        /// </summary>
        /// <param name="projectToolchainOptions">Project Tool Chain data which needs to value to be set</param>
        /// <param name="linkerSettings">Linker Settings</param>
        private static void ConstructLinkerSettings(ProjectToolchainOptions projectToolchainOptions, IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> linkerSettings)
        {
            lock (SyncLock)
            {
                foreach (KeyValuePair<string, AVR32ToolChainItemProperty> toolchainEntry in linkerSettings)
                {
                    // Library names and search paths are taken only as lists. A string-typed value
                    // under either key ends in OtherProperties under its full key.
                    if (toolchainEntry.Key.Equals("avr32gcccpp.linker.libraries.Libraries") ||
                        toolchainEntry.Key.Equals("avr32gcc.linker.libraries.Libraries"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainListType))
                        {
                            projectToolchainOptions.Linker.Libraries = toolchainEntry.Value.ListValues;
                            continue;
                        }
                    }
                    if (toolchainEntry.Key.Equals("avr32gcc.linker.libraries.LibrarySearchPaths") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.linker.libraries.LibrarySearchPaths"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainListType))
                        {
                            projectToolchainOptions.Linker.LibrarySearchPaths = toolchainEntry.Value.ListValues;
                            continue;
                        }
                    }
                    // LinkerFlags become the linker's miscellaneous settings as a whole, with no
                    // -D/-U extraction like the assembler sections use.
                    if (toolchainEntry.Key.Equals("avr32gcc.linker.miscellaneous.LinkerFlags") ||
                        toolchainEntry.Key.Equals("avr32gcccpp.linker.miscellaneous.LinkerFlags"))
                    {
                        if (toolchainEntry.Value.Type == typeof(AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.Linker.MiscellaneousSettings = toolchainEntry.Value.StringValue;
                            continue;
                        }
                    }

                    // Unlike the other sections, linker entries of list type are also kept in
                    // OtherProperties.
                    SetProjectToolchainOptionsOtherProperties(projectToolchainOptions,
                                                              ProjectToolchainOptionsConstants.PTCOType.Linker,
                                                              toolchainEntry);
                }
            } 
        }

        /// <summary>
        /// Create Complier Setting from mapped dictionary and update the project tool Chain provided
        /// </summary>
        /// <param name="projectToolchainOptions">Project Tool Chain data which needs to value to be set </param>
        /// <param name="cCompilerSetting">Dictionary containing the c complier settings</param>
        private static void ConstructCComplierSettings(ProjectToolchainOptions projectToolchainOptions,
                                                       IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> cCompilerSetting)
        {
            lock (SyncLock)
            {
                // A single else-if chain, so each entry sets at most one field. Key and value type
                // must both match: for example, an IncludePaths entry that is not a list type
                // lands in the final else and, being neither boolean nor string, is not stored.
                foreach (KeyValuePair<string, AVR32ToolChainItemProperty> toolchainEntry in cCompilerSetting)
                {
                    //  Add the parameter in the Include paths.

                    if (toolchainEntry.Key.Equals("avr32gcc.compiler.directories.IncludePaths") &&
                        toolchainEntry.Value.Type == typeof (AVR32ToolChainListType))
                    {
                        projectToolchainOptions.CCompiler.IncludePaths = toolchainEntry.Value.ListValues;
                    }
                        // Add the parameter in the define symbols.

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.symbols.DefSymbols") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainListType))
                    {
                        // Defines come already split as a list here, unlike the assembler
                        // sections, which parse them out of a flags string.
                        projectToolchainOptions.CCompiler.SymbolDefines = toolchainEntry.Value.ListValues;
                    }
                        // Add the parameter in the undefine symbols.

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.preprocessor.UndefSymbols") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainListType))
                    {
                        projectToolchainOptions.CCompiler.SymbolUndefines = toolchainEntry.Value.ListValues;
                    }
                        // Add the parameter in the Optimization Level.

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.optimization.level") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainEnumerationType))
                    {
                        // Optimization level and debug level both go through SetEnumerationType,
                        // which tells them apart by the property's SuperClass rather than by this
                        // key.
                        SetEnumerationType(projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType.CCompiler, toolchainEntry);
                    }
                        // Add the parameter in the debug level.

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.optimization.DebugLevel") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainEnumerationType))
                    {
                        // The debug level key has "optimization" in its path, and only this exact
                        // string is matched.
                        SetEnumerationType(projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType.CCompiler, toolchainEntry);
                    }
                        // Add the parameter in the warnings as errors.

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.warnings.WarningsAsErrors") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainBooleanType))
                    {
                        // Convert.ToBoolean throws FormatException for text other than "True" or
                        // "False" in any case.
                        projectToolchainOptions.CCompiler.WarningsAsErrors =
                            System.Convert.ToBoolean(toolchainEntry.Value.StringValue);
                    }

                        // Add the parameter in Verbose

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.miscellaneous.Verbose") &&toolchainEntry.Value.Type == typeof(AVR32ToolChainBooleanType))
                    {
                        projectToolchainOptions.CCompiler.Verbose = System.Convert.ToBoolean(toolchainEntry.Value.StringValue);
                    }

                        // Add the parameter in miscellaneous settings.

                    else if (toolchainEntry.Key.Equals("avr32gcc.compiler.miscellaneous.OtherFlags") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainStringType))
                    {
                        // The other flags are stored as one string. Together with the typed fields
                        // they feed the CCompiler command line that
                        // ConvertToolChainPropertyToCompilerFlags reads.
                        projectToolchainOptions.CCompiler.MiscellaneousSettings = toolchainEntry.Value.StringValue;
                    }

                    else
                    {
                        // Remaining C entries: booleans and strings go to OtherProperties under
                        // their full key, and lists and enumerations that reach this point are
                        // dropped.
                        SetProjectToolchainOptionsOtherProperties(projectToolchainOptions,
                                                                  ProjectToolchainOptionsConstants.PTCOType.CCompiler,
                                                                  toolchainEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the CPP complier settings from mapped dictionary and update the project tool chain provided
        /// </summary>
        /// <param name="projectToolchainOptions">Project Tool Chain data which needs to value to be set</param>
        /// <param name="cppCompilerSetting"> Dictionary containing the CPP complier settings</param>
        private static void ConstructCppCompilerSettings(ProjectToolchainOptions projectToolchainOptions,
                                                         IEnumerable<KeyValuePair<string, AVR32ToolChainItemProperty>> cppCompilerSetting)
        {
            lock (SyncLock)
            {
                // Mirrors the C builder key for key, using the "avr32gcccpp.compiler" prefix and
                // writing the CppCompiler section.
                foreach (KeyValuePair<string, AVR32ToolChainItemProperty> toolchainEntry in cppCompilerSetting)
                {
                    if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.directories.IncludePaths") &&
                        toolchainEntry.Value.Type == typeof (AVR32ToolChainListType))
                    {
                        projectToolchainOptions.CppCompiler.IncludePaths = toolchainEntry.Value.ListValues;
                    }
                        // Add the parameter in the define symbols.

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.symbols.DefSymbols") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainListType))
                    {
                        projectToolchainOptions.CppCompiler.SymbolDefines = toolchainEntry.Value.ListValues;
                    }
                        // Add the parameter in the undefine symbols.

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.preprocessor.UndefSymbols") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainListType))
                    {
                        projectToolchainOptions.CppCompiler.SymbolUndefines = toolchainEntry.Value.ListValues;
                    }
                        // Add the parameter in the Optimization Level.

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.optimization.level") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainEnumerationType))
                    {
                        // The ptcoType argument steers the resulting level label to CppCompiler.
                        SetEnumerationType(projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType.CppCompiler, toolchainEntry);
                    }
                        // Add the parameter in the debug level.

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.optimization.DebugLevel") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainEnumerationType))
                    {
                        SetEnumerationType(projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType.CppCompiler, toolchainEntry);
                    }
                        // Add the parameter in the warnings as errors.

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.warnings.WarningsAsErrors") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainBooleanType))
                    {
                        // Same Convert.ToBoolean rule as the C builder: unexpected text throws and
                        // ends the conversion.
                        projectToolchainOptions.CppCompiler.WarningsAsErrors =
                            System.Convert.ToBoolean(toolchainEntry.Value.StringValue);
                    }

                        // Add the parameter in Verbose

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.miscellaneous.Verbose") &&toolchainEntry.Value.Type == typeof(AVR32ToolChainBooleanType))
                    {
                        projectToolchainOptions.CppCompiler.Verbose = System.Convert.ToBoolean(toolchainEntry.Value.StringValue);
                    }

                        // Add the parameter in miscellaneous settings.

                    else if (toolchainEntry.Key.Equals("avr32gcccpp.compiler.miscellaneous.OtherFlags") &&
                             toolchainEntry.Value.Type == typeof (AVR32ToolChainStringType))
                    {
                        projectToolchainOptions.CppCompiler.MiscellaneousSettings = toolchainEntry.Value.StringValue;
                    }

                    else
                    {
                        // Remaining C++ entries are kept only if they are boolean or string.
                        SetProjectToolchainOptionsOtherProperties(projectToolchainOptions,
                                                                  ProjectToolchainOptionsConstants.PTCOType.CppCompiler,
                                                                  toolchainEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the other options in toolchain property
        /// </summary>
        /// <param name="projectToolchainOptions">The project tool chain options which needs to be set.</param>
        /// <param name="ptcoType">Type of PTCO</param>
        /// <param name="avr32ToolChainItem">Avr32 Tool Chain Item</param>
        private static void SetProjectToolchainOptionsOtherProperties(ProjectToolchainOptions projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType ptcoType, KeyValuePair<string, AVR32ToolChainItemProperty> avr32ToolChainItem)
        {
            lock (SyncLock)
            {
                // Each section stores a boolean or string value under the entry's full key, as a
                // one-element list holding the value's text. Assigning through the indexer
                // overwrites any earlier value for that key. Enumeration values, and list values
                // outside the linker, match no branch and are not stored.
                switch (ptcoType)
                {
                    case ProjectToolchainOptionsConstants.PTCOType.CCompiler:
                        if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainBooleanType) ||
                            avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.CCompiler.OtherProperties[avr32ToolChainItem.Key] =
                                new List<string>() { avr32ToolChainItem.Value.StringValue };
                        }
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.CppCompiler:
                        if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainBooleanType) ||
                            avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.CppCompiler.OtherProperties[avr32ToolChainItem.Key] =
                                new List<string>() { avr32ToolChainItem.Value.StringValue };
                        }
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.Linker:
                        if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainBooleanType) ||
                            avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.Linker.OtherProperties[avr32ToolChainItem.Key] =
                                new List<string>() { avr32ToolChainItem.Value.StringValue };
                        }
                        else if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainListType))
                        {
                            // Only the linker also keeps list values, stored as the entry's own
                            // ListValues.
                            projectToolchainOptions.Linker.OtherProperties[avr32ToolChainItem.Key] =
                                avr32ToolChainItem.Value.ListValues;
                        }
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.Assembler:
                        if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainBooleanType) ||
                            avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.Assembler.OtherProperties[avr32ToolChainItem.Key] =
                                new List<string>() { avr32ToolChainItem.Value.StringValue };
                        }
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.PreprocessingAssembler:
                        if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainBooleanType) ||
                            avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.PreprocessingAssembler.OtherProperties[avr32ToolChainItem.Key] =
                                new List<string>() { avr32ToolChainItem.Value.StringValue };
                        }
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.Archiver:
                        if (avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainBooleanType) ||
                            avr32ToolChainItem.Value.Type == typeof (AVR32ToolChainStringType))
                        {
                            projectToolchainOptions.Archiver.OtherProperties[avr32ToolChainItem.Key] =
                                new List<string>() { avr32ToolChainItem.Value.StringValue };
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the enumeration type in toolchain property
        /// </summary>
        /// <param name="projectToolchainOptions">The project tool chain options which needs to be set.</param>
        /// <param name="ptcoType">Type of PTCO</param>
        /// <param name="toolchainproperty">The toolchainproperty.</param>
        private static void SetEnumerationType(ProjectToolchainOptions projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType ptcoType, KeyValuePair<string, AVR32ToolChainItemProperty> toolchainproperty)
        {
            lock (SyncLock)
            {
                // SuperClass names the kind of setting and StringValue holds the chosen option.
                // Both must be non-null for the Contains and Equals calls below.
                string superClass = toolchainproperty.Value.SuperClass;
                string enumValue = toolchainproperty.Value.StringValue;
                // Optimization values are matched only against the C and C++ prefixes. For
                // example, "gnu.cpp.compiler.optimization.level.more" maps to "Optimize more
                // (-O2)". Any other value leaves the section's default level in place.
                if (superClass.Contains("optimization.level"))
                {
                    // ToString("G") yields the enum member's name, so each test compares the value
                    // with prefix plus name while ignoring case.
                    if (enumValue.Equals(OptimizationKeyValue + OptimizationLevel.none.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(OptimizationCppKeyValue + OptimizationLevel.none.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetOptimizationLevelSettings(projectToolchainOptions, ptcoType, "None (-O0)");
                    }
                    else if (enumValue.Equals(OptimizationKeyValue + OptimizationLevel.optimize.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(OptimizationCppKeyValue + OptimizationLevel.optimize.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetOptimizationLevelSettings(projectToolchainOptions, ptcoType, "Optimize (-O1)");
                    }
                    else if (enumValue.Equals(OptimizationKeyValue + OptimizationLevel.more.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(OptimizationCppKeyValue + OptimizationLevel.more.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetOptimizationLevelSettings(projectToolchainOptions, ptcoType, "Optimize more (-O2)");
                    }
                    else if (enumValue.Equals(OptimizationKeyValue + OptimizationLevel.most.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(OptimizationCppKeyValue + OptimizationLevel.most.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetOptimizationLevelSettings(projectToolchainOptions, ptcoType, "Optimize most (-O3)");
                    }
                }
                else if (superClass.Contains("debugging.level"))
                {

                    // Debug values accept any of the four prefixes whatever ptcoType is. For
                    // example, "gnu.c.debugging.level.max" on an assembler entry still maps to
                    // "Maximum (-g3)", which SetDebugLevelSettings then turns into the assembler's
                    // default label. A value matching none of the four names leaves the debug
                    // level unchanged.
                    if (enumValue.Equals(DebugLevelKeyValue + DebugLevel.none.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelCppKeyValue + DebugLevel.none.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelAsmKeyValue + DebugLevel.none.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelPreprocessorAsmKeyValue + DebugLevel.none.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetDebugLevelSettings(projectToolchainOptions, ptcoType, "None");
                    }
                    else if (enumValue.Equals(DebugLevelKeyValue + DebugLevel.Default.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelCppKeyValue + DebugLevel.Default.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelAsmKeyValue + DebugLevel.Default.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelPreprocessorAsmKeyValue + DebugLevel.Default.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetDebugLevelSettings(projectToolchainOptions, ptcoType, "Default (-g2)");
                    }
                    else if (enumValue.Equals(DebugLevelKeyValue + DebugLevel.minimal.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelCppKeyValue + DebugLevel.minimal.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelAsmKeyValue + DebugLevel.minimal.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelPreprocessorAsmKeyValue + DebugLevel.minimal.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetDebugLevelSettings(projectToolchainOptions, ptcoType, "Minimal (-g1)");
                    }
                    else if (enumValue.Equals(DebugLevelKeyValue + DebugLevel.max.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelCppKeyValue + DebugLevel.max.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelAsmKeyValue + DebugLevel.max.ToString("G"), System.StringComparison.OrdinalIgnoreCase)
                        || enumValue.Equals(DebugLevelPreprocessorAsmKeyValue + DebugLevel.max.ToString("G"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        SetDebugLevelSettings(projectToolchainOptions, ptcoType, "Maximum (-g3)");
                    }
                }
            }

        }

        /// <summary>
        /// Set the Debug Level based on the Project Tool Chain Options Passed
        /// </summary>
        /// <param name="projectToolchainOptions">The project tool chain options which needs to be set.</param>
        /// <param name="ptcoType">Type of PTCO</param>
        /// <param name="debugLevel">The debug level.</param>
        private static void SetDebugLevelSettings(ProjectToolchainOptions projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType ptcoType, string debugLevel)
        {
            lock (SyncLock)
            {
                // The C and C++ sections take the label as given. Linker and Archiver match no
                // case and are left alone.
                switch (ptcoType)
                {
                    case ProjectToolchainOptionsConstants.PTCOType.CCompiler:
                        projectToolchainOptions.CCompiler.DebugLevel = debugLevel;
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.CppCompiler:
                        projectToolchainOptions.CppCompiler.DebugLevel = debugLevel;
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.Assembler:
                        // The assembler only tells none apart from any debug level. "None" equals
                        // "none" when case is ignored and is kept, while "Default (-g2)", "Minimal
                        // (-g1)" and "Maximum (-g3)" all become "Default (-g)".
                        if (debugLevel.Equals(DebugLevel.none.ToString(), System.StringComparison.OrdinalIgnoreCase))
                        {
                            projectToolchainOptions.Assembler.DebugLevel = debugLevel;
                        }
                        else
                        {
                            projectToolchainOptions.Assembler.DebugLevel = "Default (-g)";
                        }
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.PreprocessingAssembler:
                        // Same rule for the preprocessing assembler, whose single debug label is
                        // "Default (-Wa,-g)".
                        if (debugLevel.Equals(DebugLevel.none.ToString(), System.StringComparison.OrdinalIgnoreCase))
                        {
                            projectToolchainOptions.PreprocessingAssembler.DebugLevel = debugLevel;
                        }
                        else
                        {
                            projectToolchainOptions.PreprocessingAssembler.DebugLevel = "Default (-Wa,-g)";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the optimization level settings.
        /// </summary>
        /// <param name="projectToolchainOptions">The project tool chain options which needs to be set.</param>
        /// <param name="ptcoType">Type of PTCO</param>
        /// <param name="optimizationLevel">The optimization level.</param>
        private static void SetOptimizationLevelSettings(ProjectToolchainOptions projectToolchainOptions, ProjectToolchainOptionsConstants.PTCOType ptcoType, string optimizationLevel)
        {
            lock (SyncLock)
            {
                // Only the two compiler sections carry an optimization level; any other ptcoType
                // passes through without effect.
                switch (ptcoType)
                {
                    case ProjectToolchainOptionsConstants.PTCOType.CCompiler:
                        projectToolchainOptions.CCompiler.OptimizationLevel = optimizationLevel;
                        break;
                    case ProjectToolchainOptionsConstants.PTCOType.CppCompiler:
                        projectToolchainOptions.CppCompiler.OptimizationLevel = optimizationLevel;
                        break;
                }
            }

        }


        /// <summary>
        /// Gets the type of the project tool chain options.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>Project Tool chain for the requested language</returns>
        private static ProjectToolchainOptions GetProjectToolchainOptions(Language language)
        {
            // Without a service this returns null, and that null propagates from
            // ConstructAvrStudio5ToolChainData and ConvertToolChainPropertyToCompilerFlags.
            if (_toolchainService != null)
            {
                switch (language)
                {

                    case Language.C:
                        {
                            // ToolchainSelector maps the fixed old toolchain id, together with the
                            // language name and an empty third argument, to the current toolchain
                            // name, which the service is asked for along with "Native".
                            ICCompilerToolchain cCompilerToolchain =
                                _toolchainService.GetCCompilerToolchain(
                                    ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.AVRGCC32", Language.C.ToString(), ""), "Native");
                            // The options are created with two empty arguments. They hold the
                            // defaults that every conversion starts from and later subtracts.
                            return cCompilerToolchain.CreateProjectToolchainOptions(string.Empty, string.Empty);
                        }

                    case Language.CPP:
                        {
                            ICppCompilerToolchain cppCompilerToolchain =
                                _toolchainService.GetCppCompilerToolchain(
                                    ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.AVRGCC32", Language.CPP.ToString(), ""), "Native");
                            // Same lookup for C++. The resulting options carry both a C and a C++
                            // compiler section, which ConvertToolChainPropertyToCompilerFlags
                            // chooses between by file extension.
                            return cppCompilerToolchain.CreateProjectToolchainOptions(string.Empty, string.Empty);
                        }
                }
            }
            // Also reached for any Language value other than C and CPP, including the default left
            // by a failed parse.
            return null;
        }
        #endregion
    }
}
