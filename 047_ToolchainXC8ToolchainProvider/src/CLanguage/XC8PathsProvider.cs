/*
 * Builds the tool descriptions the host uses for compiling, linking, archiving and assembling, by
 * passing executable names to the owning toolchain's GetToolFullPath and handing the resulting
 * path, accepted input extensions, output extension and display name to the base factory's Create
 * methods. Each property builds a fresh description on every read, so a package swapped through
 * Setup on the toolchain is picked up on the next access. The compiler, linker and assembler all
 * point at the same driver executable; only the archiver uses its own.
 */
using ObvaFen.Extensibility.Toolchain;

namespace Toolchain.XC8ToolchainProvider.CLanguage
{
    internal class XC8PathsProvider : ToolchainComponentFactory
    {
        private readonly XC8CompilerToolchain _cCompilerToolchain;

        public XC8PathsProvider(XC8CompilerToolchain cCompilerToolchain)
        {
            _cCompilerToolchain = cCompilerToolchain;
        }

        /// <summary>
        /// C Compiler Tool Information
        /// </summary>
        internal CCompilerToolInformation CCompilerToolInformation
        {
            get
            {
                return CreateCCompilerInformation(_cCompilerToolchain.GetToolFullPath("xc8-cc.exe"),
                    new[] { ".c", ".C" }, ".o", "XC8 C Compiler");
            }
        }

        /// <summary>
        /// Storage Linker tool Information
        /// </summary>
        internal LinkerToolInformation LinkerToolInformation
        {
            get
            {
                // The linker takes the compiler and assembler output (.o) and produces the .elf
                // image that the navigation view later swaps extensions on.
                return CreateLinkerInformation(_cCompilerToolchain.GetToolFullPath("xc8-cc.exe"),
                    new[] { ".o" }, ".elf", " XC8 C Linker", string.Empty);
            }
        }


        /// <summary>
        /// Archiver Information
        /// </summary>
        internal ArchiverToolInformation ArchiverToolInformation
        {
            get
            {
                return CreateArchiverInformation(_cCompilerToolchain.GetToolFullPath("xc8-ar.exe"),
                    new[] { ".o" }, ".a", "XC8 C Archiver", "lib");
            }
        }

        /// <summary>
        /// Gets assembler tool information
        /// </summary>
        internal AssemblerToolInformation AssemblerToolInformation
        {
            get
            {
                // Lists upper-, lower- and mixed-case spellings of the assembler extensions so
                // sources are recognised under any of these spellings.
                return CreateAssemblerInformation(_cCompilerToolchain.GetToolFullPath("xc8-cc.exe"),
                    new[] { ".s", ".S", ".as", ".asm", ".AS", ".ASM", ".As", ".aS", ".Asm" }, ".o", "XC8 Assembler",
                    string.Empty);
            }
        }
    }
}
