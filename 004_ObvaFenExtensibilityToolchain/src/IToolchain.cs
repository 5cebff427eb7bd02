namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines a toolchain. The semantics of implementing this class are such that
    /// they *must always* succeed, in creating the instances that other APIs are querying. This is because
    /// implementing toolchains may use this very same interface internally. Hence any internal methods that
    /// have started execution will terminate prematurely.
    /// </summary>
    public interface IToolchain
    {
        /// <summary>
        /// This method returns a programmatically usable instance of the ToolchainInformation class.
        /// </summary>
        ToolchainInfo Info { get; }

        /// <summary>
        /// This method is called to create an instance of IToolchainDeviceSupportProvider.
        /// This instance is used by the toolchain to provide methods that the project
        /// system can use to get information on devices that can built by them.
        /// </summary>
        IDeviceSupportInformation GetDeviceSupportInformationProvider();

        /// <summary>
        /// This method is called to create an instance of IToolchainBuildInformation. This instance
        /// is optional; the toolchain can chose not to provide it and Studio will not call it. However
        /// if implemented it will be used to gather extra information on the build process.
        /// </summary>
        IBuildInformation GetBuildInformationProvider();

        /// <summary>
        /// This method is called to create an instance of IToolchainOptionsProvider. This instance
        /// is provided by the toolchain to allow for setting options that'll be inserted on top of
        /// toolchain-specific options. Also, this instance may be used to verify the options before they
        /// are actually accepted.
        /// </summary>
        IToolchainOptionsControlProvider GetToolchainOptionsControlProvider();

        /// <summary>
        /// This method is called when in creating an instance of this class in IToolchainFactory.
        /// This allows a toolchain to specify various files and paths to locate their tools.
        /// Specifically, this allows for a toolchain to cache their packages during creation and
        /// use it elsewhere consistently.
        /// </summary>
        void Setup(ToolchainPackage package);

        /// <summary>
        /// This method is called to retrieve the class that provides interface for toolchains to extend
        /// the Output file view in IDE which shows various key information in output file if supported.
        /// </summary>
        /// <param name="outputDirectory">Where the output of the project will be available.</param>
        /// <param name="outputType">This tells toolchain if this is a static library or executable.</param>
        /// <param name="outputFile">For executables, full path to the executable file.</param>
        INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile);

        /// <summary>
        /// This method returns the size of each section given an input file.
        /// </summary>
        Dictionary<string, ulong> GetMemoryUsage(string outputFile);
    }
}
