using System.Collections.Generic;
using System.Runtime.InteropServices;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolInformation
{
    /// <summary>
    /// Same as the C options except that the C++ compiler include paths are also kept in step.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class CppProjectToolchainOptions : ProjectToolchainOptions
    {
        public CppProjectToolchainOptions(IDictionary<string, string> replacements)
        {
            Replacements = replacements;
        }
        /// <summary>
        /// Get all script paths and obj path under gcc-toochain
        /// </summary>
        /// <param name="options">All scripts paths and the well-known obj path</param>
        public override void AddOptions(IDictionary<string, IList<string>> options)
        {
            //Compiler
            CCompiler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(CCompiler.IncludePaths, options);
            // C and C++ compilers get the same include paths, so mixed-language sources see the
            // same headers.
            CppCompiler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(CppCompiler.IncludePaths, options);

            //Preprocessing Assembler  
            PreprocessingAssembler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(PreprocessingAssembler.IncludePaths, options);

            //Assembler
            Assembler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(Assembler.IncludePaths, options);

            //Linker blocks
            Linker.MiscellaneousSettings = ArmProjectToolchainOptionsHelper.AddLinkerScript(Linker.MiscellaneousSettings, options); //also adds dir of linker script to search path automatically

            // Runs after the linker script step so the script's folder also ends up in the search
            // paths.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.AddLinkerScriptPathToLibrarySearchPaths(Linker.LibrarySearchPaths, options); //fix leak: add extra linscript and path
            // Order is the same as in the C options, so both project kinds build the same list.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.AddLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Libraries are added last.
            Linker.Libraries = ArmProjectToolchainOptionsHelper.AddLibraries(Linker.Libraries, options);
            //Linker end    
        }

        /// <summary>
        /// Remove the path added because of the ASF header
        /// </summary>
        /// <param name="options">All scripts paths and the well-known obj path</param>
        public override void RemoveOptions(IDictionary<string, IList<string>> options)
        {
            //Compiler
            CCompiler.IncludePaths = ArmProjectToolchainOptionsHelper.RemoveIncludePaths(CCompiler.IncludePaths, options);
            // Removal mirrors the add side for both compilers; skipping one would leave stale
            // paths in that tool only.
            CppCompiler.IncludePaths = ArmProjectToolchainOptionsHelper.RemoveIncludePaths(CppCompiler.IncludePaths, options);

            //Preprocessing Assembler  
            PreprocessingAssembler.IncludePaths = ArmProjectToolchainOptionsHelper.RemoveIncludePaths(PreprocessingAssembler.IncludePaths, options);

            //Assembler
            Assembler.IncludePaths = ArmProjectToolchainOptionsHelper.RemoveIncludePaths(Assembler.IncludePaths, options);

            //Linker blocks
            Linker.MiscellaneousSettings = ArmProjectToolchainOptionsHelper.RemoveLinkerScript(Linker.MiscellaneousSettings, options); //also removed dir of linker script to search path automatically

            // Takes out the linker script folder that the add side put in.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.RemoveLinkerScriptPathFromLibrarySearchPaths(Linker.LibrarySearchPaths, options); //fix leak: remove extra linscript and path
            // Explicit library search paths are removed after that folder, matching the add order.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.RemoveLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Only the libraries named in the options are removed.
            Linker.Libraries = ArmProjectToolchainOptionsHelper.RemoveLibraries(Linker.Libraries, options);
            //Linker End
        }

        /// <summary>
        /// Return the array of toolchain settings and their values together with the optional template string in XML format
        /// </summary>
        /// <returns>The toolchain settings in XML format</returns>
        public override string ToString()
        {
            // The C++ template is paired with Language.Cpp; mixing the two would write the wrong
            // tool sections.
            CppToolchainOptionsXmlTemplateProvider xmlTemplateProvider
                = new CppToolchainOptionsXmlTemplateProvider();
            return ArmGccSerializeToolchainSettingsHelper.GetToolchainSettingsAsXml(this,
                           Language.CPP, xmlTemplateProvider);
        }
    }
}
