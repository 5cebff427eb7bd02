/*
 * Builds tool descriptions for the ARM GNU C++ toolchain. Each property asks the wrapped
 * CppCompilerToolchain for the full path of one arm-none-eabi executable. It passes that path, the
 * input extensions, the output extension and a display name to the matching
 * ToolchainComponentFactory creator. No state is kept besides the toolchain, so every read
 * resolves the path again and builds a new description.
 */
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp;

namespace ObvaFen.Extension
{
    class CPPPathsProvider: ToolchainComponentFactory
    {
        /// <summary>
        /// Resolves tool file names to full paths for every property below; it is set only by the
        /// constructor.
        /// </summary>
        private readonly CppCompilerToolchain _cppCompilerToolchain;

        /// <summary>
        /// constructor for the helper ToolchainComponentFactory class providing file paths for various commands
        /// </summary>
        /// <param name="cppCompilerToolchain"></param>
        public CPPPathsProvider(CppCompilerToolchain cppCompilerToolchain)
        {
            _cppCompilerToolchain = cppCompilerToolchain;
        }

        internal CCompilerToolInformation CCompilerToolInformation
        {
            get
            {
                var CCpompilerFilePath = _cppCompilerToolchain.GetToolFullPath("arm-none-eabi-gcc.exe");
                return ToolchainComponentFactory.CreateCCompilerInformation(CCpompilerFilePath, new[] { ".c", ".C" }, ".o", "ARM/GNU C Compiler");
            }
        }

        internal CppCompilerToolInformation CppCompilerToolInformation
        {
            get
            {
                var cppcompilerFilePath = _cppCompilerToolchain.GetToolFullPath("arm-none-eabi-g++.exe");
                // The C++ compiler's list also contains ".c", which the C compiler's list above
                // contains as well.
                return ToolchainComponentFactory.CreateCppCompilerInformation(cppcompilerFilePath, new[] { ".c", ".CPP", ".cpp", ".cc", ".cxx", ".c++" , ".cp"}, ".o", "ARM/GNU C++ Compiler");
            }
        }

        internal LinkerToolInformation LinkerToolInformation
        {
            get
            {
                // Linking goes through g++ rather than a separate linker executable, turning ".o"
                // objects into an ".elf" image; the last argument is left empty.
                var linkerFilePath = _cppCompilerToolchain.GetToolFullPath("arm-none-eabi-g++.exe");
                return ToolchainComponentFactory.CreateLinkerInformation(linkerFilePath, new[] { ".o" }, ".elf", "ARM/GNU Linker", string.Empty);
            }
        }

        internal ArchiverToolInformation ArchiverToolInformation
        {
            get
            {
                var archiverFilePath = _cppCompilerToolchain.GetToolFullPath("arm-none-eabi-ar.exe");
                // Collects ".o" objects into ".a" archives; "lib" is passed as the final argument.
                return ToolchainComponentFactory.CreateArchiverInformation(archiverFilePath, new[] { ".o" }, ".a", "ARM/GNU Archiver", "lib");
            }
        }

        internal AssemblerToolInformation AssemblerToolInformation
        {
            get
            {
                var assemblerFilePath = _cppCompilerToolchain.GetToolFullPath("arm-none-eabi-as.exe");
                // Only lowercase ".s" goes to the plain assembler, and its output extension is
                // left empty.
                return ToolchainComponentFactory.CreateAssemblerInformation(assemblerFilePath, new[] { ".s" }, string.Empty, "ARM/GNU Assembler", string.Empty);
            }
        }

        internal PreprocessingAssemblerToolInformation PreprocessingAssemblerToolInformation
        {
            get
            {
                // Uppercase ".S" and the other listed extensions go to gcc instead of as, so the
                // case of an assembly file's extension decides which tool handles it.
                var assemblerFilePath = _cppCompilerToolchain.GetToolFullPath("arm-none-eabi-gcc.exe");
                return ToolchainComponentFactory.CreatePreprocessingAssemblerInformation(assemblerFilePath, new[] { ".S", ".x", ".X", ".sx" }, string.Empty, "ARM/GNU Preprocessing Assembler");
            }
        }
    }
}
