/*
 * Describes the 8-bit AVR GCC toolchain for C++ projects to the host IDE, exposing both a C++
 * compiler description and a C compiler description. The C++ compiler, linker and assembler point
 * at avr-g++. The C compiler, and the compiler path handed to the settings deserializer, point at
 * avr-gcc. Each property builds a fresh description on every read, and Info reruns the avr-g++
 * version query each time. Cpp8BitUpdateToolchainFlags creates an instance of this class to turn a
 * project's stored settings into an options object, edit it and write it back.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;
using System.Collections.Generic;

using ObvaFen.Services;
using System.ComponentModel.Composition;
using System.IO;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC;


namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc
{
    /// <summary>
    /// Exported through MEF under ICppCompilerToolchain, so a composition container can discover
    /// it.
    /// </summary>
    [Export(typeof(ICppCompilerToolchain))]
    public class Cpp8BitToolchain : Common8BitToolchainBase, ICppCompilerToolchain
    {
        public override ToolchainInfo Info
        {
            get
            {
                // This id matches the ToolchainName of Cpp8BitUpdateToolchainFlags. The version is
                // queried from avr-g++, not avr-gcc.
                return
                   new ToolchainInfo("com.Teltarex.AVRGCC8.CPP",
                        GetVersion(GetToolFullPath("avr-g++.exe")),
                        Platforms.AVR8,
                        Language.CPP,
                         "Teltarex AVR 8-bit (CPP language)", "GCC");
            }
        }

        public LinkerToolInformation Linker
        {
            get
            {
                // Linking runs through avr-g++, taking .o objects and producing an .elf image.
                return
                   ToolchainComponentFactory.CreateLinkerInformation(
                   GetToolFullPath("avr-g++.exe"),
                  new List<string>() { ".o" }, ".elf", "AVR8/GNU Linker", string.Empty);
            }
        }

        public ArchiverToolInformation Archiver
        {
            get
            {
                return
                    ToolchainComponentFactory.CreateArchiverInformation(
                    GetToolFullPath("avr-ar.exe"),
                    new List<string>() { ".o" }, ".a", "AVR8/GNU Archiver", "lib");
            }
        }

        public AssemblerToolInformation Assembler
        {
            get
            {
                // Assembly sources (.s, .S, .sx) go through the avr-g++ driver here, with an empty
                // output extension.
                return
                    ToolchainComponentFactory.CreateAssemblerInformation(
                    GetToolFullPath("avr-g++.exe"),
                    new List<string>() { ".s", ".S", ".sx" }, string.Empty, "AVR8/GNU Assembler", string.Empty);
            }
        }

        public override IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
        {
            return new ToolchainOptionsControlProvider()
            {
                TemplateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.CPP),
                HelpF1Keyword = Resources.HelpF1Keyword
            };
        }

        /// <summary>
        /// This method has no try/catch, so any failure while deserializing the settings always
        /// reaches the caller rather than producing null.
        /// </summary>
        public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
        {
            AvrGccToolchainOptionsXmlTemplateProvider avrGccToolchainOptionsXmlTemplateProvider =
                new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.CPP);
            // The language comes from Info, which runs the version query again. The compiler path
            // passed is avr-gcc.exe under PackageInfo.BasePath.
            return AvrGcc8BitDeserializeToolchainSettingsHelper.GetAsToolchainSettings(toolchainSettings, deviceName, Info.Language, avrGccToolchainOptionsXmlTemplateProvider,
                this, this.GetDefaultIncludePaths(deviceName), Path.Combine(PackageInfo.BasePath, "avr-gcc.exe"));
        }

        public CppCompilerToolInformation CppCompiler
        {
            get
            {
                // Six C++ source extensions are claimed. Each compiles to a .o, which the linker
                // above accepts.
                return
                    ToolchainComponentFactory.CreateCppCompilerInformation(
                    GetToolFullPath("avr-g++.exe"),
                    new List<string>() { ".cpp", ".CPP", ".cc", ".cxx", ".c++", ".cp" }, ".o", "AVR8/GNU C++ Compiler");
            }
        }

        public CCompilerToolInformation CCompiler
        {
            get
            {
                // .c and .C sources in the same project are compiled by avr-gcc rather than
                // avr-g++.
                return
                    ToolchainComponentFactory.CreateCCompilerInformation(
                    GetToolFullPath("avr-gcc.exe"),
                    new List<string>() { ".c", ".C" }, ".o", "AVR8/GNU C Compiler");

            }
        }
        /// <summary>
        /// Returns null, so this toolchain describes no preprocessing assembler.
        /// </summary>
        public PreprocessingAssemblerToolInformation PreprocessingAssembler { get { return null; } }

        public override IBuildInformation GetBuildInformationProvider()
        {
            return new AvrGcc8BuildInformation(PackageInfo.BasePath, Language.CPP);
        }

        public string GetToolVersion(string toolName)
        {
            string basePath = PackageInfo.BasePath;
            string toolVersion = string.Empty;
            // Recognises avr-gcc, avr-g++ and avr-ar given without an extension. For example,
            // "avr-g++" becomes "avr-g++.exe" and is queried under PackageInfo.BasePath. An
            // unknown name leaves the empty string.
            switch (toolName + ".exe")
            {
                case "avr-gcc.exe":
                    {
                        toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "avr-gcc.exe"));
                        break;
                    }
                case "avr-g++.exe":
                    {
                        toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "avr-g++.exe"));
                        break;
                    }
                case "avr-ar.exe":
                    {
                        toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "avr-ar.exe"));
                        break;
                    }
            }
            return toolVersion;
        }
    }
}
