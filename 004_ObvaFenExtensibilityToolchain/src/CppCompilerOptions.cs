using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents C++ Compiler specific options. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public class CppCompilerOptions : CompilerOptions
    {
        /// <summary>
        /// Adds no options of its own; all come from CompilerOptions and OptionsBase.
        /// </summary>
        public CppCompilerOptions() : base() { }
    }
}
