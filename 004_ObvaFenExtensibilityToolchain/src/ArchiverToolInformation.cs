namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// OutputFilePrefix has an internal setter, so only code in this assembly, such as
    /// ToolchainComponentFactory, can set it.
    /// </summary>
    public class ArchiverToolInformation : ToolInformation
    {
        /// <summary>
        /// Prefix given to create the file output name.
        /// </summary>
        public string OutputFilePrefix { get; internal set; }
    }
}
