namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using global::ObvaFen.Services;
    using Microsoft.VisualStudio.ComponentModelHost;
    using System.Collections.Generic;

    /// <summary>
    /// Project Listener Handler to call "listen" methods from the 'MEF' Parts
    /// Exporting the 'ATProjectListener' Interface for the 'Core' ATProject class
    /// </summary>
    internal static class ATProjectListenerHandler
    {
        #region MEF DISCOVERY HANDLING

        /// <summary>
        /// Exported MEF Objects for ProjectListener
        /// </summary>
        private static IEnumerable<ATProjectListener> listeners;

        /// <summary>
        /// Gets the Listeners, composing them from MEF if required.
        /// </summary>
        private static IEnumerable<ATProjectListener> Listeners
        {
            // Composes lazily on first use; the exports are fetched once and reused, with no
            // locking.
            get
            {
                if (listeners == null)
                {
                    Compose();
                }

                return listeners;
            }
        }

        /// <summary>
        /// Acquires the component model service and gets the project listener MEF Exports from it.
        /// </summary>
        private static void Compose()
        {
            IComponentModel model = ATServiceProvider.GetService<SComponentModel, IComponentModel>();
            // Throws rather than caching an empty result, so the next access tries to compose
            // again.
            if (model == null)
            {
                throw new System.InvalidOperationException("Unable to get the component model service. ATProjectListenerHandler cannot be initialized.");
            }

            // The returned sequence is never null here, so the null checks in the Raise methods
            // cannot return early once composition has succeeded.
            listeners = model.GetExtensions<ATProjectListener>();
        }

        #endregion

        #region "Listen" HANDLING SETUP

        /// <summary>
        /// Raises the on before project upgrade.
        /// </summary>
        /// <param name="upgradeArgs">ProjectUpgradeEventArgs.</param>
        public static void RaiseOnBeforeProjectUpgrade(ProjectUpgradeEventArgs upgradeArgs)
        {
            if (Listeners == null)
            {
                return;
            }

            // 'Listens' from all the Listeners
            foreach (ATProjectListener listener in Listeners)
            {
                // Each listener gets its own copy of the arguments, so a listener that changes
                // ContinueOnFailure affects only how its own failure is handled.
                ProjectUpgradeEventArgs params2 = new ProjectUpgradeEventArgs(
                                                    upgradeArgs.OldVersion,
                                                    upgradeArgs.NewVersion,
                                                    upgradeArgs.Project,
                                                    upgradeArgs.ContinueOnFailure);
                try
                {
                    listener.OnBeforeProjectUpgrade(params2);
                }
                catch (System.Exception)
                {
                    // While it violates best practice to catch the top-level Exception
                    // since at this point we can't distinguish between different errors,
                    // and since we want to allow partner extensions to handle the exception
                    // on ContinueOnFailure, and because we want to preserve a map between the
                    // listener exports and the results, it ensures some well-guarded handling
                    if (!params2.ContinueOnFailure)
                    {
                        // Rethrows only when this listener's copy still disallows continuing; the
                        // listeners after it are then skipped.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the on after project upgrade.
        /// </summary>
        /// <param name="upgradeArgs">ProjectUpgradeEventArgs.</param>
        public static void RaiseOnAfterProjectUpgrade(ProjectUpgradeEventArgs upgradeArgs)
        {
            if (Listeners == null)
            {
                return;
            }

            // 'Listens' from all the Listeners
            foreach (ATProjectListener listener in Listeners)
            {
                ProjectUpgradeEventArgs params2 = new ProjectUpgradeEventArgs(
                                                    upgradeArgs.OldVersion,
                                                    upgradeArgs.NewVersion,
                                                    upgradeArgs.Project,
                                                    upgradeArgs.ContinueOnFailure);
                try
                {
                    listener.OnAfterProjectUpgrade(params2);
                }
                catch (System.Exception)
                {
                    // While it violates best practice to catch the top-level Exception
                    // since at this point we can't distinguish between different errors,
                    // and since we want to allow partner extensions to handle the exception
                    // on ContinueOnFailure, and because we want to preserve a map between the
                    // listener exports and the results, it ensures some well-guarded handling
                    if (!params2.ContinueOnFailure)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the on project created.
        /// </summary>
        /// <param name="createdEventArgs">ProjectCreatedEventArgs.</param>
        public static void RaiseOnProjectCreated(ProjectCreatedEventArgs createdEventArgs)
        {
            if (Listeners == null)
            {
                return;
            }

            // 'Listens' from all the Listeners
            foreach (ATProjectListener listener in Listeners)
            {
                // Unlike the upgrade events, an exception here stops notification and reaches the
                // caller.
                listener.OnProjectCreated(createdEventArgs);
            }
        }

        /// <summary>
        /// Raises the on device changed.
        /// </summary>
        /// <param name="deviceChangedEventArgs">DeviceChangedEventArgs.</param>
        public static void RaiseOnDeviceChanged(DeviceChangedEventArgs deviceChangedEventArgs)
        {
            if (Listeners == null)
            {
                return;
            }

            // 'Listens' from all the Listeners
            foreach (ATProjectListener listener in Listeners)
            {
                listener.OnDeviceChanged(deviceChangedEventArgs);
            }
        }

        /// <summary>
        /// Raises the on before component changed.
        /// </summary>
        /// <param name="componentChangedEventArgs">ComponentChangedEventArgs.</param>
        public static void RaiseOnBeforeComponentChanged(ComponentChangedEventArgs componentChangedEventArgs)
        {
            if (Listeners == null)
            {
                return;
            }
            
            foreach (ATProjectListener listener in Listeners)
            {
                listener.OnBeforeComponentChanged(componentChangedEventArgs);
            }
        }

        /// <summary>
        /// Raises the on after component changed.
        /// </summary>
        /// <param name="componentChangedEventArgs">ComponentChangedEventArgs.</param>
        public static void RaiseOnAfterComponentChanged(ComponentChangedEventArgs componentChangedEventArgs)
        {
            if (Listeners == null)
            {
                return;
            }

            foreach (ATProjectListener listener in Listeners)
            {
                listener.OnAfterComponentChanged(componentChangedEventArgs);
            }
        }
        #endregion
    } // class ATProjectListenerHandler
} // namespace Teltarex.VsIde.AvrStudio.Project.Management
