/*
 * Writes default build options for the C++ flavour of the 32-bit AVR toolchain into a project's
 * Debug and Release configurations. Each override reads the stored ToolchainSettings string for
 * its configuration and parses it through a new Cpp32BitToolchain. It then overwrites options on
 * the C compiler, the C++ compiler and the linker, and saves the serialized result under the same
 * property and configuration. C compiler keys carry the avr32gcc prefix, while C++ compiler and
 * linker keys use avr32gcccpp. Options not named here keep their parsed values.
 */
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc32
{
    public class Cpp32BitUpdateToolchainFlags : UpdateToolchainFlags
    {
        /// <summary>
        /// Initializes a new instance of Cpp32BitUpdateToolchainFlags class.
        /// </summary>
        /// <param name="projectHandle">IProjectHandle instance.</param>
        public Cpp32BitUpdateToolchainFlags(IProjectHandle projectHandle)
            : base(projectHandle)
        {
        }

        protected override string ToolchainName
        {
            get
            {
                // Same identifier as the name in Cpp32BitToolchain.Info.
                return "com.Teltarex.AVRGCC32.CPP";
            }
        }

        /// <summary>
        /// Method to provide the default compiler properties in "Debug" configuration
        /// </summary>
        protected override void AddDefaultToolchainFlagsForDebug()
        {
            // Checked first, so a missing handle fails with this message before any property is
            // read.
            if (null == this.ProjectHandle)
            {
                throw new System.NullReferenceException("Project Handle is null");
            }
            // Get existing toolchain settings
            string onDiskToolchainSettings = this.ProjectHandle.GetProperty("ToolchainSettings", "Debug");

            // A new toolchain instance is created on each call and set up from the project handle
            // before it parses the stored settings.
            Cpp32BitToolchain avrGcc32CppToolchain = new Cpp32BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(avrGcc32CppToolchain, this.ProjectHandle);
            // Parsing goes through the C++ include-path override, so the result includes the C++
            // header directory.
            ProjectToolchainOptions toolchainSettings = avrGcc32CppToolchain.CreateProjectToolchainOptions(onDiskToolchainSettings, this.ProjectHandle.DeviceName);

            // Set the edited properties
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            // Each OtherProperties entry is set by its option key to a one-element list holding
            // "True".
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.UseAssemblerForPseudoInstructions"] = new List<string> { "True" };
            // The C compiler gets the same Debug defaults as in C32BitUpdateToolchainFlags: -O1,
            // -g3, all warnings and DEBUG.
            toolchainSettings.CCompiler.OptimizationLevel = "Optimize (-O1)";
            toolchainSettings.CCompiler.DebugLevel = "Maximum (-g3)";
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            // DEBUG is added to the C compiler's parsed defines.
            toolchainSettings.CCompiler.SymbolDefines.Add("DEBUG");

            // Linker keys use the avr32gcccpp prefix, unlike the avr32gcc linker keys of the C
            // flags class.
            toolchainSettings.Linker.OtherProperties["avr32gcccpp.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcccpp.linker.optimization.AllowDirectReferencesToDataSection"] = new List<string> { "True" };
            // Replaces any saved library list with libm alone.
            toolchainSettings.Linker.Libraries = new List<string> { "libm" };

            // The C++ compiler settings from here on mirror the C compiler's: -O1, -g3, DEBUG and
            // the same three flags under avr32gcccpp keys.
            toolchainSettings.CppCompiler.OptimizationLevel = "Optimize (-O1)";
            
            // Only the Debug pass sets assembler debug levels. The preprocessing assembler gets -g
            // passed through -Wa.
            toolchainSettings.Assembler.DebugLevel = "Default (-g)";
            toolchainSettings.PreprocessingAssembler.DebugLevel = "Default (-Wa,-g)";
            // DEBUG is added to the C++ compiler's own parsed defines as well.
            toolchainSettings.CppCompiler.SymbolDefines.Add("DEBUG");
            toolchainSettings.CppCompiler.OtherProperties["avr32gcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchainSettings.CppCompiler.OtherProperties["avr32gcccpp.compiler.optimization.UseAssemblerForPseudoInstructions"] = new List<string> { "True" };     
            toolchainSettings.CppCompiler.DebugLevel = "Maximum (-g3)";
            toolchainSettings.CppCompiler.OtherProperties["avr32gcccpp.compiler.warnings.AllWarnings"] = new List<string> { "True" };

            // The whole options object is serialized and written back under Debug; nothing is
            // saved if an earlier step throws.
            this.ProjectHandle.SetProperty("ToolchainSettings",
                                            toolchainSettings.ToString(), "Debug");
        }

        /// <summary>
        /// Method to provide the default compiler properties in "Release" configuration
        /// </summary>
        protected override void AddDefaultToolchainFlagsForRelease()
        {
            // Same guard as in the Debug method.
            if (null == this.ProjectHandle)
            {
                throw new System.NullReferenceException("Project Handle is null");
            }
            // Get existing toolchain settings
            string onDiskToolchainSettings = this.ProjectHandle.GetProperty("ToolchainSettings", "Release");

            // Same setup-then-parse sequence as Debug, but it reads the Release settings string.
            Cpp32BitToolchain avrGcc32CppToolchain = new Cpp32BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(avrGcc32CppToolchain, this.ProjectHandle);
            ProjectToolchainOptions toolchainSettings = avrGcc32CppToolchain.CreateProjectToolchainOptions(onDiskToolchainSettings, this.ProjectHandle.DeviceName);

            // Set the edited properties 
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            // Release optimizes for size and sets no debug level, so the parsed DebugLevel values
            // stay.
            toolchainSettings.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.UseAssemblerForPseudoInstructions"] = new List<string> { "True" };
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            // NDEBUG goes to the C compiler defines here, and is added separately to the C++
            // compiler below.
            toolchainSettings.CCompiler.SymbolDefines.Add("NDEBUG");

            // The C++ compiler receives the same Release set as the C compiler, under avr32gcccpp
            // keys.
            toolchainSettings.CppCompiler.OtherProperties["avr32gcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchainSettings.CppCompiler.OptimizationLevel = "Optimize for size (-Os)";
            toolchainSettings.CppCompiler.OtherProperties["avr32gcccpp.compiler.optimization.UseAssemblerForPseudoInstructions"] = new List<string> { "True" };  
            toolchainSettings.CppCompiler.OtherProperties["avr32gcccpp.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchainSettings.CppCompiler.SymbolDefines.Add("NDEBUG");
        
            // Same three linker flags as Debug, with the avr32gcccpp prefix.
            toolchainSettings.Linker.OtherProperties["avr32gcccpp.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcccpp.linker.optimization.PutReadOnlyDataInWritableDataSection"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcccpp.linker.optimization.AllowDirectReferencesToDataSection"] = new List<string> { "True" };
            // Replaces the Release library list with libm alone.
            toolchainSettings.Linker.Libraries = new List<string> { "libm" };

            // Unlike Debug, the assembler and preprocessing assembler debug levels are left as
            // parsed before saving.
            this.ProjectHandle.SetProperty("ToolchainSettings",
                                            toolchainSettings.ToString(), "Release");
        }
    }
}
