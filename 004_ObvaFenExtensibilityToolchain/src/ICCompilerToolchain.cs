namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// This interface provides information/detail of the C Compiler toolchain
    /// installed/referenced from Teltarex Studio.
    /// </summary>
    public interface ICCompilerToolchain : IToolchain
    {
        /// <summary> Gets a information of the C Compiler tool. </summary>
        CCompilerToolInformation Compiler { get; }

        /// <summary> Gets a information of the linker. </summary>
        LinkerToolInformation Linker { get; }

        /// <summary> Gets a information of the assembler. </summary>
        AssemblerToolInformation Assembler { get; }

        /// <summary> Gets a information of the assembler-preprocessor. </summary>
        PreprocessingAssemblerToolInformation PreprocessingAssembler { get; }

        /// <summary> Gets a information of the archiver (librarian) tool. </summary>
        ArchiverToolInformation Archiver { get; }

        /// <summary>
        /// This method allows Studio to request options for the entire toolchain.
        /// The toolchain could combine all options *common* and *specific* across
        /// compilers, linkers and assemblers before returning here or return only
        /// the options that are *common* across tools. Each tool called there will
        /// not try to double-remove options already processed.
        ///
        /// @param toolchainSettings The string from the project with information about
        /// what options to apply for the toolchain. When a project first gets created,
        /// the value of this string is an empty string, thus giving the implementing
        /// toolchain the chance to fill defaults.
        /// @param deviceName Name of the device that the toolchain is building to.
        /// </summary>
        ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName);
    }

    /// <summary>
    /// This interface provides information/detail of the C++ Compiler toolchain.
    /// It differs from ICCompiler in the sense that a toolchain may support C
    /// but no C++. For those toolchains, only ICCompileToolchain is returned.
    /// </summary>
    public interface ICppCompilerToolchain : IToolchain
    {
        /// <summary> Gets a information of the C++ Compiler tool. </summary>
        CppCompilerToolInformation CppCompiler { get; }

        /// <summary> Gets a information of the C Compiler tool. </summary>
        CCompilerToolInformation CCompiler { get; }

        /// <summary> Gets a information of the linker. </summary>
        LinkerToolInformation Linker { get; }

        /// <summary> Gets a information of the assembler. </summary>
        AssemblerToolInformation Assembler { get; }

        /// <summary> Gets a information of the assembler-preprocessor. </summary>
        PreprocessingAssemblerToolInformation PreprocessingAssembler { get; }

        /// <summary> Gets a information of the archiver (librarian) tool. </summary>
        ArchiverToolInformation Archiver { get; }

        /// <summary>
        /// This method allows Studio to request options for the entire toolchain.
        /// The toolchain could combine all options *common* and *specific* across
        /// compilers, linkers and assemblers before returning here or return only
        /// the options that are *common* across tools. Each tool called there will
        /// not try to double-remove options already processed.
        ///
        /// @param toolchainSettings The string from the project with information about
        /// what options to apply for the toolchain. When a project first gets created,
        /// the value of this string is an empty string, thus giving the implementing
        /// toolchain the chance to fill defaults.
        /// @param deviceName Name of the device that the toolchain is building to.
        /// </summary>
        ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName);
    }
}
