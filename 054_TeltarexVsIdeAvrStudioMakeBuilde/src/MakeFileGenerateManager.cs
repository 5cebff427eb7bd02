using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    /// Abstract class exposing the Interface for generating Toolchain specific Makefile.
    /// </summary>
    public abstract class MakeFileGenerateManager
    {
        /// <summary>
        /// This Funtion is used to get the toolchain settings which are required for makefile generation. 
        /// </summary>
        /// <param name="toolchainSettings"> ProjectSettings string fetched from Personalization Engine </param>
        /// <param name="device"> Selected device </param>
        /// <returns>ProjectToolChainOptions</returns>
        public abstract ProjectToolchainOptions DeserializeToolchainSettings(string toolchainSettings, string device);

        /// <summary>
        /// This function is used to get Toolchain specific C Compiler options and tools pathes.
        /// </summary>
        /// <returns>CCompilerToolInformation</returns>
        public abstract CCompilerToolInformation GetCCompiler();

        /// <summary>
        /// This function is used to get Toolchain specific Cpp Compiler options and tools pathes.
        /// </summary>
        /// <returns>CppCompilerToolInformation</returns>
        public abstract CppCompilerToolInformation GetCppCompiler();

        /// <summary>
        /// This function is used to get Toolchain specific Linker options and tools pathes
        /// </summary>
        /// <returns>LinkerToolInformation</returns>
        public abstract LinkerToolInformation GetLinker();

        /// <summary>
        /// This function is used to get Toolchain specific Assembler options and tools pathes.
        /// </summary>
        /// <returns>AssemblerToolInformation</returns>
        public abstract AssemblerToolInformation GetAssemblerInfo();

        /// <summary>
        /// This function is used to get a Toolchain specific Preprocessing Assembler options and tools pathes.
        /// </summary>
        /// <returns>PreprocessingAssemblerToolInformation</returns>
        public abstract PreprocessingAssemblerToolInformation GetPreprocessingAssembler();

        /// <summary>
        /// This function is used to get Toolchain specific Archiver options and tools pathes.
        /// </summary>
        /// <returns>ArchiverToolInformation</returns>
        public abstract ArchiverToolInformation GetArchiver();

        /// <summary>
        /// This function is used to get Toolchain specific custom activities.
        /// </summary>
        /// <returns>CustomActivities</returns>
        public abstract IEnumerable<BuildActivity> GetCustomActivities(string toolchainSettings, string device);

        /// <summary>
        /// This function is used to get Toolchain specific shell.
        /// </summary>
        /// <returns>ToolPath string with name and path.</returns>
        public abstract string GetToolNameWithPath();

        /// <summary>
        /// This function is used to get CCompiler friendly name.
        /// </summary>
        /// <returns>Tool name string</returns>
        public abstract string GetCCompilerDisplayName();

        /// <summary>
        /// This function is used to get CppCompiler friendly name.
        /// </summary>
        /// <returns>Tool name string</returns>
        public abstract string GetCppCompilerDisplayName();

        /// <summary>
        /// This function is used to get Linker friendly name.
        /// </summary>
        /// <returns>Tool name string</returns>
        public abstract string GetLinkerDisplayName();

        /// <summary>
        /// This function is used to get Archiver friendly name.
        /// </summary>
        /// <returns>Tool name string</returns>
        public abstract string GetArchiverDisplayName();

        /// <summary>
        /// This function is used to get Assembler friendly name.
        /// </summary>
        /// <returns>Tool name string</returns>
        public abstract string GetAssemblerDisplayName();

        /// <summary>
        /// This function is used to get PreprocessingAssembler friendly name.
        /// </summary>
        /// <returns>Tool name string</returns>
        public abstract string GetPreprocessingAssemblerDisplayName();

        /// <summary>
        /// Gets the tool version
        /// </summary>
        /// <param name="toolName">The full path to tool</param>
        /// <returns>The tool version</returns>
        public abstract string GetVersion(string toolName);
    }
}
