/*
 * Shared base for the version upgraders that holds the backup and import flags and asks whether to
 * back up the project before upgrading.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProjectBaseUpgrader
    {
        public bool RequiresBackup
        {
            get;
            set;
        }

        public bool IsImportSequence
        {
            get;
            set;
        }

        public UpgradeState TakeBackup(AvrProjectNode projectNode, AvrProjectVersion oldVersion, AvrProjectVersion newVersion, UpgradeState previousUpgradeState)
        {
            // No dialog is shown when no backup is required, during an import, or once an earlier
            // step has already backed up the file.
            if (!RequiresBackup || IsImportSequence || previousUpgradeState.ProjectFileBackedup == true)
            {
                return previousUpgradeState;
            }

            var msgBoxResult = AvrProjectUpgradeHelper.TakeBackupOfProjectFile(projectNode, oldVersion, newVersion);

            if (msgBoxResult == null)
                return previousUpgradeState;

            UpgradeState upgradeState = previousUpgradeState;
            upgradeState.ProjectFileBackedup = msgBoxResult.UpgradeProject;

            // Pack infrastructure becomes Required only if the user ticked it and it is not
            // already Upgraded.
            if (msgBoxResult.UpdateToPackInfra && previousUpgradeState.UpgradeToPackInfraState != UpgradeState.PackInfrastructureUpgradeState.Upgraded)
                upgradeState.UpgradeToPackInfraState = UpgradeState.PackInfrastructureUpgradeState.Required;

            return upgradeState;
        }
    }
}
