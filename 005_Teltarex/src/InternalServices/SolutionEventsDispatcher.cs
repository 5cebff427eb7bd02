/*
 * Tracks open projects through a single shared instance subscribed to solution events. After
 * Initialize registers it with the shell, OnAfterOpenProject wraps each opened hierarchy in a
 * Project, marks it loaded, stores it and raises EventsManager.ProjectLoaded. OnBeforeCloseProject
 * finds the stored wrapper for that hierarchy, marks it unloaded, removes it and raises
 * ProjectUnloaded. The other solution callbacks only return S_OK.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.Shell;


namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    public class SolutionEventsDispatcher : IVsSolutionEvents
    {
        private static SolutionEventsDispatcher solutionEventsDispatcher = new SolutionEventsDispatcher();

        public static SolutionEventsDispatcher Instance
        {
            get { return solutionEventsDispatcher; }
        }
        private uint pdwCookie;

        private List<Project> loadedProjects = new List<Project>();
        
        /// <summary>
        /// Project events arrive only after this runs. If the solution service is unavailable,
        /// nothing is subscribed; if the subscription fails, it throws.
        /// </summary>
        public void Initialize()
        {
            IVsSolution vsSolution = ShellServices.IVsSolution();
            if (null != vsSolution)
            {
                ErrorHandler.ThrowOnFailure(vsSolution.AdviseSolutionEvents(this, out pdwCookie));
            }
        }

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            // Creating the Project also subscribes it to that hierarchy's item events.
            var project = new Project(pHierarchy);
            project.IsLoaded = true;

            loadedProjects.Add(project);

            EventsManager.RaiseProjectLoaded(new ProjectEventArgs { Project = project});
            
            return VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            // Matches by hierarchy reference, so a hierarchy that was never stored here, or was
            // already removed, raises nothing.
            var project = loadedProjects.Find(proj => proj.ProjectHierarchy == pHierarchy);
            if (project != null)
            {
                project.IsLoaded = false;
                loadedProjects.Remove(project);

                EventsManager.RaiseProjectUnloaded(new ProjectEventArgs { Project = project });
            }
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Hands out the live list, not a snapshot, so callers see later additions and removals.
        /// </summary>
        internal IEnumerable<Project> GetLoadedProjects()
        {
            return loadedProjects;
        }
    }
}
