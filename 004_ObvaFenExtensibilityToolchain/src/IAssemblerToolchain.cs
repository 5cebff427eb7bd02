namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// An assembler-only toolchain exposes a single tool. Its options type derives from OptionsBase
    /// rather than ProjectToolchainOptions, so it has no compiler or linker options.
    /// </summary>
    public interface IAssemblerToolchain : IToolchain
    {
        AssemblerToolInformation Assembler { get; }

        /// <summary>
        /// This method allows Studio to request options for the entire toolchain.
        /// The toolchain could combine all options *common* and *specific* across
        /// compilers, linkers and assemblers before returning here or return only
        /// the options that are *common* across tools. Each tool called there will
        /// not try to double-remove options already processed.
        ///
        /// @param toolchainOptions The string from the project with information about
        /// what options to apply for the toolchain. When a project first gets created,
        /// the value of this string is an empty string, thus giving the implementing
        /// toolchain the chance to fill defaults.
        /// @param deviceName Name of the device that the toolchain is building to.
        /// </summary>
        AssemblerToolchainOptions CreateAssemblerToolchainOptions(string toolchainOptions, string deviceName);
    }
}
