using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents project options related to toolchains. Requests and installations that
    /// modify a project's options create an instance of this class.
    /// </summary>
    [ComVisible(true)]
    public abstract class ProjectToolchainOptions
    {
        /// <summary>
        /// Options specific to the compiler. This is typically selected based on the language of
        /// the item *being* compiled.
        ///  
        /// Note that if you have a c++-specific and c-specific -D DEBUG option, both options would
        /// appear to the compiler; but in this situation the c++-specific option is prefered.
        /// </summary>
        private CCompilerOptions CCompiler_ = new CCompilerOptions();
        /// <summary>
        /// Each instance gets its own options objects. Two ProjectToolchainOptions never share a
        /// compiler, linker or assembler options object unless a setter assigns the same one to
        /// both.
        /// </summary>
        private CppCompilerOptions CppCompiler_ = new CppCompilerOptions();

        /// <summary>
        /// When linking is required, these options are used.
        /// </summary>
        private LinkerOptions Linker_ = new LinkerOptions();

        /// <summary>
        /// Options specific to assembling.
        /// </summary>
        private InlineAssemblerOptions Assembler_ = new InlineAssemblerOptions();

        /// <summary>
        /// Options specific to preprocessing an assembly file.
        /// </summary>
        private PreprocessingAssemblerOptions PreprocessingAssembler_ = new PreprocessingAssemblerOptions();

        /// <summary>
        /// Any files to archive to a .a, .lib, etc. files.
        /// </summary>
        private ArchiverOptions Archiver_ = new ArchiverOptions();

        /// <summary>
        /// These options apply to *all* phases of the toolchain that the particular toolchain supports.
        /// For *specific* options, use the properties above.
        /// Note that not all options may be applied in all languages.
        ///  
        /// Note that in terms of the compiler-specific options that are mentioned above, this property setter only
        /// applies CommonOptions to *all* compiler settings. If a compiler setting such as a -D DEBUG was already
        /// there in CppCompiler but not in CommonOptions and we wish to set CommonOptions by calling setter on this,
        /// then after call all the options will look like this:-
        /// CppCompiler.SymbolDefines = ... -D DEBUG ...
        /// CommonOptions = ... -D DEBUG ...
        /// If the user didn't specify anything in CommonOptions after the set operation, this would appear like:-
        /// CppCompiler.SymbolDefines = ... -D DEBUG ...
        /// CommonOptions = ... no -D DEBUG ...
        /// </summary>
        private Dictionary<string, List<string>> CommonOptions_ = new Dictionary<string,List<string>>();

        /// <summary>
        /// Replcements to apply to this toolchain.
        /// </summary>
        private Dictionary<string, string> Replacements_ = new Dictionary<string, string>();

        /// <summary>
        /// Only subclasses construct this. Every options object above already exists by the time
        /// the constructor body runs.
        /// </summary>
        protected ProjectToolchainOptions()
        {
        }

        /// <summary>
        /// The tool setters store whatever they get, null included. Code that reads CCompiler or
        /// the other tool options after a set should not assume a non-null value.
        /// </summary>
        public virtual CCompilerOptions CCompiler
        {
            get
            {
                return CCompiler_;
            }
            set
            {
                CCompiler_ = value;
            }
        }

        public virtual CppCompilerOptions CppCompiler
        {
            get
            {
                return CppCompiler_;
            }
            set
            {
                CppCompiler_ = value;
            }
        }
        public virtual LinkerOptions Linker
        {
            get
            {
                return Linker_;
            }
            set
            {
                Linker_ = value;
            }
        }

        public virtual InlineAssemblerOptions Assembler
        {
            get
            {
                return Assembler_;
            }

            set
            {
                this.Assembler_ = value;
            }
        }

        /// <summary>
        /// Holds PreprocessingAssemblerOptions, not InlineAssemblerOptions. The two assembler paths
        /// keep separate include paths, defines and undefines.
        /// </summary>
        public virtual PreprocessingAssemblerOptions PreprocessingAssembler
        {
            get
            {
                return this.PreprocessingAssembler_;
            }

            set
            {
                this.PreprocessingAssembler_ = value;
            }
        }

        public virtual ArchiverOptions Archiver
        {
            get
            {
                return Archiver_;
            }

            set
            {
                this.Archiver_ = value;
            }
        }

        /// <summary>
        /// The values are List&lt;string&gt;, while AddOptions and RemoveOptions take
        /// IList&lt;string&gt; values. This dictionary therefore cannot be passed to them directly.
        /// </summary>
        public virtual IDictionary<string, List<string>> CommonOptions
        {
            get
            {
                return CommonOptions_;
            }

            set
            {
                // Assign a Dictionary<string, List<string>>; any other IDictionary is stored as
                // null. The initial dictionary uses the default case-sensitive key comparer, so
                // "-D" and "-d" are separate entries.
                CommonOptions_ = value as Dictionary<string, List<string>>;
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
            // Only subclasses can replace the dictionary. A value that is not a Dictionary<string,
            // string> is stored as null.
            protected set
            {
                Replacements_ = value as Dictionary<string, string>;
            }
        }
    }
}
