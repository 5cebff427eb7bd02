/*
 * Builds tool descriptions for the ARM GNU C toolchain in the same way as the C++ provider, but
 * resolves paths through a CCompilerToolchain and offers no C++ compiler entry. Each property
 * looks up one arm-none-eabi executable by file name. It hands that path, the accepted input
 * extensions, the output extension and the display name to a ToolchainComponentFactory creator,
 * building a fresh description on every read.
 */
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;

namespace ObvaFen.Extension
{
    class CPathsProvider: ToolchainComponentFactory
    {
        /// <summary>
        /// Set once by the constructor and used by every property to turn an executable name into a
        /// full path.
        /// </summary>
        private readonly CCompilerToolchain _cCompilerToolchain;

        /// <summary>
        /// constructor for the helper ToolchainComponentFactory class providing file paths for various commands
        /// </summary>
        /// <param name="cCompilerToolchain"></param>
        public CPathsProvider(CCompilerToolchain cCompilerToolchain)
        {
            _cCompilerToolchain = cCompilerToolchain;
        }

        internal CCompilerToolInformation CCompilerToolInformation
        {
            get
            {
                var compilerFilePath = _cCompilerToolchain.GetToolFullPath("arm-none-eabi-gcc.exe");
                return ToolchainComponentFactory.CreateCCompilerInformation(compilerFilePath, new[] { ".c", ".C" }, ".o", "ARM/GNU C Compiler");
            }
        }

        internal LinkerToolInformation LinkerToolInformation
        {
            get
            {
                // The C toolchain links with gcc, whereas the C++ provider links with g++.
                var linkerFilePath = _cCompilerToolchain.GetToolFullPath("arm-none-eabi-gcc.exe");
                return ToolchainComponentFactory.CreateLinkerInformation(linkerFilePath, new[] { ".o" }, ".elf", "ARM/GNU Linker", string.Empty);
            }
        }

        internal ArchiverToolInformation ArchiverToolInformation
        {
            get
            {
                var archiverFilePath = _cCompilerToolchain.GetToolFullPath("arm-none-eabi-ar.exe");
                return ToolchainComponentFactory.CreateArchiverInformation(archiverFilePath, new[] { ".o" }, ".a", "ARM/GNU Archiver", "lib");
            }
        }

        internal AssemblerToolInformation AssemblerToolInformation
        {
            get
            {
                // Lowercase ".s" files are assembled directly by as, with an empty output
                // extension.
                var assemblerFilePath = _cCompilerToolchain.GetToolFullPath("arm-none-eabi-as.exe");
                return ToolchainComponentFactory.CreateAssemblerInformation(assemblerFilePath, new[] { ".s" }, string.Empty, "ARM/GNU Assembler", string.Empty);
            }
        }

        internal PreprocessingAssemblerToolInformation PreprocessingAssemblerToolInformation
        {
            get
            {
                var assemblerFilePath = _cCompilerToolchain.GetToolFullPath("arm-none-eabi-gcc.exe");
                // Uppercase ".S" and ".sx" are routed to gcc; ".x" and ".X", which the C++
                // provider lists, are absent here.
                return ToolchainComponentFactory.CreatePreprocessingAssemblerInformation(assemblerFilePath, new[] { ".S", ".sx" }, string.Empty, "ARM/GNU Preprocessing Assembler");
            }
        }
    }
}
