/*
 * Builds the ToolInformation subclasses that describe each tool of a toolchain. The two generic
 * Create overloads do all the work: they instantiate the type, then fill in its path, display
 * name, input extensions and output extension. The overload with an extra argument also replaces
 * the output-file flag; the other keeps the default "-o". The typed wrappers pick one of these
 * overloads. The assembler, linker and archiver wrappers then set OutputFilePrefix, which the
 * generic code cannot reach. Every member is static, so the factory holds no state between calls.
 */
using System.Collections.Generic;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// This is a factory class that creates *Information objects.
    /// </summary>
    public abstract class ToolchainComponentFactory
    {
        /// <summary>
        /// The class is abstract and this constructor is protected internal, so no instance can be
        /// made directly. Since every other member is static, code in another assembly only needs a
        /// subclass to reach the protected internal factory methods.
        /// </summary>
        protected internal ToolchainComponentFactory()
        {
        }

        /// <summary>
        /// The new() constraint lets T be built through its parameterless constructor. FullPath is
        /// assigned first, and its setter also derives Name from the file name without its
        /// extension; for example, "bin/cc.exe" gives Name "cc". The extensions sequence is kept as
        /// the same reference, so later changes to the caller's collection show through.
        /// OutputFileCommandLineFlag keeps "-o" and ArgumentsFromFileCommandLineFlag keeps "@".
        /// </summary>
        protected internal static T Create<T>(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName) where T : ToolInformation, new()
        {
            T toolInformation = new T();
            toolInformation.FullPath = fullPathToTool;
            toolInformation.DisplayName = displayName;
            toolInformation.SupportedInputFileExtensions = supportedInputFileExtensions;
            toolInformation.SupportedOutputFileExtension = outputFileExtension;
            return toolInformation;
        }

        /// <summary>
        /// Same steps as the four-argument Create, then OutputFileCommandLineFlag is overwritten
        /// with the given value. A null or empty value replaces "-o" as it stands, because the
        /// setter does not check it.
        /// </summary>
        protected internal static T Create<T>(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFileCommandLineFlag) where T : ToolInformation, new()
        {
            T toolInformation = new T();
            toolInformation.FullPath = fullPathToTool;
            toolInformation.DisplayName = displayName;
            toolInformation.SupportedInputFileExtensions = supportedInputFileExtensions;
            toolInformation.SupportedOutputFileExtension = outputFileExtension;
            toolInformation.OutputFileCommandLineFlag = outputFileCommandLineFlag;
            return toolInformation;
        }

        /// <summary>
        /// Both this C wrapper and the C++ wrapper below use the four-argument Create, so the tool
        /// keeps the default "-o" output flag.
        /// </summary>
        protected internal static CCompilerToolInformation CreateCCompilerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName)
        {
            return Create<CCompilerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName);
        }

        protected internal static CppCompilerToolInformation CreateCppCompilerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName)
        {
            return Create<CppCompilerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName);
        }

        /// <summary>
        /// The prefix is set after Create returns, because Create only knows ToolInformation
        /// members and OutputFilePrefix is declared on the assembler type itself.
        /// </summary>
        protected internal static AssemblerToolInformation CreateAssemblerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFilePrefix)
        {
            AssemblerToolInformation assemblerInformation = Create<AssemblerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName);
            assemblerInformation.OutputFilePrefix = outputFilePrefix;
            return assemblerInformation;
        }

        /// <summary>
        /// This follows the same pattern as the assembler wrapper: create with the default "-o"
        /// flag, then store the output prefix.
        /// </summary>
        protected internal static LinkerToolInformation CreateLinkerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFilePrefix)
        {
            LinkerToolInformation linkerInformation = Create<LinkerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName);
            linkerInformation.OutputFilePrefix = outputFilePrefix;
            return linkerInformation;
        }

        /// <summary>
        /// The archiver is built like the linker and the assembler, so its OutputFilePrefix is set
        /// after the generic creation.
        /// </summary>
        protected internal static ArchiverToolInformation CreateArchiverInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFilePrefix)
        {
            ArchiverToolInformation achiverInformation = Create<ArchiverToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName);
            achiverInformation.OutputFilePrefix = outputFilePrefix;
            return achiverInformation;
        }

        /// <summary>
        /// There is no prefix step here, since PreprocessingAssemblerToolInformation declares no
        /// OutputFilePrefix.
        /// </summary>
        protected internal static PreprocessingAssemblerToolInformation CreatePreprocessingAssemblerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName)
        {
            return Create<PreprocessingAssemblerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName);
        }

        /// <summary>
        /// This overload differs from the four-argument C wrapper only by the trailing flag
        /// argument, so the argument count decides which Create runs.
        /// </summary>
        protected internal static CCompilerToolInformation CreateCCompilerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFileCommandLineFlag)
        {
            return Create<CCompilerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName, outputFileCommandLineFlag);
        }

        protected internal static CppCompilerToolInformation CreateCppCompilerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFileCommandLineFlag)
        {
            return Create<CppCompilerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName, outputFileCommandLineFlag);
        }

        /// <summary>
        /// The prefix comes before the flag, and both are strings, so swapping them still compiles
        /// but stores each value in the wrong property.
        /// </summary>
        protected internal static AssemblerToolInformation CreateAssemblerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFilePrefix, string outputFileCommandLineFlag)
        {
            AssemblerToolInformation assemblerInformation = Create<AssemblerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName, outputFileCommandLineFlag);
            assemblerInformation.OutputFilePrefix = outputFilePrefix;
            return assemblerInformation;
        }

        protected internal static LinkerToolInformation CreateLinkerInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFilePrefix, string outputFileCommandLineFlag)
        {
            LinkerToolInformation linkerInformation = Create<LinkerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName, outputFileCommandLineFlag);
            linkerInformation.OutputFilePrefix = outputFilePrefix;
            return linkerInformation;
        }

        protected internal static ArchiverToolInformation CreateArchiverInformation(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFilePrefix, string outputFileCommandLineFlag)
        {
            ArchiverToolInformation archiverInformation = Create<ArchiverToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName, outputFileCommandLineFlag);
            archiverInformation.OutputFilePrefix = outputFilePrefix;
            return archiverInformation;
        }

        /// <summary>
        /// This five-argument preprocessing-assembler form has a distinct method name rather than
        /// overloading CreatePreprocessingAssemblerInformation. Callers who want a custom output
        /// flag must call it by this name.
        /// </summary>
        protected internal static PreprocessingAssemblerToolInformation CreatePreprocessingAssemblerInformation2(string fullPathToTool, IEnumerable<string> supportedInputFileExtensions, string outputFileExtension, string displayName, string outputFileCommandLineFlag)
        {
            return Create<PreprocessingAssemblerToolInformation>(fullPathToTool, supportedInputFileExtensions, outputFileExtension, displayName, outputFileCommandLineFlag);
        }
    }
}
