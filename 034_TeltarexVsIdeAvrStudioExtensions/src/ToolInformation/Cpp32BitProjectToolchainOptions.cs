/*
 * Holds project-level toolchain options for a C++ project served by the 32-bit GCC helpers,
 * exposed to COM through an automatically generated dual interface. ToString serializes the whole
 * option set to XML with a C++ template provider. AddOptions and RemoveOptions apply one options
 * dictionary to every tool that keeps search lists. These are the include paths of the C compiler,
 * the C++ compiler, the preprocessing assembler and the assembler, plus the linker's library
 * search paths and library list.
 */
using ObvaFen.Extensibility.Toolchain;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation
{
    using Teltarex.VsIde.ObvaFen.Extensions.AVRGCC.ToolInformation;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Cpp32BitProjectToolchainOptions : AvrProjectToolchainOptions
    {
        /// <summary>
        /// The replacement map goes to the base constructor unchanged.
        /// </summary>
        public Cpp32BitProjectToolchainOptions(
            IDictionary<string, string> replacements)
            : base(replacements)
        {
        }

        /// <summary>
        /// Returns serialized XML rather than a short description, so anything that prints this
        /// object gets the full settings; a new template provider is built on every call.
        /// </summary>
        public override string ToString()
        {
            var templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.CPP);
            return AvrGcc32SerializeToolchainSettingsHelper.GetToolchainSettingsAsXml(this, Language.CPP, templateProvider);
        }

        /// <summary>
        /// Each list is replaced by the helper's returned value instead of being edited in place,
        /// so every property is reassigned; a tool left out of this sequence would keep its old
        /// paths.
        /// </summary>
        public override void AddOptions(IDictionary<string, IList<string>> options)
        {
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(CCompiler.IncludePaths, options);
            CppCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(CppCompiler.IncludePaths, options);
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(PreprocessingAssembler.IncludePaths, options);
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(Assembler.IncludePaths, options);
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.AddLibrarySearchPaths(Linker.LibrarySearchPaths, options);
            Linker.Libraries = AvrProjectToolchainOptionsHelper.AddLibraries(Linker.Libraries, options);
        }

        /// <summary>
        /// Covers the same six lists as AddOptions, so removing a set of options reaches every list
        /// that adding it touched.
        /// </summary>
        public override void RemoveOptions(IDictionary<string, IList<string>> options)
        {
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(CCompiler.IncludePaths, options);
            CppCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(CppCompiler.IncludePaths, options);
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(PreprocessingAssembler.IncludePaths, options);
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(Assembler.IncludePaths, options);
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.RemoveLibrarySearchPaths(Linker.LibrarySearchPaths, options);
            Linker.Libraries = AvrProjectToolchainOptionsHelper.RemoveLibraries(Linker.Libraries, options);
        }
    }
}
