/*
 * Writes default build options for the C flavour of the 32-bit AVR toolchain into a project's
 * Debug and Release configurations. Each override reads the stored ToolchainSettings string for
 * its configuration and parses it through a new C32BitToolchain. It then overwrites a fixed set of
 * compiler and linker options and stores the serialized result back under the same property and
 * configuration. Options not named here keep their parsed values. The project handle is handed to
 * the base UpdateToolchainFlags and read back through ProjectHandle.
 */
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc32
{
    public class C32BitUpdateToolchainFlags : UpdateToolchainFlags
    {
        /// <summary>
        /// Initializes a new instance of C32BitUpdateToolchainFlags class.
        /// </summary>
        /// <param name="projectHandle">IProjectHandle instance.</param>
        public C32BitUpdateToolchainFlags(IProjectHandle projectHandle)
            : base(projectHandle)
        {
        }

        protected override string ToolchainName
        {
            get
            {
                // Same identifier as the name in C32BitToolchain.Info.
                return "com.Teltarex.AVRGCC32.C";
            }
        }

        /// <summary>
        /// Method to provide the default compiler properties in "Debug" configuration
        /// </summary>
        protected override void AddDefaultToolchainFlagsForDebug()
        {
            // Checked before any use, so a missing handle fails with this message rather than at
            // the first property read.
            if (null == this.ProjectHandle)
            {
                throw new System.NullReferenceException("Project Handle is null");
            }
            // Get existing toolchain settings
            string onDiskToolchainSettings = this.ProjectHandle.GetProperty("ToolchainSettings", "Debug");

            // A separate toolchain instance is created on each call. SetFlavouredBasePath is
            // applied with the project handle before CreateProjectToolchainOptions, so the
            // instance is set up from the project before it parses anything.
            C32BitToolchain avrGcc32CToolchain = new C32BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(avrGcc32CToolchain, this.ProjectHandle);
            // Parses the stored string for the project's device. The result carries every option
            // saved before, and the lines below overwrite only some of them.
            ProjectToolchainOptions toolchainSettings = avrGcc32CToolchain.CreateProjectToolchainOptions(onDiskToolchainSettings, this.ProjectHandle.DeviceName);

            // Set the edited properties
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            // Each OtherProperties entry is set by its option key to a one-element list holding
            // "True".
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.UseAssemblerForPseudoInstructions"] = new List<string> { "True" };
            // Debug pairs -O1 with -g3. Release uses -Os instead and leaves DebugLevel as parsed.
            toolchainSettings.CCompiler.OptimizationLevel = "Optimize (-O1)";
            toolchainSettings.CCompiler.DebugLevel = "Maximum (-g3)";
            // DEBUG is added to the defines already parsed; Release adds NDEBUG instead.
            toolchainSettings.CCompiler.SymbolDefines.Add("DEBUG");
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };

            // Linker keys here use the avr32gcc prefix, while Cpp32BitUpdateToolchainFlags uses
            // avr32gcccpp for the same three options.
            toolchainSettings.Linker.OtherProperties["avr32gcc.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcc.linker.optimization.PutReadOnlyDataInWritableDataSection"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcc.linker.optimization.AllowDirectReferencesToDataSection"] = new List<string> { "True" };

            // Only the Debug pass sets assembler debug levels. The preprocessing assembler gets -g
            // passed through -Wa.
            toolchainSettings.Assembler.DebugLevel = "Default (-g)";
            toolchainSettings.PreprocessingAssembler.DebugLevel = "Default (-Wa,-g)";
            // Replaces the library list outright, so any libraries saved for Debug are dropped and
            // only libm remains.
            toolchainSettings.Linker.Libraries = new List<string> { "libm" };
            // The whole options object is serialized and written back; nothing is saved if an
            // earlier step throws.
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
            C32BitToolchain avrGcc32CToolchain = new C32BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(avrGcc32CToolchain, this.ProjectHandle);
            ProjectToolchainOptions toolchainSettings = avrGcc32CToolchain.CreateProjectToolchainOptions(onDiskToolchainSettings, this.ProjectHandle.DeviceName);

            // Set the edited properties
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            // Size optimization. No DebugLevel is set for Release, so the parsed value stays.
            toolchainSettings.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.optimization.UseAssemblerForPseudoInstructions"] = new List<string> { "True" };
            toolchainSettings.CCompiler.OtherProperties["avr32gcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            // NDEBUG is added to the parsed defines in place of the DEBUG used by the Debug pass.
            toolchainSettings.CCompiler.SymbolDefines.Add("NDEBUG");

            toolchainSettings.Linker.OtherProperties["avr32gcc.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcc.linker.optimization.PutReadOnlyDataInWritableDataSection"] = new List<string> { "True" };
            toolchainSettings.Linker.OtherProperties["avr32gcc.linker.optimization.AllowDirectReferencesToDataSection"] = new List<string> { "True" };
            // Replaces the Release library list with libm alone.
            toolchainSettings.Linker.Libraries = new List<string> { "libm" };

            // Unlike Debug, the assembler and preprocessing assembler debug levels are left as
            // parsed before the settings are saved.
            this.ProjectHandle.SetProperty("ToolchainSettings",
                                            toolchainSettings.ToString(), "Release");
        }
    }
}
