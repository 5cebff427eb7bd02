using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;
using System.IO;
using System.Runtime.InteropServices;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc32
{
    /// <summary>
    /// Provides the AVR32 - C languge toolchain configuration to Teltarex Studio
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class C32BitToolchain : Common32BitToolchainBase, ICCompilerToolchain
    {
        /// <summary>
        /// Returns a <see cref="ToolchainInfo"/> object that contains general information about
        /// the toolchain.
        /// </summary>
        public override ToolchainInfo Info
        {
            get
            {
                // A new ToolchainInfo is built on every read, so GetVersion runs each time. The
                // name is the same string that C32BitUpdateToolchainFlags returns as
                // ToolchainName.
                return new ToolchainInfo(
                    name: "com.Teltarex.AVRGCC32.C",
                    version: GetVersion(GetToolFullPath("avr32-g++.exe")),
                    platform: Platforms.AVR32,
                    language: Language.C,
                    displayName: "Teltarex AVR 32-bit (C language)",
                    type: "GCC");
            }
        }

        /// <summary>
        /// Returns a <see cref="LinkerToolInformation"/> object that contains the details about
        /// the Linker tool.
        /// </summary>
        public LinkerToolInformation Linker
        {
            get
            {
                // Linking is driven by avr32-gcc.exe: .o files go in and an .elf comes out.
                return ToolchainComponentFactory.CreateLinkerInformation(
                    GetToolFullPath("avr32-gcc.exe"),
                    new string[] { ".o" },
                    ".elf",
                    "AVR32/GNU Linker",
                    string.Empty);
            }
        }

        /// <summary>
        /// Archiver packs .o files into a .a. It is the only component in this class given "lib" as
        /// its last argument.
        /// </summary>
        public ArchiverToolInformation Archiver
        {
            get
            {
                return ToolchainComponentFactory.CreateArchiverInformation(
                    GetToolFullPath("avr32-ar.exe"),
                    new string[] { ".o" },
                    ".a",
                    "AVR32/GNU Archiver",
                    "lib");
            }
        }

        /// <summary>
        /// Takes lowercase .s only and gives no output extension; uppercase .S is listed under
        /// PreprocessingAssembler instead.
        /// </summary>
        public AssemblerToolInformation Assembler
        {
            get
            {
                return ToolchainComponentFactory.CreateAssemblerInformation(
                    GetToolFullPath("avr32-as.exe"),
                    new string[] { ".s" },
                    string.Empty,
                    "AVR32/GNU Assembler",
                    string.Empty);
            }
        }

        /// <summary>
        /// Assembly that needs the preprocessor (.S, .x, .X, .sx) is run through avr32-gcc.exe
        /// rather than avr32-as.exe.
        /// </summary>
        public PreprocessingAssemblerToolInformation PreprocessingAssembler
        {
            get
            {
                return ToolchainComponentFactory.CreatePreprocessingAssemblerInformation(
                    GetToolFullPath("avr32-gcc.exe"),
                    new string[] { ".S", ".x", ".X", ".sx" },
                    string.Empty,
                    "AVR32/GNU Preprocessing Assembler");
            }
        }


        public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
        {
            // Same template flags (true, false, Language.C) as GetToolchainOptionsControlProvider,
            // so the options UI and the parsed settings are built from matching templates.
            AvrGccToolchainOptionsXmlTemplateProvider templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.C);

            // Info.Language is Language.C here. Include paths come from the inherited
            // GetDefaultIncludePaths, which neither this class nor Common32BitToolchainBase
            // overrides.
            return AvrGcc32BitDeserializeToolchainSettingsHelper.GetAsToolchainSettings(toolchainSettings, deviceName, Info.Language, 
                                                                                        templateProvider, this, GetDefaultIncludePaths(deviceName));
        }

        public override IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
        {
            // Each call returns a new provider with its own template instance; the F1 help keyword
            // comes from Resources.
            return new ToolchainOptionsControlProvider
            {
                TemplateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.C),
                HelpF1Keyword = Resources.HelpF1Keyword
            };
        }

        public CCompilerToolInformation Compiler
        {
            get
            {
                // C sources with .c or uppercase .C are compiled to .o by avr32-gcc.exe.
                return ToolchainComponentFactory.CreateCCompilerInformation(
                    GetToolFullPath("avr32-gcc.exe"),
                    new string[] { ".c", ".C" },
                    ".o",
                    "AVR32/GNU C Compiler");
            }
        }

        public string GetToolVersion(string toolName)
        {
            // Unlike the tool properties above, versions here are read from PackageInfo.BasePath
            // joined directly with the exe name, not from GetToolFullPath.
            string toolDirectory = PackageInfo.BasePath;
            string result = string.Empty;
            // The caller passes the bare tool name. "avr32-as" becomes "avr32-as.exe" and matches,
            // but "avr32-as.exe" becomes "avr32-as.exe.exe" and matches nothing. A null name
            // becomes ".exe". Any name that is not matched, including avr32-g++, returns
            // string.Empty.
            switch (toolName + ".exe")
            {
                case "avr32-gcc.exe":
                    result = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(toolDirectory, "avr32-gcc.exe"));
                    break;
                case "avr32-as.exe":
                    result = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(toolDirectory, "avr32-as.exe"));
                    break;
                case "avr32-ar.exe":
                    result = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(toolDirectory, "avr32-ar.exe"));
                    break;
            }
            return result;
        }
    }
}
