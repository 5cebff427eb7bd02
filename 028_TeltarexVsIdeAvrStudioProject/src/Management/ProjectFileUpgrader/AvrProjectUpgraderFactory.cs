using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    /// <summary>
    /// Provides a factory to create upgrader based on version. 
    /// </summary>
    public static class AvrProjectUpgraderFactory
    {
        /// <summary>
        /// AVRStudio5 Beta1 [Private Release] project version
        /// </summary>
        public static AvrProjectVersion AvrBeta1ReleaseProjectVersion { get { return new AvrProjectVersion("1.0"); } }

        /// <summary>
        /// Avr Studio 5 [Beta 2 release] project version
        /// </summary>
        public static AvrProjectVersion AvrBeta2ReleaseProjectVersion { get { return new AvrProjectVersion("1.1"); } }

        /// <summary>
        /// Avr 5.0 Release project version
        /// </summary>
        public static AvrProjectVersion Avr5Dot0ReleaseProjectVersion { get { return new AvrProjectVersion("5.0"); } }

        /// <summary>
        /// Avr 5.1 Release project version
        /// </summary>
        public static AvrProjectVersion Avr5Dot1ReleaseProjectVersion { get { return new AvrProjectVersion("5.1"); } }

        /// <summary>
        /// Avr 6.0 Beta project version
        /// </summary>
        public static AvrProjectVersion Avr6Dot0BetaProjectVersion { get { return new AvrProjectVersion("6.0");}}

        /// <summary>
        /// Avr 6.1 Release project version
        /// </summary>
        public static AvrProjectVersion Avr6Dot1ProjectVersion { get { return new AvrProjectVersion("6.1"); } }

        /// <summary>
        /// Avr 6.2 Release project version
        /// </summary>
        public static AvrProjectVersion Avr6Dot2ProjectVersion { get { return new AvrProjectVersion("6.2"); } }

        /// <summary>
        /// Avr 7.0 Beta project version
        /// </summary>
        public static AvrProjectVersion Avr7Dot0BetaProjectVersion { get { return new AvrProjectVersion("7.0"); } }

        /// <summary>
        /// Retrieved the required upgraders based on current project version
        /// </summary>
        /// <param name="currentAvrProjectVersion">The Current Avr Project Version</param>
        /// <param name="importSequence">Import Sequence flag</param>
        /// <returns></returns>
        public static IEnumerable<IProjectFileUpgrader> GetRequiredUpgraders(AvrProjectVersion currentAvrProjectVersion, bool importSequence)
        {
            // Upgraders are collected newest-first and then reversed, so they run from oldest to
            // newest. Each check returns as soon as the current version reaches that step's source
            // version.
            List<IProjectFileUpgrader> upgradersList = new List<IProjectFileUpgrader>();

            // A project at 7.0 or later gets an empty list.
            if (currentAvrProjectVersion >= Avr7Dot0BetaProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            upgradersList.Add(new AvrProject6Dot2To7Dot0BetaUpgrader() { IsImportSequence = importSequence });

            if (currentAvrProjectVersion >= Avr6Dot2ProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            upgradersList.Add(new AvrProject6Dot1To6Dot2ReleaseUpgrader() { IsImportSequence = importSequence });

            if (currentAvrProjectVersion >= Avr6Dot1ProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            upgradersList.Add(new AvrProject6Dot0To6Dot1ReleaseUpgrader() { IsImportSequence = importSequence });

            if (currentAvrProjectVersion >= Avr6Dot0BetaProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            upgradersList.Add(new AvrProject5Dot1To6Dot0BetaUpgrader() { IsImportSequence = importSequence });

            if (currentAvrProjectVersion >= Avr5Dot1ReleaseProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            upgradersList.Add(new AvrProject5Dot0To5Dot1ReleaseUpgrader() { IsImportSequence = importSequence });

            if (currentAvrProjectVersion >= Avr5Dot0ReleaseProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            upgradersList.Add(new AvrProjectBeta2To5Dot0ReleaseUpgrader() { IsImportSequence = importSequence });

            if (currentAvrProjectVersion >= AvrBeta2ReleaseProjectVersion)
            {
                return ReversedUpgraders(upgradersList);
            }
            // Projects older than Beta2 (1.0, or no version at all) first need the Beta1 to Beta2
            // step, once.
            upgradersList.Add(new AvrProjectBeta1ToBeta2Upgrader() { IsImportSequence = importSequence });
            return ReversedUpgraders(upgradersList);
        }

        /// <summary>
        /// Reverses the list in place. Only the first upgrader to run is flagged RequiresBackup,
        /// and an empty list gets no flag.
        /// </summary>
        private static IEnumerable<IProjectFileUpgrader> ReversedUpgraders(List<IProjectFileUpgrader> upgraders)
        {
            upgraders.Reverse();
            if (upgraders.Any())
            {
                upgraders[0].RequiresBackup = true;
            }
            return upgraders;
        }
    }
}
