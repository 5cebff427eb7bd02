using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain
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
        protected abstract void AddDefaultToolchainFlagsForDebug();
        protected abstract void AddDefaultToolchainFlagsForRelease();

        protected UpdateToolchainFlags(IProjectHandle projectHandle)
        {
            _projectHandle = projectHandle;
        }

        protected IProjectHandle ProjectHandle
        {
            get { return _projectHandle; }
        }

        protected abstract string ToolchainName { get; }

        /// <summary>
        /// Method used to add default tool chain flags
        /// </summary>
        public void AddDefaultToolchainFlags()
        {
            AddDefaultToolchainFlagsForRelease();
            AddDefaultToolchainFlagsForDebug();
        }

        /// <summary>
        /// True when the project's device has more than 28K of flash; false when the device is not known.
        /// </summary>
        public bool isFlashExceeds28K()
        {
            var deviceService = ATServiceProvider.DeviceService;
            var device = deviceService == null ? null : deviceService.GetDeviceFromName(ProjectHandle.DeviceName);
            return device != null && device.GetMemorySize("flash") > 28 * 1024;
        }

        /// <summary>
        /// Creates the flag updater of the project's toolchain; null for any other toolchain.
        /// </summary>
        internal static UpdateToolchainFlags Create(IProjectHandle projectHandle)
        {
            switch (projectHandle.ToolchainName)
            {
                case ToolchainNames.AvrGcc8BitC:
                    return new Gcc.C8BitUpdateToolchainFlags(projectHandle);
                case ToolchainNames.AvrGcc8BitCpp:
                    return new Gcc.Cpp8BitUpdateToolchainFlags(projectHandle);
                case ToolchainNames.AvrGcc32BitC:
                    return new Gcc32.C32BitUpdateToolchainFlags(projectHandle);
                case ToolchainNames.AvrGcc32BitCpp:
                    return new Gcc32.Cpp32BitUpdateToolchainFlags(projectHandle);
                default:
                    return null;
            }
        }
    }
}
