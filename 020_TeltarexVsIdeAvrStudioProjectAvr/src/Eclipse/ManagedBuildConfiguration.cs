/*
 * Holds what CProject builds for one configuration: source tree, tool chain, artifact and per-file
 * settings, plus whether the .cproject version is supported. Only the source tree is fixed at
 * construction; the rest is assigned afterwards.
 */
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
    public class ManagedBuildConfiguration
    {
        public bool IsSupportedVersion { get; set; }

        public string Name { get; set; }

        public SourceTree SourceTree { get; private set; }

        public ManagedArtifactInfo ArtifactInfo { get; internal set; }

        public ManagedToolChainInfo ToolChainInfo { get; internal set; }

        public ManagedOptionsInfo OptionsInfo { get; internal set; }

        public ManagedFileLevelToolChainInfo FileLevelToolChainInfo { get; internal set; }

        public ManagedBuildConfiguration(SourceTree sourceTree)
        {
            SourceTree = sourceTree;
        }
    }
}
