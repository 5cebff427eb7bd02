namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents compiler information which includes the executable, supported input file extenstions
    /// and the output file extension.
    /// </summary>
    public abstract class CompilerToolInformation : ToolInformation
    {
    }
}
