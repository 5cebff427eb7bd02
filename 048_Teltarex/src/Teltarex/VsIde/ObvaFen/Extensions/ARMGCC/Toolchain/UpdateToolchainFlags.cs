using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
using ObvaFen.Services;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain
{
    /// <summary>
    /// Defines updation of default toolchain flags
    /// </summary>
    public abstract class UpdateToolchainFlags
    {
        readonly IProjectHandle _projectHandle;

        /// <summary>
        /// Each override reads, adjusts and writes back the ToolchainSettings property for one
        /// configuration.
        /// </summary>
        protected abstract void AddDefaultToolChainFlagsForDebug();
        protected abstract void AddDefaultToolChainFlagsForRelease();

        protected UpdateToolchainFlags(IProjectHandle projectHandle)
        {
            _projectHandle = projectHandle;
        }

        protected IProjectHandle ProjectHandle
        {
            get { return _projectHandle; }
        }

        protected string ToolchainName
        {
            get { return ProjectHandle.ToolchainName; }
        }

        /// <summary>
        /// Method used to add default tool chain flags
        /// </summary>      
        public void AddDefaultToolChainFlags()
        {
            // Release is updated before Debug; each configuration is read and written on its own.
            AddDefaultToolChainFlagsForRelease();
            AddDefaultToolChainFlagsForDebug();
        }
        /// <summary>
        /// Function to create the new Instance based on Toolchain name
        /// 
        /// </summary>
        /// <param name="projectHandle">Instance of ProjectHandle</param>
        /// <returns>Instance of Specific updatetoolchainflags class</returns>
        internal static UpdateToolchainFlags Create(IProjectHandle projectHandle)
        {
            // Returns null for any toolchain id other than the ARM GCC C and C++ ids, so callers
            // must check the result.
            switch (projectHandle.ToolchainName)
            {
                case "com.Teltarex.ARMGCC.C":
                    return new Toolchain.C.CUpdateToolchainFlags(projectHandle);
                case "com.Teltarex.ARMGCC.CPP":
                    return new Toolchain.CPP.CppUpdateToolchainFlags(projectHandle);
                default:
                    break;
            }
            return null;
        }
    }
}
