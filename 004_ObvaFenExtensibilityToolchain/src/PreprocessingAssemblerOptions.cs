using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents preprocessor-assembler (C preprocessor integrated assembler) specific options. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public class PreprocessingAssemblerOptions : OptionsBase
    {
        /// <summary>
        /// The lists start empty, so the getters return non-null until a setter replaces them.
        /// </summary>
        private List<string> IncludePaths_ = new List<string>();
        private List<string> SymbolDefines_ = new List<string>();
        private List<string> SymbolUndefines_ = new List<string>();

        public PreprocessingAssemblerOptions() : base()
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
                // Assign a List<string>; any other IList<string> is stored as null. The same rule
                // holds for the two setters below.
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
        /// 
        /// Symbols can be undefined and are postfixed with a dash.
        /// For e.g. AVR_ASM_COMMANDLINE=avr32-asm -msilent -U AVR32_ASM_OPTION_MSILENT-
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
        /// 
        /// E.g.
        /// AVR_ASM_COMMANDLINE=avr32-asm -msilent -U AVR32_ASM_OPTION_MSILENT-
        ///                               -------------------------------------
        /// </summary>
        public virtual string SupressWarnings
        {
            // This is a string, unlike the bool of the same name in InlineAssemblerOptions. Code
            // that treats SupressWarnings as a flag cannot serve both types.
            get;
            set;
        }

        /// <summary>
        /// Debug level to use to specify what kind of debugging information is generated.
        /// 
        /// E.g.
        /// AVR_ASM_COMMANDLINE=avr32-asm -g3 -U AVR32_ASM_OPTION_DEBUG-
        ///                               ---            
        /// </summary>
        public virtual string DebugLevel
        {
            // Null until set; this class supplies no default.
            get;
            set;
        }
    }
}
