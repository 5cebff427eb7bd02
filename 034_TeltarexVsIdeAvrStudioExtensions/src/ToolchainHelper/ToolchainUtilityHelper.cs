/*
 * Reads version text printed by avr-gcc tools, turns it into a Version and pairs it with a WinAVR
 * flag. It also finds the toolchain package for the project's flavour and sets the toolchain up
 * with it.
 */
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;
using System;
using System.Text.RegularExpressions;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    class ToolchainUtilityHelper
    {
        /// <summary>
        /// Gets full version from the tool version information
        /// </summary>
        /// <param name="versionInfo">avr-gcc or avr-g++ tool version information</param>
        internal static Version GetVersion(string versionInfo)
        {
            // Returned as 0.0 when neither pattern matches.
            Version toolVersion = new Version();
            int groupNumberOfVersion = 2;
            // Regex.Split places captured groups in the result, so index 2 is the dotted number.
            // "avr-gcc.exe (AVR_8_bit_GNU_Toolchain_3.4.5_1522)" splits into "", the prefix,
            // "3.4.5", "_1522" and the rest.
            Regex regValidator = new Regex(@"(avr[0-9]*-gcc.exe\s\(AVR_[0-9]*_bit_GNU_Toolchain_)([0-9.]*)(_\d*)\)");
            if (!regValidator.Match(versionInfo).Success)
            {
                // not AVR 8 bit gnu tool chain, maybe winAVR
                regValidator = new Regex(@"(avr[0-9]*-gcc.exe\s\(WinAVR\s[0-9]*)\)\s([0-9.]*)");
            }
            if (regValidator.Match(versionInfo).Success)
            {
                string[] versions = regValidator.Split(versionInfo)[groupNumberOfVersion].Split('.');
                // The first three dot-separated parts become major, minor and build.
                toolVersion = new Version(Convert.ToInt16(versions[0]), Convert.ToInt16(versions[1]), Convert.ToInt16(versions[2]));
            }
            return toolVersion;
        }

        internal static string GetToolVersionCompleteString(string toolPath)
        {
            string version = ToolchainUtils.GetUtilityVersion(toolPath, "-dumpversion");
            // Only the text before the first carriage return is kept, with leading spaces removed.
            return version.Split('\r')[0].TrimStart(' ');
        }

        internal static ToolFullVersionInfo GetToolFullVersionInfo(string toolPath)
        {
            string version = ToolchainUtils.GetUtilityVersion(toolPath, "--version");
            // The WinAVR flag depends only on the text containing "WinAVR", not on which pattern
            // matched.
            return new ToolFullVersionInfo(version.Contains("WinAVR"),GetVersion(version));
        }
        /// <summary>
        /// Set tools base path for tools in case of flavour
        /// </summary>
        /// <param name="projectHandle">Project handle</param>
        internal static void SetFlavouredBasePath(global::ObvaFen.Extensibility.Toolchain.IToolchain toolchain, IProjectHandle projectHandle)
        {
            var toolchainPackage = GetToolchainPackage(projectHandle);
            // With no package found, Setup is not called and the toolchain keeps its current
            // paths.
            if (toolchainPackage != null)
                toolchain.Setup(toolchainPackage);
        }

        internal static ToolchainPackage GetToolchainPackage(IProjectHandle projectHandle)
        {
            string toolchainFlavour = projectHandle.GetProperty("ToolchainFlavour");
            var toolchainService = ATServiceProvider.ToolchainService;
            // Returns null if the toolchain service or the project toolchain's packages manager is
            // unavailable.
            if (toolchainService != null)
            {
                var packagesManager = toolchainService.GetPackagesManager(projectHandle.ToolchainName);
                if (packagesManager != null)
                    return packagesManager.Find(toolchainFlavour);
            }
            return null;
        }
    }
    class ToolFullVersionInfo
    {
        private bool _isWinAVR;
        private Version _version;
        
        internal ToolFullVersionInfo(bool isWinAVR,Version version)
        {
            _isWinAVR = isWinAVR;
            _version = version;
        }

        internal bool IsWinAVR
        {
            get
            {
                return _isWinAVR;
            }
        }
        internal Version Version
        {
            get
            {
                return _version;
            }
        }

        /// <summary>
        /// Checks whether Specs file is supported by Tools or not
        /// </summary>
        internal bool IsSpecsSupported
        {
            // The comparison is strictly greater, so 3.4.5 and the unparsed 0.0 give false, while
            // 3.4.6 gives true.
            get { return this._version > new Version(3, 4, 5); }
        }
    }
}
