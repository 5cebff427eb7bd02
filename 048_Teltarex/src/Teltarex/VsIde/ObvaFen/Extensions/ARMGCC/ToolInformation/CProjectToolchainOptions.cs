using System.Runtime.InteropServices;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
using System.Collections.Generic;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolInformation
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class CProjectToolchainOptions : ProjectToolchainOptions
    {
        /// <summary>
        /// Constructor to add project spcific properties
        /// </summary>
        /// <param name="replacements"></param>
        public CProjectToolchainOptions(IDictionary<string, string> replacements)
        {
            // Replacements are stored for the base class; how they are applied is up to the base
            // class.
            Replacements = replacements;
        }

        /// <summary>
        /// Get all script paths and obj path under gcc-toochain
        /// </summary>
        /// <param name="options">All scripts paths and the well-known obj path</param>
        public override void AddOptions(IDictionary<string, IList<string>> options)
        {
            //Add the normal properties.

            //Compiler
            CCompiler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(CCompiler.IncludePaths, options);

            //Preprocessing Assembler  
            PreprocessingAssembler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(PreprocessingAssembler.IncludePaths, options);

            //Assembler
            Assembler.IncludePaths = ArmProjectToolchainOptionsHelper.AddIncludePaths(Assembler.IncludePaths, options);

            //Linker blocks
            Linker.MiscellaneousSettings = ArmProjectToolchainOptionsHelper.AddLinkerScript(Linker.MiscellaneousSettings, options); //also adds dir of linker script to search path automatically

            // Runs after the linker script step, so the script's folder is put into the search
            // paths as well.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.AddLinkerScriptPathToLibrarySearchPaths(Linker.LibrarySearchPaths, options); //fix leak: add extra linscript and path
            // Library search paths are added after the linker script folder, which fixes their
            // order in the list.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.AddLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Libraries are handled last and separately from the search paths.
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

            //Preprocessing Assembler  
            PreprocessingAssembler.IncludePaths = ArmProjectToolchainOptionsHelper.RemoveIncludePaths(PreprocessingAssembler.IncludePaths, options);

            //Assembler
            Assembler.IncludePaths = ArmProjectToolchainOptionsHelper.RemoveIncludePaths(Assembler.IncludePaths, options);

            //Linker blocks
            Linker.MiscellaneousSettings = ArmProjectToolchainOptionsHelper.RemoveLinkerScript(Linker.MiscellaneousSettings, options);  //also removed dir of linker script to search path automatically

            // Mirrors the add side, so the linker script folder added there is removed again.
            Linker.LibrarySearchPaths = ArmProjectToolchainOptionsHelper.RemoveLinkerScriptPathFromLibrarySearchPaths(Linker.LibrarySearchPaths, options); //fix leak: remove extra linscript and path
            // Explicit library search paths are removed after the linker script folder, matching
            // the add order.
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
            // The C template is paired with Language.C here; the C++ options use their own
            // template.
            CToolchainOptionsXmlTemplateProvider xmlTemplateProvider
                = new CToolchainOptionsXmlTemplateProvider();
            return ArmGccSerializeToolchainSettingsHelper.GetToolchainSettingsAsXml(this,
                           Language.C, xmlTemplateProvider);
        }
    }
}
