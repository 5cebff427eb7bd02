using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
    #region Class ToolchainUtilityHelper

    internal class ToolchainUtilityHelper
    {
        #region Static Members
        /// <summary>
        /// returns the version string of compiler/linker
        /// </summary>
        /// <example>
        /// if versionInfo is
        /// -----------------
        /// avr-g++  (AVR_8_bit_GNU_Toolchain_3.4.1_824) 4.7.2
        /// Copyright (C) 2012 Free Software Foundation, Inc.
        /// This is free software; see the source for copying conditions.  There is NO
        /// warranty; not even for MERCHANTABILITY or FITNESS FOR A PARTICULAR PURPOSE.
        /// </example>
        /// <returns>4.7.2</returns>
        internal static string GetVersionMatchedstring(string versionInfo)
        {
            // Returns an empty string when no version pattern follows a ")".
            string result = string.Empty;
            int resultIndex = 1; // resultant string will be at index 1 if pattern matches the input
            // Matches ") " followed by three dot-separated numbers. For example, "...824) 4.7.2"
            // gives "4.7.2" in group 2.
            Regex yearRegex = new Regex(@"(\)\x20(\d+\.\d+\.\d+))");

            if (yearRegex.Match(versionInfo).Success)
            {
                // Split includes the captured groups in its result. Element 1 is the outer group,
                // ") 4.7.2", and the Trim removes the leading ")". The space after it is kept.
                result = yearRegex.Split(versionInfo)[resultIndex].Trim(new char[] { '_', ')' });
            }

            return result;
        }

        /// <summary>
        /// Gets the tool's entire version string
        /// </summary>
        internal static string GetToolVersionCompleteString(string toolPath)
        {
            // Keeps only the text before the first carriage return. Output that uses bare "\n"
            // line ends stays whole.
            string versionInfo = ToolchainUtils.GetUtilityVersion(toolPath, "--version");
            string toolVersion = string.Empty;

            // Split the version string from the tool execution
            toolVersion = versionInfo.Split('\r')[0];

            // Remove the tool name from version string.
            string toolName = Path.GetFileName(toolPath);
            // Removes as many characters from the start as the file name is long, once the name
            // appears anywhere in the line. The name's position is not checked.
            if (toolName != null && toolVersion.Contains(toolName))
            {
                toolVersion = toolVersion.Remove(0, toolName.Length);
            }
            toolVersion = toolVersion.TrimStart(' ');

            return toolVersion;
        }

        /// <summary>
        /// This function retrieves the toolchain package and provides its to setup method so that envpath and basepath at toolchaincommon gets set
        /// </summary>
        internal static void SetFlavouredBasePath(IToolchain toolchain, IProjectHandle projectHandle)
        {
            // Setup is skipped when no package is found for the flavour.
            ToolchainPackage tcPackage = GetToolchainPackage(toolchain, projectHandle);
            if (tcPackage != null)
            {
                toolchain.Setup(tcPackage);
            }
        }

        /// <summary>
        /// This function retrieves the toolchain package for a given toolchain and projectHandle
        /// </summary>
        /// <returns>Returns the ToolchainPackage that is active for the project</returns>
        internal static ToolchainPackage GetToolchainPackage(IToolchain toolchain, IProjectHandle projectHandle)
        {
            // Returns null if the toolchain service or its package manager is not available. What
            // Find does with a null or unknown flavour depends on the manager.
            string flavor = projectHandle.GetProperty("ToolchainFlavour");
            IToolchainService toolchainService = ATServiceProvider.ToolchainService;
            if (toolchainService != null)
            {
                IToolchainPackagesManager packagesManager = toolchainService.GetPackagesManager(toolchain.Info.Name);
                if (packagesManager != null)
                {
                    return packagesManager.Find(flavor);
                }
            }
            return null;
        }

        #endregion Static Members
    }
    #endregion Class ToolchainUtilityHelper
}
