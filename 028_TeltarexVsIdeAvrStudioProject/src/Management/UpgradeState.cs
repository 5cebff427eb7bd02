/*
 * Records the upgrade progress of a project, namely whether its file has been backed up and what
 * pack infrastructure upgrade is needed. The defaults are false and Notrequired.
 */
using System.Windows.Forms;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class UpgradeState
    {
        public UpgradeState()
        {
            ProjectFileBackedup = false;
            UpgradeToPackInfraState = PackInfrastructureUpgradeState.Notrequired;
        }

        public bool ProjectFileBackedup { get; set; }

        public PackInfrastructureUpgradeState UpgradeToPackInfraState { get; set; }

        public enum PackInfrastructureUpgradeState
        {
            Notrequired,

            Required,

            Upgraded,
        }
    }
}
