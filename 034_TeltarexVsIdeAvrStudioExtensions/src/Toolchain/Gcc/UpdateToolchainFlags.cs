/*
 * Writes default build flags for the Debug and Release configurations of 8-bit AVR C and C++
 * projects into the project's ToolchainSettings property. Every configuration method follows the
 * same path. It reads the stored settings string for its configuration, builds a matching
 * toolchain, and sets that toolchain's base path from the project. It then deserializes the string
 * into a ProjectToolchainOptions for the project's device, overwrites selected compiler, assembler
 * and linker settings, and serializes the result back under the same configuration. The C++ class
 * applies the C values to both the C and the C++ compiler, using avrgcccpp-prefixed keys for the
 * latter. Release differs from Debug in optimizing for size, omitting debug information and
 * defining NDEBUG instead of DEBUG.
 */
using System;
using System.Collections.Generic;

using ObvaFen.Services;
using System.ComponentModel.Composition;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc
{
    /// <summary>
    /// Provides Default Flags for a newly created C Project according to AS tasks.
    /// </summary>
    public class C8BitUpdateToolchainFlags : UpdateToolchainFlags
    {
        public C8BitUpdateToolchainFlags(IProjectHandle projectHandle)
            : base(projectHandle)
        {

        }

        /// <summary>
        /// Matches the id in C8BitToolchain.Info, which ties these defaults to that toolchain.
        /// </summary>
        protected override string ToolchainName
        {
            get { return "com.Teltarex.AVRGCC8.C"; }
        }

        protected override void AddDefaultToolchainFlagsForDebug()
        {
            // Checked first, so a missing handle fails before any settings are read. The explicit
            // exception carries a message instead of the bare runtime one.
            if (ProjectHandle == null)
                throw new System.NullReferenceException("Project Handle is null");

            // Reads only the string stored for Debug; the release method reads and writes its own
            // string.
            string settings = ProjectHandle.GetProperty("ToolchainSettings", "Debug");
            // A fresh instance is created here rather than obtained through MEF. Its
            // swallowExceptions stays false, so a settings string that fails to deserialize throws
            // out of this method instead of yielding null.
            C8BitToolchain toolChain = new C8BitToolchain();
            // Ordered before CreateProjectToolchainOptions, which builds paths from
            // PackageInfo.BasePath and from GetDefaultIncludePaths on this toolchain.
            ToolchainUtilityHelper.SetFlavouredBasePath(toolChain, ProjectHandle);
            ProjectToolchainOptions ProjectToolchainOptions = toolChain.CreateProjectToolchainOptions(settings, ProjectHandle.DeviceName);

            // Each flag is stored as a one-element list holding bool.TrueString, which is "True".
            // Assigning by key sets the value whatever the stored settings held for that key.
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultBitFieldUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.PackStructureMembers"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.AllocateBytesNeededForEnum"] = new List<string>() { bool.TrueString };
            //Optimization
            ProjectToolchainOptions.CCompiler.OptimizationLevel = "Optimize (-O1)";
            //Debugging
            ProjectToolchainOptions.CCompiler.DebugLevel = "Default (-g2)";
            //Warnings
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.warnings.AllWarnings"] = new List<string>() { bool.TrueString };

            // Only the debug methods set an assembler debug level; the release methods leave
            // whatever the stored settings had.
            ProjectToolchainOptions.Assembler.DebugLevel = "Default (-Wa,-g)";

            //Add Linker Settings for Debug
            //Libraries
            ProjectToolchainOptions.Linker.Libraries = new List<string>() { "libm" };
            // Add keeps the defines already read from the stored settings and puts DEBUG alongside
            // them.
            ProjectToolchainOptions.CCompiler.SymbolDefines.Add("DEBUG");

            // isFlashExceeds28K is inherited from the base class. Branch relaxation is turned on
            // only when it reports true, and true.ToString() gives the same "True" text used for
            // the other flags.
            if (isFlashExceeds28K())
            {
                ProjectToolchainOptions.CommonOptions["avrgcc.common.optimization.RelaxBranches"] = new List<string> { true.ToString() };
            }
            // Writing the serialized options back under Debug is what makes the edits take effect.
            // Without it, the changed object is dropped when the method returns.
            ProjectHandle.SetProperty("ToolchainSettings", ProjectToolchainOptions.ToString(), "Debug");
        }

        /// <summary>
        /// Same sequence as the debug method, but with size optimization, debug level None and
        /// NDEBUG. The assembler is not touched.
        /// </summary>
        protected override void AddDefaultToolchainFlagsForRelease()
        {
            if (ProjectHandle == null)
                throw new System.NullReferenceException("Project Handle is null");

            string settings = ProjectHandle.GetProperty("ToolchainSettings", "Release");

            C8BitToolchain toolChain = new C8BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(toolChain, ProjectHandle);

            // As in Debug, the deserialization runs after the base path is set and throws on
            // failure rather than returning null.
            ProjectToolchainOptions ProjectToolchainOptions = toolChain.CreateProjectToolchainOptions(settings, ProjectHandle.DeviceName);
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultBitFieldUnsigned"] = new List<string>() { bool.TrueString };
            //Optimization
            ProjectToolchainOptions.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.PackStructureMembers"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.AllocateBytesNeededForEnum"] = new List<string>() { bool.TrueString };
            //Debugging
            ProjectToolchainOptions.CCompiler.DebugLevel = "None";

            //Warnings
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.warnings.AllWarnings"] = new List<string>() { bool.TrueString };

            //Add Linker Settings for Release
            //Libraries
            ProjectToolchainOptions.Linker.Libraries = new List<string>() { "libm" };
            // NDEBUG joins whatever defines the stored Release settings already contain.
            ProjectToolchainOptions.CCompiler.SymbolDefines.Add("NDEBUG");

            if (isFlashExceeds28K())
            {
                ProjectToolchainOptions.CommonOptions["avrgcc.common.optimization.RelaxBranches"] = new List<string> { true.ToString() };
            }

            // Only the Release property is written, so the Debug settings stay as the debug method
            // left them.
            ProjectHandle.SetProperty("ToolchainSettings", ProjectToolchainOptions.ToString(), "Release");
        }
    }

    /// <summary>
    /// Provides Default Flags for a newly created C++ Project according to AS tasks.
    /// </summary>
    public class Cpp8BitUpdateToolchainFlags : UpdateToolchainFlags
    {
        public Cpp8BitUpdateToolchainFlags(IProjectHandle projectHandle)
            : base(projectHandle)
        {
        }

        /// <summary>
        /// Matches the id in Cpp8BitToolchain.Info.
        /// </summary>
        protected override string ToolchainName
        {
            get { return "com.Teltarex.AVRGCC8.CPP"; }
        }

        protected override void AddDefaultToolchainFlagsForDebug()
        {
            if (ProjectHandle == null)
                throw new System.NullReferenceException("Project Handle is null");

            string settings = ProjectHandle.GetProperty("ToolchainSettings", "Debug");
            // Cpp8BitToolchain has no switch for swallowing exceptions, so a deserialization
            // failure always propagates from here.
            Cpp8BitToolchain toolChain = new Cpp8BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(toolChain, ProjectHandle);

            ProjectToolchainOptions ProjectToolchainOptions = toolChain.CreateProjectToolchainOptions(settings, ProjectHandle.DeviceName);

            // The C compiler is set first, with the same values the C class uses for Debug,
            // because the C++ toolchain also describes a C compiler for .c sources.
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultBitFieldUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.PackStructureMembers"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.AllocateBytesNeededForEnum"] = new List<string>() { bool.TrueString };

            //Optimization
            ProjectToolchainOptions.CCompiler.OptimizationLevel = "Optimize (-O1)";
            //Debugging
            ProjectToolchainOptions.CCompiler.DebugLevel = "Default (-g2)";
            // The C compiler and the C++ compiler keep separate define lists, so DEBUG is added to
            // each one.
            ProjectToolchainOptions.CCompiler.SymbolDefines.Add("DEBUG");

            //Warnings
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.warnings.AllWarnings"] = new List<string>() { bool.TrueString };

            //CPP settings is same as that of C
            ProjectToolchainOptions.CppCompiler.SymbolDefines.Add("DEBUG");
            // The C++ compiler gets the same four flags under keys that begin with avrgcccpp
            // instead of avrgcc.
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.general.ChangeDefaultCharTypeUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.general.ChangeDefaultBitFieldUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.optimization.PackStructureMembers"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.optimization.AllocateBytesNeededForEnum"] = new List<string>() { bool.TrueString };

            //Optimization
            ProjectToolchainOptions.CppCompiler.OptimizationLevel = "Optimize (-O1)";
            //Debugging
            ProjectToolchainOptions.CppCompiler.DebugLevel = "Default (-g2)";
            //Warnings
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.warnings.AllWarnings"] = new List<string>() { bool.TrueString };

            // The assembler debug level is set once, since the assembler description is shared by
            // both compilers.
            ProjectToolchainOptions.Assembler.DebugLevel = "Default (-Wa,-g)";

            //Add Linker Settings for Debug
            //Libraries
            ProjectToolchainOptions.Linker.Libraries = new List<string>() { "libm" };

            // The RelaxBranches option lives in CommonOptions, not on either compiler, and uses
            // the avrgcc key in the C++ class too.
            if (isFlashExceeds28K())
            {
                ProjectToolchainOptions.CommonOptions["avrgcc.common.optimization.RelaxBranches"] = new List<string> { true.ToString() };
            }

            // Persists the edited options for Debug only.
            ProjectHandle.SetProperty("ToolchainSettings", ProjectToolchainOptions.ToString(), "Debug");
        }

        /// <summary>
        /// Mirrors the C++ debug method with the release values for both compilers. As in the C
        /// release method, the assembler debug level is left untouched.
        /// </summary>
        protected override void AddDefaultToolchainFlagsForRelease()
        {
            if (ProjectHandle == null)
                throw new System.NullReferenceException("Project Handle is null");

            string settings = ProjectHandle.GetProperty("ToolchainSettings", "Release");

            Cpp8BitToolchain toolChain = new Cpp8BitToolchain();
            ToolchainUtilityHelper.SetFlavouredBasePath(toolChain, ProjectHandle);

            ProjectToolchainOptions ProjectToolchainOptions = toolChain.CreateProjectToolchainOptions(settings, ProjectHandle.DeviceName);

            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultCharTypeUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.general.ChangeDefaultBitFieldUnsigned"] = new List<string>() { bool.TrueString };
            //Optimization
            ProjectToolchainOptions.CCompiler.OptimizationLevel = "Optimize for size (-Os)";
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.PackStructureMembers"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.optimization.AllocateBytesNeededForEnum"] = new List<string>() { bool.TrueString };
            //Debugging
            ProjectToolchainOptions.CCompiler.DebugLevel = "None";
            // NDEBUG goes into the C compiler's defines here, and into the C++ compiler's
            // separately below.
            ProjectToolchainOptions.CCompiler.SymbolDefines.Add("NDEBUG");

            //Warnings
            ProjectToolchainOptions.CCompiler.OtherProperties["avrgcc.compiler.warnings.AllWarnings"] = new List<string>() { bool.TrueString };

            //CPP settings is same as that of C
            ProjectToolchainOptions.CppCompiler.SymbolDefines.Add("NDEBUG");
            // Same four C++ flags as in Debug, again under the avrgcccpp prefix.
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.general.ChangeDefaultCharTypeUnsigned"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.general.ChangeDefaultBitFieldUnsigned"] = new List<string>() { bool.TrueString };
            //Optimization
            ProjectToolchainOptions.CppCompiler.OptimizationLevel = "Optimize for size (-Os)";
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.optimization.PackStructureMembers"] = new List<string>() { bool.TrueString };
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.optimization.AllocateBytesNeededForEnum"] = new List<string>() { bool.TrueString };

            //Debugging
            ProjectToolchainOptions.CppCompiler.DebugLevel = "None";

            //Warnings
            ProjectToolchainOptions.CppCompiler.OtherProperties["avrgcccpp.compiler.warnings.AllWarnings"] = new List<string>() { bool.TrueString };

            //Add Linker Settings for Release
            //Libraries
            ProjectToolchainOptions.Linker.Libraries = new List<string>() { "libm" };
            // Evaluated independently for each configuration, so Debug and Release each get
            // RelaxBranches only when the check reports true at that call.
            if (isFlashExceeds28K())
            {
                ProjectToolchainOptions.CommonOptions["avrgcc.common.optimization.RelaxBranches"] = new List<string> { true.ToString() };
            }

            // Persists the edited options for Release only.
            ProjectHandle.SetProperty("ToolchainSettings", ProjectToolchainOptions.ToString(), "Release");
        }
    }
}
