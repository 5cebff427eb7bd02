namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents C Compiler information which includes the executable, supported input file extenstions
    /// and the output file extension.
    /// </summary>
    public class CCompilerToolInformation : CompilerToolInformation
    {
    }
}
