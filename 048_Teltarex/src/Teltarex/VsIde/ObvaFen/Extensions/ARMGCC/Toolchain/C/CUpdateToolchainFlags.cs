/*
 * Rewrites the stored "ToolchainSettings" property of a C project's Debug and Release
 * configurations with default build flags. Each override reads that configuration's settings
 * string, builds a CCompilerToolchain for the project, and turns the string into a
 * ProjectToolchainOptions object through CreateProjectToolchainOptions. It then overrides
 * optimization, debug, define, warning and garbage-collection options, makes sure libm is linked,
 * and writes the result back to the same configuration with ToString.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc.Compiler;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C
{
    public class CUpdateToolchainFlags : UpdateToolchainFlags
    {
        public CUpdateToolchainFlags(IProjectHandle projectHandle)
            : base(projectHandle)
        {
        }
        /// <summary>
        /// Debug defaults: -O1 with maximum debug info (-g3), a DEBUG define, debug info for both
        /// assemblers, all warnings, and function and section garbage collection.
        /// </summary>
        protected override void AddDefaultToolChainFlagsForDebug()
        {
            // Every later step reads the project handle, so a missing handle stops the method
            // before any setting is read or written.
            if (ProjectHandle == null)
            {
                throw new NullReferenceException("Project Handle is null");
            }

            string toolchainSettings = ProjectHandle.GetProperty("ToolchainSettings", "Debug");
            CCompilerToolchain compilertoolchain = new CCompilerToolchain();
            // Runs before CreateProjectToolchainOptions, because that call computes default
            // include paths from the toolchain's package base path.
            ToolchainUtilityHelper.SetFlavouredBasePath(compilertoolchain, ProjectHandle);
            // The device name is passed along so the deserialized options match the project's
            // target device.
            ProjectToolchainOptions toolchain = compilertoolchain.CreateProjectToolchainOptions(toolchainSettings,ProjectHandle.DeviceName);
            toolchain.CCompiler.OptimizationLevel = "Optimize (-O1)";
            toolchain.CCompiler.DebugLevel = "Maximum (-g3)";
            toolchain.CCompiler.SymbolDefines.Add("DEBUG");
            
            toolchain.Assembler.DebugLevel = "Default (-g)";
            toolchain.PreprocessingAssembler.DebugLevel = "Default (-Wa,-g)";
            // Assigning through the indexer replaces any value already stored under the key, so
            // the option ends up as the single value "True".
            toolchain.CCompiler.OtherProperties["armgcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchain.CCompiler.OtherProperties["armgcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchain.Linker.OtherProperties["armgcc.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            // When libm is already present the library list is kept as it is; a missing list is
            // created with just libm.
            if (toolchain.Linker.Libraries != null && !toolchain.Linker.Libraries.Contains("libm"))
                toolchain.Linker.Libraries.Add("libm");
            else if (toolchain.Linker.Libraries == null)
                toolchain.Linker.Libraries = new List<string> { "libm" };

            // The settings string is written back only to the Debug configuration it was read
            // from.
            ProjectHandle.SetProperty("ToolchainSettings", toolchain.ToString(), "Debug");
        }

        /// <summary>
        /// Release differs from Debug: -Os instead of -O1, NDEBUG instead of DEBUG, and no
        /// debug-level settings, so the debug levels read from the stored settings stay as they
        /// were.
        /// </summary>
        protected override void AddDefaultToolChainFlagsForRelease()
        {
            if (ProjectHandle == null)
            {
                throw new NullReferenceException("Project Handle is null");
            }

            string toolchainSettings = ProjectHandle.GetProperty("ToolchainSettings", "Release");
            CCompilerToolchain compilertoolchain = new CCompilerToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(compilertoolchain, ProjectHandle);
            ProjectToolchainOptions toolchain = compilertoolchain.CreateProjectToolchainOptions(toolchainSettings, ProjectHandle.DeviceName);
            toolchain.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            toolchain.CCompiler.OtherProperties["armgcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchain.CCompiler.OtherProperties["armgcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchain.CCompiler.SymbolDefines.Add("NDEBUG");
            toolchain.Linker.OtherProperties["armgcc.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            if (toolchain.Linker.Libraries != null && !toolchain.Linker.Libraries.Contains("libm"))
                toolchain.Linker.Libraries.Add("libm");
            else if (toolchain.Linker.Libraries == null)
                toolchain.Linker.Libraries = new List<string> { "libm" };

            // Only the Release configuration's settings are replaced here.
            ProjectHandle.SetProperty("ToolchainSettings", toolchain.ToString(), "Release");
        }
    }
}
