namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents c++ compiler information which includes the executable, supported input file extenstions
    /// and the output file extension.
    /// </summary>
    public class CppCompilerToolInformation : CompilerToolInformation
    {
    }
}
