/*
 * Holds the XC8 binary names, the toolchain ids, and the "XC8_<version>" flavor names that
 * XC8PackageLocator gives to discovered packages.
 */
namespace Toolchain.XC8ToolchainProvider.XC8Common
{
    using System.Collections.Generic;

    /// <summary>
    /// A utility class containing methods to and possible output types for XC8 toolchain
    /// </summary>
    public static class ToolchainNames
    {
          #region ToolchainBinaryNames

        /// <summary>
        /// XC8VersionProvider runs this binary from the package BasePath with "--ver".
        /// </summary>
        public const string xc8Binary = "xc8.exe";
        public const string xc8ccBinary = "xc8-cc.exe";
        public const string xc8archiverBinary = "xc8-ar.exe";

        #endregion

        #region ToolchainNames

        public const string xc8Compiler = "com.norvador.xc8";
        public const string gccCompiler = "com.Teltarex.AVRGCC8.C";
        /// <summary>
        /// Evaluates to "XC8_2.31", the version XC8PackageLocator places first.
        /// </summary>
        public static readonly string xc8DefaultToolchainFlavor = getXC8ToolChainFlavorName("2.31");

        public static string getXC8ToolChainFlavorName(string version)
        {
            return string.Format("XC8_{0}",version);
        }

        #endregion
        public static IEnumerable<string> SupportedToolchainNames
        {
            get 
            {
                // A new list is built on each get, so callers can change it without affecting
                // later reads.
                List<string> supportedToolchains = new List<string>() 
                { 
                    ToolchainNames.xc8Compiler
                };

                return supportedToolchains;
            }
        }

    }
}
