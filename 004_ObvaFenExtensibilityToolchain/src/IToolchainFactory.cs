namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;

    /// <summary>
    /// The interface is responsible for interacting with the Visual Studio Shell and creating instances
    /// of the toolchains that we have implemented.
    /// </summary>
    public interface IToolchainFactory
    {
        /// <summary>
        /// Return an instance of the toolchain by the name specified. This is the name of the package, which is used
        /// to display the items.
        /// </summary>
        /// <param name="name">Name of the package to instantiate.</param>
        /// <returns>Package that operates on this toolchain, else null.</returns>
        IToolchain Create(string name);

        /// <summary>
        /// Determine if the given toolchain is supported and/or installed.
        /// </summary>
        /// <param name="name">Name of the toolchain</param>
        /// <returns>true if the toolchain is supported and/or installed, false otherwise</returns>
        bool Supported(string name);

        /// <summary>
        /// Get a list of all the toolchains that are creatable.
        /// </summary>
        /// <returns>List of names of toolchains that can be created.</returns>
        IEnumerable<string> GetCreatableToolchainNames();

        /// <summary>
        /// Return an instance of the *IToolchain*'s package manager. This is the name of the package.
        /// </summary>
        /// <param name="name">Name of the package to instantiate.</param>
        /// <returns>Package that operates on this toolchain, else null.</returns>
        IToolchainPackagesManager GetPackagesManager(string name);
    }
}
