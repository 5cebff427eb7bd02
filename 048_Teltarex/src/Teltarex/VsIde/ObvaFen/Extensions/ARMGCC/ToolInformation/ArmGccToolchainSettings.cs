/*
 * Builds the ARM GCC command-line text for five tools (compiler, linker, inline assembler,
 * preprocessing assembler and archiver), once for C and once for C++. Each nested class extends a
 * library options type and keeps two dictionaries from its constructor, plus a template provider
 * for its language. Reading CommandLine loads project properties through that provider and
 * attaches the replacement dictionary. An ArmGccSerializeToolchainSettingsHelper method then fills
 * the properties from the object's own options and the common options. Finally the computed output
 * is read under a tool key such as "armgcc.compiler" or "armgcccpp.linker". Nothing is cached, so
 * every read rebuilds the string from scratch.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolInformation
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds no state of its own and only groups the nested settings types, which callers create
    /// directly, e.g. new ArmGccToolchainSettings.CCompilerSettings(map, options).
    /// </summary>
    public class ArmGccToolchainSettings
    {
        public ArmGccToolchainSettings() { }

        /// <summary>
        /// ComVisible with an AutoDual class interface exposes the public members, CommandLine
        /// among them, to COM clients through a generated dual interface. Every nested class below
        /// carries the same pair of attributes. This one handles the C compiler, and the populate
        /// helper reads the inherited CCompilerOptions values through this.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CCompilerSettings : CCompilerOptions
        {
            /// <summary>
            /// Replacement map given to the project properties before output is computed. Only the
            /// reference is stored, so changes the caller makes to the dictionary later show up at
            /// the next CommandLine read.
            /// </summary>
            private readonly Dictionary<string, string> _replacableDictionary;
            /// <summary>
            /// Named option lists that are handed unchanged to the populate helper, next to this
            /// object's own settings.
            /// </summary>
            private readonly Dictionary<string, List<string>> _commonOptions;
            /// <summary>
            /// The same provider instance is used both to load the project properties and to
            /// compute the output, so the two steps work from one template.
            /// </summary>
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CToolchainOptionsXmlTemplateProvider();

            /// <summary>
            /// Stores both arguments as given, without copying them or checking them for null.
            /// </summary>
            public CCompilerSettings(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            /// <summary>
            /// No result is kept between reads. Each read loads new project properties and reflects
            /// the option values as they are at that moment.
            /// </summary>
            public override string CommandLine
            {
                get
                {
                    // Starts every read from a new properties object built from the C template.
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    // Set before the populate and output steps so that both run with the caller's
                    // replacement map already in place.
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;
                    // The properties are passed by ref, so the helper may replace the object as
                    // well as fill it. Language.C selects the C handling inside the shared helper.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateCCompilerSettings(
                            ref toolchainProperties, this, _commonOptions, Language.C);
                    // The key "armgcc.compiler" selects this tool's output from the template.
                    // Every tool class in this file passes true as the last argument.
                    return toolchainProperties.GetComputedOutput(
                        "armgcc.compiler",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Linker for C. It shares the LinkerOptions base with CppLinkerSettings and differs from
        /// it only in template provider, Language value and output key.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CLinkerSettings : LinkerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            /// <summary>
            /// C template, the same one the C compiler uses.
            /// </summary>
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CToolchainOptionsXmlTemplateProvider();

            public CLinkerSettings(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _commonOptions = commonOptions;
                _replacableDictionary = replacableDictionary;
            }

            /// <summary>
            /// Rebuilt on each read, in the same steps as the compiler.
            /// </summary>
            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // PopulateLinkerSettings also serves the C++ linker, and the Language argument
                    // is what tells the two apart.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateLinkerSettings(
                            ref toolchainProperties,
                            this,
                            _commonOptions,
                            Language.C);
                    // Read under "armgcc.linker", a key that belongs to the C template.
                    return toolchainProperties.GetComputedOutput(
                        "armgcc.linker",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Inline assembler options for C. It uses the same populate helper as CppAssembler.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CAssembler : InlineAssemblerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CToolchainOptionsXmlTemplateProvider();

            /// <summary>
            /// Keeps both dictionaries by reference, like the other tool classes.
            /// </summary>
            public CAssembler(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // Fills the inline assembler properties with Language.C.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateAssemblerSettings(
                            ref toolchainProperties,
                            this, _commonOptions, Language.C);
                    // Read under "armgcc.assembler".
                    return toolchainProperties.GetComputedOutput(
                        "armgcc.assembler",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Options for the preprocessing assembler on C projects.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CPreProcessingAssembler : PreprocessingAssemblerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CToolchainOptionsXmlTemplateProvider();

            public CPreProcessingAssembler(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // PopulatePreprocessingAssemblerSettings is also used by
                    // CppPreProcessingAssembler, with Language.CPP there.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulatePreprocessingAssemblerSettings(
                            ref toolchainProperties, this, _commonOptions, Language.C);
                    // Read under "armgcc.preprocessingassembler".
                    return toolchainProperties.GetComputedOutput(
                        "armgcc.preprocessingassembler",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Archiver options for C projects.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CArchiverSettings : ArchiverOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CToolchainOptionsXmlTemplateProvider();

            public CArchiverSettings(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // The archiver helper is shared with CppArchiverSettings; here it is called
                    // with Language.C.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateArchiverSettings(
                            ref toolchainProperties,
                            this,
                            _commonOptions,
                            Language.C);
                    // Read under "armgcc.archiver".
                    return toolchainProperties.GetComputedOutput(
                        "armgcc.archiver",
                        _templateProvider, true);
                }
            }
        }
        /// <summary>
        /// C++ compiler. It is the only C++ tool with its own populate method
        /// (PopulateCppCompilerSettings); the other four C++ classes reuse the C helpers.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CppCompilerSettings : CppCompilerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            /// <summary>
            /// This and the four C++ classes after it load the C++ template instead of the C one.
            /// </summary>
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CppToolchainOptionsXmlTemplateProvider();

            public CppCompilerSettings(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // Language.CPP together with the C++ template produces C++ compiler options.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateCppCompilerSettings(
                            ref toolchainProperties, this, _commonOptions, Language.CPP);
                    // All C++ tools read their output under keys with the "armgcccpp." prefix,
                    // which keeps them apart from the C entries.
                    return toolchainProperties.GetComputedOutput(
                        "armgcccpp.compiler",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Linker for C++, on the same LinkerOptions base as CLinkerSettings.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CppLinkerSettings : LinkerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CppToolchainOptionsXmlTemplateProvider();

            public CppLinkerSettings(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // The same helper as the C linker, but with Language.CPP.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateLinkerSettings(
                            ref toolchainProperties, this, _commonOptions, Language.CPP);
                    // Read under "armgcccpp.linker".
                    return toolchainProperties.GetComputedOutput(
                        "armgcccpp.linker",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Inline assembler options for C++ projects.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CppAssembler : InlineAssemblerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CppToolchainOptionsXmlTemplateProvider();

            public CppAssembler(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // The shared assembler helper, called with Language.CPP.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateAssemblerSettings(
                            ref toolchainProperties,
                            this, _commonOptions, Language.CPP);
                    // Read under "armgcccpp.assembler".
                    return toolchainProperties.GetComputedOutput(
                        "armgcccpp.assembler",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Preprocessing assembler options for C++ projects.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CppPreProcessingAssembler : PreprocessingAssemblerOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CppToolchainOptionsXmlTemplateProvider();

            public CppPreProcessingAssembler(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // The shared preprocessing helper, called with Language.CPP.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulatePreprocessingAssemblerSettings(
                            ref toolchainProperties, this, _commonOptions, Language.CPP);
                    // Read under "armgcccpp.preprocessingassembler".
                    return toolchainProperties.GetComputedOutput(
                        "armgcccpp.preprocessingassembler",
                        _templateProvider, true);
                }
            }
        }

        /// <summary>
        /// Archiver options for C++ projects, the last of the ten tool classes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
        public class CppArchiverSettings : ArchiverOptions
        {
            private readonly Dictionary<string, string> _replacableDictionary;
            private readonly Dictionary<string, List<string>> _commonOptions;
            private readonly IToolchainOptionsXmlTemplateProvider _templateProvider =
                new CppToolchainOptionsXmlTemplateProvider();

            public CppArchiverSettings(
                Dictionary<string, string> replacableDictionary,
                Dictionary<string, List<string>> commonOptions)
            {
                _replacableDictionary = replacableDictionary;
                _commonOptions = commonOptions;
            }

            public override string CommandLine
            {
                get
                {
                    var toolchainProperties =
                        ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
                    toolchainProperties.ReplaceablePropertyDictionary = _replacableDictionary;

                    // The shared archiver helper, called with Language.CPP.
                    Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.ArmGccSerializeToolchainSettingsHelper
                        .PopulateArchiverSettings(
                            ref toolchainProperties,
                            this,
                            _commonOptions,
                            Language.CPP);
                    // Read under "armgcccpp.archiver".
                    return toolchainProperties.GetComputedOutput(
                        "armgcccpp.archiver",
                        _templateProvider, true);
                }
            }
        }
    }
}
