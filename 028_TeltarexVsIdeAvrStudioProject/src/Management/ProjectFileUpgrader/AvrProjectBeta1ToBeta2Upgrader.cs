/*
 * Moves a project from beta 1 to beta 2 by filling OutputType with Executable and ProjectVersion
 * with the beta 2 version only where they are empty, then saving; the upgrade state passes through
 * unchanged.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProjectBeta1ToBeta2Upgrader : AvrProjectBaseUpgrader, IProjectFileUpgrader
    {
        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {
            AvrProjectUpgradeHelper.SetValueIfNotExist(projectNode, "OutputType", "Executable");
            // An existing ProjectVersion value is kept here, whereas the 5.1 and beta 2 upgraders
            // overwrite it.
            AvrProjectUpgradeHelper.SetValueIfNotExist(projectNode, "ProjectVersion", NewVersion.ToString());

            projectNode.SaveProject();

            return previousUpgradeState;
        }


        public AvrProjectVersion OldVersion
        {
            get { return AvrProjectUpgraderFactory.AvrBeta1ReleaseProjectVersion; }
        }

        public AvrProjectVersion NewVersion
        {
            get { return AvrProjectUpgraderFactory.AvrBeta2ReleaseProjectVersion; }
        }
    }
}
