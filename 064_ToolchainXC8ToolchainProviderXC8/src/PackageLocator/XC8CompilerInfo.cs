namespace Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator
{
    using System;

    /// <summary>
    /// Represents a POCO class that abstracts the details of a XC8 compiler installed on a system
    /// </summary>
    public class XC8CompilerInfo
    {
        /// <summary>
        /// Gets or Sets the version of installed XC8 tooclhain
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Gets or Sets the location of installed XC8 toolchain
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public XC8CompilerInfo(Version version,string location)
        {
            // No validation is done; null version or location are stored as given.
            this.Version = version;
            this.Location = location;
        }
    }
}
