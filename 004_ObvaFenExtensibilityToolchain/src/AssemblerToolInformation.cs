namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents assembler information which includes the executable, supported input file extenstions
    /// and the output file extension.
    /// </summary>
    public class AssemblerToolInformation : ToolInformation
    {
        /// <summary>
        /// Prefix given to create the file output name.
        /// </summary>
        public string OutputFilePrefix { get; internal set; }
    }
}
