namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents assembler information which includes the executable, supported input file extenstions
    /// and the output file extension.
    /// </summary>
    public class PreprocessingAssemblerToolInformation : ToolInformation
    {
    }
}
