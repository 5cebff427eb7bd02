using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents assembler(inline-assembler) specific options. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public class InlineAssemblerOptions : OptionsBase
    {
        /// <summary>
        /// All three lists start empty, so a fresh instance never returns null from their getters.
        /// </summary>
        private List<string> IncludePaths_ = new List<string>();
        private List<string> SymbolDefines_ = new List<string>();
        private List<string> SymbolUndefines_ = new List<string>();

        public InlineAssemblerOptions()
            : base()
        {
            
        }

        /// <summary>
        /// Option to specify include paths. The path is added with a command line flag
        /// to pass this option down to the toolchain.
        /// </summary>
        public virtual IList<string> IncludePaths
        {
            get
            {
                return IncludePaths_;
            }
            set
            {
                // Assign a List<string>. Any other IList<string>, such as an array, is stored as
                // null, and the getter then returns null. The two setters below follow the same
                // rule.
                IncludePaths_ = value as List<string>;
            }
        }

        /// <summary>
        /// Symbol defines for the assembler.
        /// 
        /// Symbols can either have switches or be a simple value.
        /// </summary>
        public virtual IList<string> SymbolDefines
        {
            get
            {
                return SymbolDefines_;
            }
            set
            {
                SymbolDefines_ = value as List<string>;
            }
        }

        /// <summary>
        /// Symbol undefines for the assembler.
        /// </summary>
        public virtual IList<string> SymbolUndefines
        {
            get
            {
                return SymbolUndefines_;
            }
            set
            {
                SymbolUndefines_ = value as List<string>;
            }
        }

        /// <summary>
        /// Option to supress warnings and display only errors.
        /// </summary>
        public virtual bool SupressWarnings
        {
            // Defaults to false. DebugLevel below stays null until it is set.
            get;
            set;
        }

        /// <summary>
        /// Debug level to use to specify what kind of debugging information is generated.
        /// </summary>
        public virtual string DebugLevel
        {
            get;
            set;
        }
    }
}
