namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Interface for a class that performs project upgrade tasks (if any).
    /// </summary>
    public interface IProjectFileUpgrader
    {
        /// <summary>
        /// Gets or sets a value indicating whether the project file needs to be backed up
        /// before any changes are written to it.
        /// </summary>
        bool RequiresBackup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a project loaded via an import statement
        /// needs to be modified.
        /// </summary>
        bool IsImportSequence { get; set; }

        /// <summary>
        /// Gets the version that applies to the original project file.
        /// </summary>
        AvrProjectVersion OldVersion { get; }

        /// <summary>
        /// Gets the version that needs to be written to the project file.
        /// </summary>
        AvrProjectVersion NewVersion { get; }

        /// <summary>
        /// Upgrade the project file from <see cref="OldVersion"/> to <see cref="NewVersion"/>.
        /// </summary>
        /// <param name="projectNode">The avr project node.</param>
        /// <param name="previousUpgradeState">
        /// The state returned by a previous project upgradation step.
        /// This will be used to compound the requirements of the , if the upgradation is a multi-step process.
        /// </param>
        /// <returns>
        /// A combined <see cref="UpgradeState"/> indicating the project upgrade requirements.
        /// </returns>
        UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState);
    }
}
