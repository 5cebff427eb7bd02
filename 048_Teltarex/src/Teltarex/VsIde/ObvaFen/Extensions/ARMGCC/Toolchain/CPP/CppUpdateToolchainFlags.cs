/*
 * Rewrites the stored "ToolchainSettings" property of a C++ project's Debug and Release
 * configurations with default build flags. Each override deserializes the configuration's current
 * settings through a Cpp.CppCompilerToolchain, then sets the same defaults on both the C compiler
 * and the C++ compiler section. A C++ project can compile C sources as well, so both sections get
 * matching settings. The C compiler keys keep the "armgcc." prefix, while the C++ compiler and
 * linker keys use "armgcccpp.". The edited options are serialized and written back to the
 * configuration they came from.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc.Compiler;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.CPP
{
    public class CppUpdateToolchainFlags : UpdateToolchainFlags
    {
        public CppUpdateToolchainFlags(IProjectHandle projectHandle)
            : base(projectHandle)
        {
        }
        /// <summary>
        /// Debug defaults for both compilers are -O1, -g3 and a DEBUG define. The assemblers get
        /// default debug info, and the linker gets section garbage collection and libm.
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
            Cpp.CppCompilerToolchain compilertoolchain = new Cpp.CppCompilerToolchain();
            // Runs before CreateProjectToolchainOptions, because that call computes default
            // include paths from the toolchain's package base path.
            ToolchainUtilityHelper.SetFlavouredBasePath(compilertoolchain, ProjectHandle);
            ProjectToolchainOptions toolchain = compilertoolchain.CreateProjectToolchainOptions(toolchainSettings, ProjectHandle.DeviceName);
            // The C compiler section is updated as well, so C files in a C++ project build with
            // the same optimization and debug level.
            toolchain.CCompiler.OptimizationLevel = "Optimize (-O1)";
            toolchain.CCompiler.DebugLevel = "Maximum (-g3)";
            toolchain.CCompiler.OtherProperties["armgcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchain.CCompiler.OtherProperties["armgcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchain.CCompiler.SymbolDefines.Add("DEBUG");
            toolchain.CppCompiler.OptimizationLevel = "Optimize (-O1)";
            toolchain.CppCompiler.DebugLevel = "Maximum (-g3)";
            // The C++ compiler's property keys use the "armgcccpp." prefix, unlike the "armgcc."
            // keys of the C section above. Using the wrong prefix would store a key under the
            // wrong name.
            toolchain.CppCompiler.OtherProperties["armgcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchain.CppCompiler.OtherProperties["armgcccpp.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchain.CppCompiler.SymbolDefines.Add("DEBUG");
            
            toolchain.Assembler.DebugLevel = "Default (-g)";
            toolchain.PreprocessingAssembler.DebugLevel = "Default (-Wa,-g)";
            // The linker key also uses the "armgcccpp." prefix, unlike the "armgcc.linker" key the
            // C variant writes.
            toolchain.Linker.OtherProperties["armgcccpp.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            // When libm is already present the list is kept as it is; a missing list is created
            // with just libm.
            if (toolchain.Linker.Libraries != null && !toolchain.Linker.Libraries.Contains("libm"))
                toolchain.Linker.Libraries.Add("libm");
            else if (toolchain.Linker.Libraries == null)
                toolchain.Linker.Libraries = new List<string> { "libm" };
            // Writes the edited options back only to the Debug configuration.
            ProjectHandle.SetProperty("ToolchainSettings", toolchain.ToString(), "Debug");
        }

        /// <summary>
        /// Release mirrors Debug, but uses -Os and NDEBUG for both compilers. No debug levels are
        /// set, so the stored ones are kept.
        /// </summary>
        protected override void AddDefaultToolChainFlagsForRelease()
        {
            if (ProjectHandle == null)
            {
                throw new NullReferenceException("Project Handle is null");
            }

            string toolchainSettings = ProjectHandle.GetProperty("ToolchainSettings", "Release");
            Cpp.CppCompilerToolchain compilertoolchain = new Cpp.CppCompilerToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(compilertoolchain, ProjectHandle);
            ProjectToolchainOptions toolchain = compilertoolchain.CreateProjectToolchainOptions(toolchainSettings, ProjectHandle.DeviceName);

            toolchain.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            toolchain.CCompiler.OtherProperties["armgcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchain.CCompiler.OtherProperties["armgcc.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchain.CCompiler.SymbolDefines.Add("NDEBUG");

            // The C++ section gets the same size optimization, warnings and garbage collection
            // settings as the C section above, under its own key prefix.
            toolchain.CppCompiler.OptimizationLevel = "Optimize for size (-Os)";
            toolchain.CppCompiler.OtherProperties["armgcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection"] = new List<string> { "True" };
            toolchain.CppCompiler.OtherProperties["armgcccpp.compiler.warnings.AllWarnings"] = new List<string> { "True" };
            toolchain.CppCompiler.SymbolDefines.Add("NDEBUG");
            toolchain.Linker.OtherProperties["armgcccpp.linker.optimization.GarbageCollectUnusedSections"] = new List<string> { "True" };
            // Same libm handling as Debug.
            if (toolchain.Linker.Libraries != null && !toolchain.Linker.Libraries.Contains("libm"))
                toolchain.Linker.Libraries.Add("libm");
            else if (toolchain.Linker.Libraries == null)
                toolchain.Linker.Libraries = new List<string> { "libm" };
            // Only the Release configuration's settings are replaced here.
            ProjectHandle.SetProperty("ToolchainSettings", toolchain.ToString(), "Release");
        }
    }
}
