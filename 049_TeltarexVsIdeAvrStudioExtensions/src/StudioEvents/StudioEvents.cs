/*
 * Provides one lazily created StudioEvents object shared through Instance, and holds private
 * handlers with the signatures of project-created and device-changed events; both handler bodies
 * do nothing.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.StudioEvents
{
    /// <summary>
    /// Holds the handlers for studio project events.
    /// </summary>
    public class StudioEvents
    {
        #region Singleton
        private static readonly object LockObject = new object();
        private static StudioEvents _instance = null;

        public static StudioEvents Instance
        {
            get
            {
                // Every read of Instance takes the lock, so two threads arriving together cannot
                // both see null and construct separate objects.
                lock (LockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new StudioEvents();
                    }
                    // else : The object is created by the previous thread
                    return _instance;
                }
            }
        }

        #endregion

        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private StudioEvents()
        {

        }

        #region Event Subscribers

        private void StudioEventsService_OnProjectCreated(object sender, ProjectCreatedEventArgs e)
        {
        }


        private void StudioEventsServiceDeviceChangedInProject(object sender, DeviceChangedEventArgs e)
        {
        }
        #endregion
    }
}
