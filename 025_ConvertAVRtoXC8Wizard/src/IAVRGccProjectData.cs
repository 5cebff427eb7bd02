using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
namespace ConvertAVRtoXC8Wizard
{
    /// <summary>
    /// Interface for accessing the AVR project data
    /// </summary>
    public interface IAVRGccProjectData
    {
        /// <summary>
        /// Gets the device name of the AVR project
        /// </summary>
        string DeviceName
        {
            get;
        }

        /// <summary>
        /// Gets the AVR project file paths.
        /// </summary>
        string ProjectFilePath
        {
            get;
        }

        /// <summary>
        /// This is the parsed AVR GCC project data that converters receive as gccProject.
        /// </summary>
        IGCCProject GCCProject { get; }
    }
}
