/*
 * Converts imported settings into a "Gcc8" project and maps the project-level toolchain settings
 * onto it. UpdateProjectLevelToolchainSettings resolves a toolchain name and then picks a
 * toolchain package. With no compiler path it takes the package manager's default; otherwise it
 * builds a package from the path's directory and registers it with the manager. It then stores the
 * package name in the project's ToolchainFlavour property. TryGetx86Path adjusts a compiler
 * directory that does not exist on disk.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.Win32;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.Framework;
using ProjectImporter.Core.Logging;
using ProjectImporter.Core.ProjectConfig;
using ObvaFen.Utilities;
using ObvaFen.Extensibility.Toolchain;
using Microsoft.VisualStudio.Project;
using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public class AVRGccConversionTarget : AVRConversionTarget
    {
        public AVRGccConversionTarget(IAVRSolution solution, ConversionSettings settings, ImportSummaryLogger logger)
            : base(solution, settings, logger)
        {
        }

        public override void CreateProject()
        {
            AvrProjectFactoryRegistrar.Register();
            Project = AvrProjectFactory.Create("Gcc8");
        }

        public override void UpdateProjectLevelToolchainSettings(AvrStudio5ProjectLevelToolchainSettings settings)
        {
            // The node is looked up from the solution; when it is null the method changes nothing.
            AvrProjectNode AvrGccProject = solution.GetProjectNode(Project);
           
            if (AvrGccProject != null)
            {
                // The toolchain name is resolved from the old "com.Teltarex.AVRGCC8" identifier
                // with C as the language.
                var toolchainName = ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.AVRGCC8", global::ObvaFen.Extensibility.Toolchain.Language.C.ToString(), "");

                // This flavour name is replaced when settings.UseWinAvr is true, and it matters
                // only when a package is built from an explicit path.
                string toolchainFlavour = "AS4_AvrGcc";

                if (settings.UseWinAvr)
                {
                    toolchainFlavour = "WinAVR";
                }

                // Get the ToolchainPackage object
                ToolchainPackage toolchainPackage = null;

                // With no compiler path no package is created; if DefaultPackage is null,
                // ToolchainFlavour is left untouched.
                if (string.IsNullOrEmpty(settings.AvrgccPath))
                {
                    toolchainPackage = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).DefaultPackage;
                }
                else
                { 
                    // For example, a compiler at C:\Program Files\tools\bin\avr-gcc.exe gives
                    // C:\Program Files\tools\bin.
                    var binDir = Path.GetDirectoryName(settings.AvrgccPath);

                    // Only a non-empty directory that is missing on disk is rewritten; an existing
                    // one is kept as given.
                    if (!String.IsNullOrEmpty(binDir) && !Directory.Exists(binDir))
                    {
                        binDir = TryGetx86Path(binDir);
                    }

                    toolchainPackage = new ToolchainPackage(toolchainFlavour, binDir, false);

                    try
                    {
                        // An InvalidOperationException from Add is swallowed, and the new package
                        // is still used to set ToolchainFlavour below.
                        ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).Add(toolchainPackage);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }

                if (toolchainPackage != null)
                {
                    AvrGccProject.SetProjectProperty("ToolchainFlavour", toolchainPackage.Name);
                }
            }
        }

        /// <summary>
        /// Rewrites "Program Files" to "Program Files (x86)" only on a 64-bit OS and only when
        /// "(x86)" is absent. For example, C:\Program Files\bin becomes C:\Program Files (x86)\bin;
        /// null, empty and other paths come back unchanged, and the result is not checked for
        /// existence.
        /// </summary>
        private string TryGetx86Path(string path)
        {
            try
            {
                string ProgramFiles = "Program Files";
                if (!string.IsNullOrEmpty(path) && path.Contains(ProgramFiles) && !path.Contains("(x86)") && Environment.Is64BitOperatingSystem )
                {
                    path = path.Replace(ProgramFiles, "Program Files (x86)");
                    return path;
                }
                return path;
            }
            catch (Exception)
            {
            }
            return path;
        }

        /// <summary>
        /// Reads InstallDir from a current-user registry subkey; a missing key or value throws
        /// inside the try, so the result stays an empty string.
        /// </summary>
        private static string GetInstallDir5Dot0()
        {
            string InstallDir = "InstallDir";
            string installdir = string.Empty;
            using (RegistryKey regkeyCurrentUser = Registry.CurrentUser)
            {
                try
                {
                    using (RegistryKey key = regkeyCurrentUser.OpenSubKey("SOFTWARE\\Teltarex\\AvrStudio\\5.0_Config"))
                    {
                        installdir = key.GetValue(InstallDir).ToString();
                    }
                }
                catch
                { }
            }

            return installdir;
        }
    }
}
