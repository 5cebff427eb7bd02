using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents *common* Compiler specific options. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public abstract class CompilerOptions : OptionsBase
    {
        /// <summary>
        /// Fills the four lists so a new instance never has null collections. The string options
        /// start null and the flags start false.
        /// </summary>
        protected CompilerOptions()
            : base()
        {
            this.IncludePaths = new List<string>();
            this.DefaultIncludePaths = new List<string>();
            this.SymbolDefines = new List<string>();
            this.SymbolUndefines = new List<string>();
        }

        /// <summary>
        /// Option to specify include paths. The path is added with a command line flag
        /// to pass this option down to the toolchain.
        /// </summary>
        public IList<string> IncludePaths
        {
            // Unlike the assembler option classes, these setters keep any IList<string>. That
            // includes null, or a fixed-size array whose Add throws NotSupportedException.
            get;
            set;
        }

        /// <summary>
        /// Option to specify include paths. The path is added with a command line flag
        /// to pass this option down to the toolchain. The paths in this option are default
        /// locations to look for files.
        /// </summary>
        public IList<string> DefaultIncludePaths
        {
            get;
            set;
        }

        /// <summary>
        /// Symbol defines for the compiler.
        /// Symbols can either have switches or be a simple value.
        /// Example: DEBUG or ATTINY828=1
        /// </summary>
        public IList<string> SymbolDefines
        {
            // Entries are plain strings. This class adds no switch and does not check for
            // duplicates.
            get;
            set;
        }

        /// <summary>
        /// Symbol undefines for the compiler.
        /// Symbols can either have switches or be a simple value.
        /// Example: DEBUG or ATTINY828=1
        /// </summary>
        public IList<string> SymbolUndefines
        {
            get;
            set;
        }

        /// <summary>
        /// Optimization level to use while compiling the files.
        /// </summary>
        public string OptimizationLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Debug level to use to specify what kind of debugging information is generated.
        /// </summary>
        public string DebugLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Option to set warnings as errors. If these are set, all warnings will be considered
        /// an error and cause a build failure.
        /// </summary>
        public bool WarningsAsErrors
        {
            get;
            set;
        }

        /// <summary>
        /// Option to enable extra information from the compiler to be displayed.
        /// 
        /// For e.g. avratomelavr8elf-gcc &lt;filename&gt;.c -v
        /// Toolchain and toolchain version.
        /// Target and target architecture.
        /// Other information related to compilation.
        /// </summary>
        public bool Verbose
        {
            get;
            set;
        }
    }
}
