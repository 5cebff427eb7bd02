namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;

    /// <summary>
    /// This interface is provided by a toolchain to provide support for devices using their support package.
    /// This interface will be retrieved during project load, build and other such project-level and toolchain-level
    /// operations.
    /// </summary>
    public interface IDeviceSupportInformation
    {
        /// <summary>
        /// This method is called to retrieve a "toolchain-" friendly name of a device as Teltarex Studio thinks of device name as
        /// (say) ATmega32u4; which may either not be acceptable to the toolchain or it doesn't need to do special string manipulation
        /// but passing in the device name is necessary for building for example.
        /// </summary>
        /// <param name="name">Device name passed in by Studio to the toolchain.</param>
        string GetToolchainFriendlyDeviceName(string name);

        /// <summary>
        /// This method is called to retrieve a list of include files (for example, avrxmega3.h for avrasm2) to resolve app.tasks when building.
        /// @note This method is marked obsolete. This is because it has never been in use and it was provided early because we assumed some feature
        /// may make use of this.
        /// </summary>
        [System.Obsolete("GetIncludeFileNames is obselete, never use it")]
        IEnumerable<string> GetIncludeFileNames(string deviceName);

        /// <summary>
        /// This method is called to verify that a device is indeed supported by the toolchain. Why do we need this when Studio can verify the
        /// same information before hand in a registry setting? (Just asking for the guaranteed support.)
        /// </summary>
        /// <param name="deviceName">Device name passed in by Studio to the toolchain.</param>
        /// <returns>True if the device is supported based on the predefined data and associated files/directories; false otherwise</returns>
        bool IsSupported(string deviceName);

        /// <summary>
        /// This method is used to retrieve device-specific toolchain libraries and their full paths (if any) specified by atpacks.
        /// </summary>
        /// <param name="deviceName">Device name of the currently selected project.</param>
        /// <returns>List of libraries from the atpacks that are specified for particular targets.</returns>
        IEnumerable<string> GetSupportedToolchainLibraries(string deviceName);
    }
}
