namespace Toolchain.XC8ToolchainProvider.XC8Common
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using ObvaFen.Extensibility.Toolchain;
    using ObvaFen.Library.Toolchain;

    /// <summary>
    /// Represents a utility class to find out the XC8 version
    /// </summary>
    public class XC8VersionProvider
    {
        private ToolchainPackage _toolchainPackage = null;

        private string toolchainBinaryPath = string.Empty;

        private string versionOption = "--ver";

        private string toolchainVersionAsString = string.Empty;
       
        #region Public API

        /// <summary>
        /// Constructor
        /// </summary> 
        /// /// <param name="_package">Toolchain Package associated with some toolchain version where xc8.exe will be located</param>
        public XC8VersionProvider(ToolchainPackage _package)
        {
            this._toolchainPackage = _package;
            // The binary path is fixed at construction; the version is probed once here and
            // cached, so a later install into the same path is not seen.
            this.toolchainBinaryPath = Path.Combine(this._toolchainPackage.BasePath, ToolchainNames.xc8Binary);
            this.toolchainVersionAsString = this.computeToolchainVersion();
        }

        /// <summary>
        /// Gets the version of XC8 toolchain
        /// <remarks>Returns "0.0.0.0" version if toolchain package corresponding to version is not available</remarks>
        /// </summary>
        public Version getXC8ToolchainVersion()
        {
            // An empty cached version yields the default Version, which is 0.0.
            Version version = new Version();
            if (this.toolchainVersionAsString != string.Empty)
            {
                // Version.Parse throws on malformed text, but the cached string only ever holds
                // "digits.digits" from the regex below, or is empty.
                version = Version.Parse(this.toolchainVersionAsString);
            }
            return version;
        }
        #endregion

        private string computeToolchainVersion()
        {
            string toolchainVersion = string.Empty;
            // A missing binary leaves the version empty instead of failing.
            if (File.Exists(toolchainBinaryPath))
            {
                // Get the Toolchain version
                string utilityVersion = ToolchainUtils.GetUtilityVersion(toolchainBinaryPath, versionOption);

                if (utilityVersion != null && utilityVersion != string.Empty)
                {
                    // Requires a space, an uppercase V and a major.minor pair ending the line or
                    // the output, for example " V2.31" followed by a newline.
                    Regex reg = new Regex(@"( V\d+)\.(\d+)(\r\n|\n|$)");
                    Match match = reg.Match(utilityVersion);
                    if (match.Success)
                    {
                        Regex regx = new Regex(@"(\d+)\.(\d+)");
                        // The second match drops the leading " V", so " V2.31" becomes "2.31".
                        toolchainVersion = regx.Match(match.Value).Value;
                    }
                }
            }
            return toolchainVersion;
        }
    }
}
