// Facts about a project that the component manager and packs ask for.
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class ProjectHelper
    {
        /// <summary>
        /// The project selected in the solution explorer, or null.
        /// </summary>
        public static Project GetActiveProject()
        {
            var dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte == null)
            {
                return null;
            }
            var projects = dte.ActiveSolutionProjects as Array;
            return projects != null && projects.Length > 0 ? projects.GetValue(0) as Project : null;
        }

        /// <summary>
        /// The type of the project's toolchain, or null when the toolchain is not installed.
        /// </summary>
        public static string GetCurrentToolchainType(IProjectHandle projectHandle)
        {
            var toolchainService = ATServiceProvider.ToolchainService;
            var toolchain = toolchainService == null ? null : toolchainService.GetDefaultToolchain(projectHandle.ToolchainName);
            return toolchain == null || toolchain.Info == null ? null : toolchain.Info.ToolchainType;
        }

        /// <summary>
        /// The kind of binary the project builds, or null when it builds none.
        /// </summary>
        public static string GetOutputTypeAsString(IProjectHandle projectHandle)
        {
            var artifactType = projectHandle.ArtifactType;
            return artifactType == BuildOutputArtifactType.None ? null : artifactType.ToString();
        }
    }
}
