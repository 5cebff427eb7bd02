/*
 * Moves a project from the 6.1 to the 6.2 format without changing its content: it takes the
 * base-class backup, stamps 6.2 as the project version and saves.
 */
using Teltarex.VsIde.AvrStudio.Project.Properties;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProject6Dot1To6Dot2ReleaseUpgrader : AvrProjectBaseUpgrader,IProjectFileUpgrader
    {
        #region Properties

        public AvrProjectVersion OldVersion
        {
            get { return AvrProjectUpgraderFactory.Avr6Dot1ProjectVersion; }
        }

        public AvrProjectVersion NewVersion { get { return AvrProjectUpgraderFactory.Avr6Dot2ProjectVersion; } }

        #endregion

        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {
            // The state returned by TakeBackup is passed back to the caller as is.
            UpgradeState upgradeState = TakeBackup(projectNode, OldVersion, NewVersion, previousUpgradeState);
            projectNode.SetProjectProperty(ProjectPropertyNames.ProjectVersion, NewVersion.ToString());
            projectNode.SaveProject();
            return upgradeState;
        }
    }
}
