/*
 * Replaces the package's base SolutionListenerForProjectEvents with
 * SolutionListenerForProjectEventsEx after base initialization.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using Microsoft.VisualStudio.Project;

    /// <summary>
    /// Intercept package for Teltarex Studio to change <see cref="SolutionListenerForProjectEvents"/>
    /// to new <see cref="SolutionListenerForProjectEventsEx"/>.
    /// </summary>
    public abstract class ProjectPackageEx : ProjectPackage
    {
        protected override void Initialize()
        {
            base.Initialize();
            // If several base listeners are present, only the last one found is removed. Removal
            // waits until after the loop so the collection isn't changed while it is being
            // enumerated.
            SolutionListenerForProjectEvents removeOriginalListener = null;

            foreach (SolutionListener listener in this.SolutionListeners)
            {
                SolutionListenerForProjectEvents newListener = listener as SolutionListenerForProjectEvents;
                if (newListener != null)
                {
                    removeOriginalListener = newListener;
                }
            }

            if (removeOriginalListener != null)
            {
                this.SolutionListeners.Remove(removeOriginalListener);
                removeOriginalListener.Dispose();
            }

            // The new listener is added before Init, and because it is added after the scan it is
            // never the one removed.
            SolutionListenerForProjectEventsEx eventListener = new SolutionListenerForProjectEventsEx(this);
            this.SolutionListeners.Add(eventListener);
            eventListener.Init();
        }
    }
}
