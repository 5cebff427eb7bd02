/*
 * Moves a project from beta 2 to the 5.0 release. It adds the language property and, when none is
 * set, a ToolchainName taken from the legacy toolchain, then saves. It then defaults
 * UseGlobalToolchain to True, overwrites ProjectVersion and saves again; the upgrade state is
 * returned unchanged.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProjectBeta2To5Dot0ReleaseUpgrader : AvrProjectBaseUpgrader, IProjectFileUpgrader
    {
        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {            
            projectNode.AddLanguageProperty();
            AvrProjectUpgradeHelper.SetValueIfNotExist(projectNode, "ToolchainName", projectNode.GetLegacyToolchainName());
            projectNode.SaveProject();

            // true.ToString() stores "True", and an existing value is left alone.
            AvrProjectUpgradeHelper.SetValueIfNotExist(projectNode, "UseGlobalToolchain", true.ToString());
            projectNode.SetProjectProperty("ProjectVersion", NewVersion.ToString());

            projectNode.SaveProject();

            return previousUpgradeState;
        }

        public AvrProjectVersion OldVersion
        {
            get { return AvrProjectUpgraderFactory.AvrBeta2ReleaseProjectVersion; }
        }

        public AvrProjectVersion NewVersion
        {
            get { return AvrProjectUpgraderFactory.Avr5Dot0ReleaseProjectVersion; }
        }
    }
}
