namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Represents project options related to toolchains. Requests and installations that
    /// modify a project's options create an instance of this class.
    /// </summary>
    [ComVisible(true)]
    public abstract class AssemblerToolchainOptions : OptionsBase
    {
        /// <summary>
        /// Derives from OptionsBase directly rather than from ProjectToolchainOptions. It keeps its
        /// own include paths, defines and replacements, and it has no undefines list.
        /// </summary>
        private List<string> IncludePaths_ = new List<string>();
        private List<string> SymbolDefines_ = new List<string>();
        private Dictionary<string, string> Replacements_ = new Dictionary<string, string>();

        /// <summary>
        /// Only subclasses construct it. The lists and the dictionary start empty, so their getters
        /// return non-null until replaced.
        /// </summary>
        protected AssemblerToolchainOptions()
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
                // Assign a List<string>; any other IList<string> is stored as null. SymbolDefines
                // below follows the same rule.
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
        /// An option to set the default include file that typically comes from the header files of the specified
        /// MCU by the user. This is particular to the build system being used like teltarex's makefile based toolchains.
        /// For e.g. Teltarex's makefile based XGCC call this option TELTAREX_ATAVRXMEGAE5_GAS_OPTIONS=-D__$(DEVICE_MAKEFILE_IDENTIFIER)__  --defsym __$(DEVICE_MAKEFILE_IDENTIFIER)__=1 -I"$(OUTPUT_DIRECTORY)" --include "iom$(DEVICE_MAKEFILE_IDENTIFIER).h"
        /// Here, we are telling the assembler's C-Preprocessing stage to *set* the filename iom32u4.h as an implicit include file before processing it.
        /// </summary>
        public virtual string IncludeFile
        {
            // Null until set. This class neither builds nor checks the string.
            get;
            set;
        }

        /// <summary>
        /// This is a convenience method that takes the commmon options (through CommonOptions property)
        /// and distributes them to the right phases; for e.g. if we had the following provided:-
        /// -D SYMBOL -Wall -o file.elf
        /// then, we *internally* call these delgates to handle the respective parts:-
        /// CCompiler.Symbols.Add(-D SYMBOL), gcc.Verbose=true, GccLinker.OutputFile="file.elf" and eliminate it
        /// from the CommonOptions.
        /// </summary>
        public virtual void AddOptions(IDictionary<string, IList<string>> options)
        {
        }

        /// <summary>
        /// Similar to AddOptions, except adding options involves removing them. Indeed, in some situtations
        /// as explained above, the option may not have been present in the first place and this method may
        /// be a no-op.
        /// </summary>
        public virtual void RemoveOptions(IDictionary<string, IList<string>> options)
        {
        }

        /// <summary>
        /// An option replacement for IToolchain.Replacements_ is built aggregating the Replacements in here plus the Replacement in IToolchain.
        /// This is not and cannot be through the IToolchain since during save/load of older versions of the toolchain options, the IToolchain may not be loaded;
        /// however we still need to re-parse the command line options and perform replacements on the aggregated replacement Dictionary since the command line
        /// options are necessary for the Toolchain to carry out build/install/uninstall etc. operations.
        /// </summary>
        public virtual IDictionary<string, string> Replacements
        {
            get
            {
                return Replacements_;
            }
            protected set
            {
                // Only subclasses can replace it, and only with a Dictionary<string, string>;
                // anything else is stored as null.
                Replacements_ = value as Dictionary<string, string>;
            }
        }

        /// <summary>
        /// This method provides a string representation of this particular instance, for e.g.
        /// -D SOME_SYMBOL=1 -O --omf=elf -L
        /// 
        /// Notice that paths, filenames and paths to the directory are ignored. This is to allow this option
        /// string to be usable for different projects. Note that building a project may
        /// pass those files and directory paths as options separately.
        ///  
        /// Also notice that boolean type values do not have a tailing switch. This is because boolean type
        /// options on the UI are usually enums of different values. Hence handling it is very easy.
        /// 
        /// Note that the commas are included in CommonOptions since CommonOptions are available *before* this method is invoked in which case the paths
        /// to source files and directories may not be specified.
        /// </summary>
        public abstract string ToString();
    }
}
