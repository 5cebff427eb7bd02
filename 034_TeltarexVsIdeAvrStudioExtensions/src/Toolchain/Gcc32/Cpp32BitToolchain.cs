/*
 * Describes the 32-bit AVR C++ toolchain to the host: its identity, and for each build stage the
 * executable, input extensions, output extension and display name. C++ sources go to avr32-g++.exe
 * and plain C sources to avr32-gcc.exe, while linking and preprocessed assembly also use
 * avr32-g++.exe. CreateProjectToolchainOptions parses stored settings with the C++ options
 * template. It adds include paths that extend the base defaults with a C++ header directory found
 * by walking up from PackageInfo.BasePath. Every property builds a new object on each read, and
 * Cpp32BitUpdateToolchainFlags builds on CreateProjectToolchainOptions.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc32
{
    public class Cpp32BitToolchain : Common32BitToolchainBase, ICppCompilerToolchain
    {
        public override ToolchainInfo Info
        {
            get
            {
                // The name is the same string Cpp32BitUpdateToolchainFlags returns as
                // ToolchainName. The version is looked up on every read.
                return new ToolchainInfo(
                    name: "com.Teltarex.AVRGCC32.CPP",
                    version: GetVersion(GetToolFullPath("avr32-g++.exe")),
                    platform: Platforms.AVR32,
                    language: Language.CPP,
                    displayName: "Teltarex AVR 32-bit (CPP language)",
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
                // Unlike the C toolchain, linking is driven by avr32-g++.exe: .o files go in and
                // an .elf comes out.
                return ToolchainComponentFactory.CreateLinkerInformation(
                    GetToolFullPath("avr32-g++.exe"),
                    new string[] { ".o" },
                    ".elf",
                    "AVR32/GNU Linker",
                    string.Empty);
            }
        }

        public ArchiverToolInformation Archiver
        {
            get
            {
                // Same archiver settings as in C32BitToolchain.
                return ToolchainComponentFactory.CreateArchiverInformation(
                    GetToolFullPath("avr32-ar.exe"),
                    new string[] { ".o" },
                    ".a",
                    "AVR32/GNU Archiver",
                    "lib");
            }
        }

        public AssemblerToolInformation Assembler
        {
            get
            {
                // Takes lowercase .s only; uppercase .S is listed under PreprocessingAssembler.
                return ToolchainComponentFactory.CreateAssemblerInformation(
                    GetToolFullPath("avr32-as.exe"),
                    new string[] { ".s" },
                    string.Empty,
                    "AVR32/GNU Assembler",
                    string.Empty);
            }
        }

        public PreprocessingAssemblerToolInformation PreprocessingAssembler
        {
            get
            {
                // Preprocessed assembly (.S, .x, .X, .sx) runs through avr32-g++.exe here, not
                // avr32-gcc.exe.
                return ToolchainComponentFactory.CreatePreprocessingAssemblerInformation(
                    GetToolFullPath("avr32-g++.exe"),
                    new string[] { ".S", ".x", ".X", ".sx" },
                    string.Empty,
                    "AVR32/GNU Preprocessing Assembler");
            }
        }

        public override IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
        {
            // Uses the C++ template with the same flags as CreateProjectToolchainOptions.
            return new ToolchainOptionsControlProvider
            {
                TemplateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.CPP),
                HelpF1Keyword = Resources.HelpF1Keyword
            };
        }


        public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
        {
            AvrGccToolchainOptionsXmlTemplateProvider templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.CPP);

            // Calls the override below, so the parsed settings include the extra C++ header
            // directory.
            return AvrGcc32BitDeserializeToolchainSettingsHelper.GetAsToolchainSettings(toolchainSettings, deviceName, this.Info.Language, templateProvider, this, GetDefaultIncludePaths(deviceName));
        }

        internal override IList<string> GetDefaultIncludePaths(string deviceName)
        {
            // Starts from the inherited list and appends at most one entry to it.
            IList<string> defaultIncludePaths = base.GetDefaultIncludePaths(deviceName);

            string path = PackageInfo.BasePath;
            // Slashes are normalised to backslashes and a trailing separator is stripped, so
            // GetDirectoryName yields the parent folder. For example, "C:/tc/bin/" becomes
            // "C:\tc\bin", whose parent is "C:\tc". Without the strip, "C:\tc\bin\" would give
            // "C:\tc\bin" itself.
            path = path.Replace("/", "\\");
            if (path.EndsWith("\\"))
                path = path.Remove(path.Length - 1, 1);
            string path2 = Path.GetDirectoryName(path);
            // GetDirectoryName returns null for a root path; in that case no C++ path is added.
            if (path2 != null)
            {
                // For example, "C:\tc" becomes "C:\tc\lib\gcc\avr32".
                path2 = Path.Combine(path2, "lib", "gcc", CompilerEquivalentPath);
                string shortestPath = string.Empty; ;
                try
                {
                    // Takes the first subdirectory the enumeration yields, in an order left to the
                    // file system, or empty if there is none.
                    shortestPath = Directory.EnumerateDirectories(path2).FirstOrDefault() ?? string.Empty;
                }
                catch (DirectoryNotFoundException)
                {
                    // Only a missing directory is caught here; other file-system or access errors
                    // propagate to the caller.
                    shortestPath = string.Empty;
                }
                // With a found subdirectory D this adds "D\include\c++". When none was found,
                // Path.Combine yields the relative path "include\c++".
                defaultIncludePaths.Add(Path.Combine(shortestPath, @"include\c++"));
            }

            return defaultIncludePaths;
        }

        public CppCompilerToolInformation CppCompiler
        {
            get
            {
                // The C++ compiler also accepts .c, so .c appears in both compiler lists of this
                // class.
                return ToolchainComponentFactory.CreateCppCompilerInformation(
                    GetToolFullPath("avr32-g++.exe"),
                    new string[] { ".c", ".cpp", ".CPP", ".cc", ".cxx", ".c++", ".cp" },
                    ".o",
                    "AVR32/GNU C++ Compiler");
            }
        }

        public CCompilerToolInformation CCompiler
        {
            get
            {
                // Plain C sources (.c, .C) are compiled to .o by avr32-gcc.exe.
                return ToolchainComponentFactory.CreateCCompilerInformation(
                    GetToolFullPath("avr32-gcc.exe"),
                    new string[] { ".c", ".C" },
                    ".o",
                    "AVR32/GNU C++ Compiler");
            }
        }

        public string GetToolVersion(string toolName)
        {            
            // Versions are read from PackageInfo.BasePath joined with the exe name, not from
            // GetToolFullPath.
            string toolDirectory = PackageInfo.BasePath;
            string result = string.Empty;
            // ".exe" is appended to the bare name, so "avr32-g++" matches but "avr32-g++.exe" does
            // not. Unmatched names, and null (which becomes ".exe"), return string.Empty. Unlike
            // in the C toolchain, avr32-g++ is recognised here.
            switch (toolName + ".exe")
            {
                case "avr32-gcc.exe":
                    result = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(toolDirectory, "avr32-gcc.exe"));
                    break;
                case "avr32-g++.exe":
                    result = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(toolDirectory, "avr32-g++.exe"));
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
