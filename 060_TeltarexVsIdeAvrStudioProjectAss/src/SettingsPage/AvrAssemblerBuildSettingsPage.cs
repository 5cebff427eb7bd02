/*
 * Build settings page for assembler projects that reports the build artifact from the project's
 * assembler toolchain. GetCurrentBuildArtifact looks up the toolchain through the toolchain
 * service by the project's ToolchainName and ToolchainFlavour properties. It wraps the assembler's
 * output file prefix as the artifact extension and returns null when no assembler toolchain is
 * available.
 */
using System;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler.SettingsPage
{
    public class AvrAssemblerBuildSettingsPage : AvrBuildSettingsPage
    {
        protected override IAsBuildArtifact GetCurrentBuildArtifact()
        {
            IAssemblerToolchain toolchain = GetToolchain() as IAssemblerToolchain;
            if (toolchain != null)
            {
                // The assembler's OutputFilePrefix becomes the artifact's Extension.
                return new AssemblerBuildArtifact(toolchain.Assembler.OutputFilePrefix);
            }
            return null;
        }

        IToolchain GetToolchain()
        {
            IToolchainService toolchainService = ATServiceProvider.ToolchainService;
            // Without a toolchain service the method returns null, and GetCurrentBuildArtifact
            // then returns null too.
            if(toolchainService != null)
            {
                string toolchainName = ProjectMgr.GetProjectProperty("ToolchainName");
                string toolchainFlavor = ProjectMgr.GetProjectProperty("ToolchainFlavour");
                IAssemblerToolchain toolchain = toolchainService.GetAssemblerToolchain(toolchainName,toolchainFlavor);
                if (toolchain != null)
                {
                    return toolchain;
                }
                else
                {
                    // A failed lookup throws instead of returning null, so the exception reaches
                    // the caller of GetCurrentBuildArtifact.
                    throw new NullReferenceException(string.Format("Failed to get the toolchain by name {0}", toolchainName));
                }
            }

            return null;
        }

    }

    /// <summary>
    /// Artifact whose type is always Executable, whose output prefix is always empty and which
    /// never allows a change; only the extension varies.
    /// </summary>
    public class AssemblerBuildArtifact : IAsBuildArtifact
    {
        string _outputExtn = string.Empty;

        public AssemblerBuildArtifact(string outputExtn)
        {
            _outputExtn = outputExtn;
        }

        public string ArtifactType
        {
            get
            {
                return BuildOutputArtifactType.Executable.ToString();
            }

            set
            {
                //ignore
            }
        }

        public string ArtifactOutputPrefix
        {
            get
            {
                //ignore
                return string.Empty;
            }
        }

        public string Extension
        {
            get
            {
                return _outputExtn;
            }
        }

        public bool AllowArtifactChange
        {
            get
            {
                return false;
            }
        }
    }
}
