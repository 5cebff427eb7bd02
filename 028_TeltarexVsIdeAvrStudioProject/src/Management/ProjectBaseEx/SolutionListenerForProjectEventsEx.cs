/*
 * Listens for solution project-open notifications and raises AfterProjectFileOpened with
 * AfterProjectFileOpenedEventArgsEx carrying the project's canonical root name. ProjectNodeEx
 * compares that name against its own FileName.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using System;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell.Interop;

    using IServiceProvider = System.IServiceProvider;

    /// <summary>
    /// This class intends to create use AfterProjectFileOpenedEventArgsEx to communicate
    /// project file name to ProjectNode.
    /// </summary>
    internal class SolutionListenerForProjectEventsEx : SolutionListenerForProjectEvents, IProjectEvents
    {
        /// <summary>
        /// Hides the base event with new, so only handlers attached through this type receive these
        /// Ex arguments.
        /// </summary>
        public new event EventHandler<AfterProjectFileOpenedEventArgs> AfterProjectFileOpened;

        internal SolutionListenerForProjectEventsEx(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public override int OnAfterOpenProject(IVsHierarchy hierarchy, int added)
        {
            IProjectEventsListener projectEventsListener = hierarchy as IProjectEventsListener;
            // Only hierarchies that implement IProjectEventsListener and report
            // IsProjectEventsListener raise the event; S_OK is returned either way.
            if (projectEventsListener != null && projectEventsListener.IsProjectEventsListener)
            {
                RaiseAfterProjectFileOpened((0 != added), hierarchy);
            }

            return VSConstants.S_OK;
        }

        private void RaiseAfterProjectFileOpened(bool added, IVsHierarchy hierarchy)
        {
            string canonicalName = this.GetCanonicalName(hierarchy);
            // The handler is copied to a local so that a concurrent unsubscribe between the null
            // check and the call can't cause a null invocation.
            EventHandler<AfterProjectFileOpenedEventArgs> eventHandler = this.AfterProjectFileOpened;
            if (eventHandler != null)
            {
                eventHandler(this, new AfterProjectFileOpenedEventArgsEx(added, canonicalName));
            }
        }

        private string GetCanonicalName(IVsHierarchy hierarchy)
        {
            // A null hierarchy yields an empty file name.
            if (hierarchy == null)
            {
                return string.Empty;
            }

            string projectFileName;
            hierarchy.GetCanonicalName(
                VSConstants.VSITEMID_ROOT,
                out projectFileName
                );

            return projectFileName;
        }
    }
}
