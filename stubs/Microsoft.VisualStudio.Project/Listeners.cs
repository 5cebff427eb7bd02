// Stand-in for the managed project framework (outside code, not served by any registry):
// the listeners that hook the project system to the shell's solution, build, document and selection events.
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = System.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public class AfterProjectFileOpenedEventArgs : EventArgs
    {
        public AfterProjectFileOpenedEventArgs(bool added)
        {
            Added = added;
        }

        public bool Added { get; private set; }
    }

    public class ActiveConfigurationChangedEventArgs : EventArgs
    {
        public ActiveConfigurationChangedEventArgs(IVsHierarchy hierarchy)
        {
            Hierarchy = hierarchy;
        }

        public IVsHierarchy Hierarchy { get; private set; }
    }

    public interface IProjectEvents
    {
        /// <summary>
        /// Only the open event is declared here; the framework's interface also has
        /// BeforeProjectFileClosed, which its project-events listener raises when a project closes,
        /// so nothing is raised on close in this stub.
        /// </summary>
        event EventHandler<AfterProjectFileOpenedEventArgs> AfterProjectFileOpened;
    }

    public interface IProjectEventsListener
    {
        bool IsProjectEventsListener { get; set; }
    }

    /// <summary>Base of the listeners of the solution's events; Init advises the solution.</summary>
    public abstract class SolutionListener : IVsSolutionEvents3, IVsSolutionEvents4, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IVsSolution solution;
        private uint eventsCookie;

        protected SolutionListener(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            solution = serviceProvider == null ? null : serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
        }

        protected IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }

        protected IVsSolution Solution
        {
            get { return solution; }
        }

        public void Init()
        {
            if (solution != null && eventsCookie == 0)
            {
                ErrorHandler.ThrowOnFailure(solution.AdviseSolutionEvents(this, out eventsCookie));
            }
        }

        public virtual int OnAfterCloseSolution(object reserved) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterClosingChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterLoadProject(IVsHierarchy stubHierarchy, IVsHierarchy realHierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterMergeSolution(object pUnkReserved) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterOpenProject(IVsHierarchy hierarchy, int added) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterOpenSolution(object pUnkReserved, int fNewSolution) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterOpeningChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeCloseProject(IVsHierarchy hierarchy, int removed) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeCloseSolution(object pUnkReserved) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeClosingChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeOpeningChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeUnloadProject(IVsHierarchy realHierarchy, IVsHierarchy rtubHierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryCloseProject(IVsHierarchy hierarchy, int removing, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryCloseSolution(object pUnkReserved, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterAsynchOpenProject(IVsHierarchy hierarchy, int added) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterChangeProjectParent(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterRenameProject(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryChangeProjectParent(IVsHierarchy hierarchy, IVsHierarchy newParentHier, ref int cancel) { return VSConstants.E_NOTIMPL; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && solution != null && eventsCookie != 0)
            {
                solution.UnadviseSolutionEvents(eventsCookie);
                eventsCookie = 0;
            }
        }
    }

    /// <summary>Raises AfterProjectFileOpened for the projects that listen for it.</summary>
    public class SolutionListenerForProjectEvents : SolutionListener, IProjectEvents
    {
        public SolutionListenerForProjectEvents(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public event EventHandler<AfterProjectFileOpenedEventArgs> AfterProjectFileOpened;

        public override int OnAfterOpenProject(IVsHierarchy hierarchy, int added)
        {
            IProjectEventsListener listener = hierarchy as IProjectEventsListener;
            if (listener != null && listener.IsProjectEventsListener)
            {
                EventHandler<AfterProjectFileOpenedEventArgs> handler = AfterProjectFileOpened;
                if (handler != null)
                {
                    handler(this, new AfterProjectFileOpenedEventArgs(added != 0));
                }
            }
            return VSConstants.S_OK;
        }
    }

    /// <summary>
    /// Hands the open of a project of this framework on to its node: a node that no project-events
    /// listener serves (not made by a factory of a package) gets its after-open handling here, so each
    /// node handles its open once. Constructing it joins it to the package's solution listeners.
    /// </summary>
    public class SolutionListenerForProjectOpen : SolutionListener
    {
        public SolutionListenerForProjectOpen(ProjectPackage package)
            : base(package)
        {
            package.SolutionListeners.Add(this);
            Init();
        }

        public override int OnAfterOpenProject(IVsHierarchy hierarchy, int added)
        {
            ProjectNode node = hierarchy as ProjectNode;
            if (node != null && !node.IsProjectEventsListener)
            {
                node.HandleAfterProjectOpen(this, new AfterProjectFileOpenedEventArgs(added != 0));
            }
            return VSConstants.S_OK;
        }
    }

    /// <summary>Base of the listeners of the solution build manager's events.</summary>
    public abstract class UpdateSolutionEventsListener : IVsUpdateSolutionEvents3, IVsUpdateSolutionEvents2, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IVsSolutionBuildManager2 buildManager;
        private uint cookie;
        private uint cookie3;

        protected UpdateSolutionEventsListener(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            buildManager = serviceProvider == null ? null : serviceProvider.GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
            if (buildManager != null)
            {
                ErrorHandler.ThrowOnFailure(buildManager.AdviseUpdateSolutionEvents(this, out cookie));
                IVsSolutionBuildManager3 manager3 = buildManager as IVsSolutionBuildManager3;
                if (manager3 != null)
                {
                    ErrorHandler.ThrowOnFailure(manager3.AdviseUpdateSolutionEvents3(this, out cookie3));
                }
            }
        }

        protected IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }

        public virtual int OnActiveProjectCfgChange(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_Begin(ref int cancelUpdate) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_Cancel() { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_Done(int succeeded, int modified, int cancelCommand) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_StartUpdate(ref int cancelUpdate) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateProjectCfg_Begin(IVsHierarchy hierarchy, IVsCfg configProject, IVsCfg configSolution, uint action, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateProjectCfg_Done(IVsHierarchy hierarchy, IVsCfg configProject, IVsCfg configSolution, uint action, int success, int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterActiveSolutionCfgChange(IVsCfg oldActiveSlnCfg, IVsCfg newActiveSlnCfg) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeActiveSolutionCfgChange(IVsCfg oldActiveSlnCfg, IVsCfg newActiveSlnCfg) { return VSConstants.E_NOTIMPL; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && buildManager != null)
            {
                if (cookie != 0)
                {
                    buildManager.UnadviseUpdateSolutionEvents(cookie);
                    cookie = 0;
                }
                IVsSolutionBuildManager3 manager3 = buildManager as IVsSolutionBuildManager3;
                if (manager3 != null && cookie3 != 0)
                {
                    manager3.UnadviseUpdateSolutionEvents3(cookie3);
                    cookie3 = 0;
                }
            }
        }
    }

    /// <summary>Base of the listeners of the project documents tracker's events (adds, removes, renames).</summary>
    public abstract class ProjectDocumentsListener : IVsTrackProjectDocumentsEvents2, IDisposable
    {
        private readonly IVsTrackProjectDocuments2 projectDocTracker;
        private uint eventsCookie;

        protected ProjectDocumentsListener(ServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
            projectDocTracker = serviceProvider == null ? null : serviceProvider.GetService(typeof(SVsTrackProjectDocuments)) as IVsTrackProjectDocuments2;
        }

        protected ServiceProvider ServiceProvider { get; private set; }

        public void Init()
        {
            if (projectDocTracker != null && eventsCookie == 0)
            {
                ErrorHandler.ThrowOnFailure(projectDocTracker.AdviseTrackProjectDocumentsEvents(this, out eventsCookie));
            }
        }

        public virtual int OnAfterAddDirectoriesEx(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSADDDIRECTORYFLAGS[] rgFlags) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterAddFilesEx(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSADDFILEFLAGS[] rgFlags) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterRemoveDirectories(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSREMOVEDIRECTORYFLAGS[] rgFlags) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterRemoveFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSREMOVEFILEFLAGS[] rgFlags) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterRenameDirectories(int cProjects, int cDirs, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, VSRENAMEDIRECTORYFLAGS[] rgFlags) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterRenameFiles(int cProjects, int cFiles, IVsProject[] projects, int[] firstIndices, string[] oldFileNames, string[] newFileNames, VSRENAMEFILEFLAGS[] flags) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterSccStatusChanged(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, uint[] rgdwSccStatus) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryAddDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYADDDIRECTORYFLAGS[] rgFlags, VSQUERYADDDIRECTORYRESULTS[] pSummaryResult, VSQUERYADDDIRECTORYRESULTS[] rgResults) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryAddFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYADDFILEFLAGS[] rgFlags, VSQUERYADDFILERESULTS[] pSummaryResult, VSQUERYADDFILERESULTS[] rgResults) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryRemoveDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYREMOVEDIRECTORYFLAGS[] rgFlags, VSQUERYREMOVEDIRECTORYRESULTS[] pSummaryResult, VSQUERYREMOVEDIRECTORYRESULTS[] rgResults) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryRemoveFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYREMOVEFILEFLAGS[] rgFlags, VSQUERYREMOVEFILERESULTS[] pSummaryResult, VSQUERYREMOVEFILERESULTS[] rgResults) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryRenameDirectories(IVsProject pProject, int cDirs, string[] rgszMkOldNames, string[] rgszMkNewNames, VSQUERYRENAMEDIRECTORYFLAGS[] rgFlags, VSQUERYRENAMEDIRECTORYRESULTS[] pSummaryResult, VSQUERYRENAMEDIRECTORYRESULTS[] rgResults) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryRenameFiles(IVsProject pProject, int cFiles, string[] rgszMkOldNames, string[] rgszMkNewNames, VSQUERYRENAMEFILEFLAGS[] rgFlags, VSQUERYRENAMEFILERESULTS[] pSummaryResult, VSQUERYRENAMEFILERESULTS[] rgResults) { return VSConstants.E_NOTIMPL; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && projectDocTracker != null && eventsCookie != 0)
            {
                projectDocTracker.UnadviseTrackProjectDocumentsEvents(eventsCookie);
                eventsCookie = 0;
            }
        }
    }

    /// <summary>Base of the listeners of the shell's selection events.</summary>
    public abstract class SelectionListener : IVsSelectionEvents, IDisposable
    {
        private readonly IVsMonitorSelection monSel;
        private uint eventsCookie;

        protected SelectionListener(ServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
            monSel = serviceProvider == null ? null : serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
        }

        protected ServiceProvider ServiceProvider { get; private set; }

        public void Init()
        {
            if (monSel != null && eventsCookie == 0)
            {
                ErrorHandler.ThrowOnFailure(monSel.AdviseSelectionEvents(this, out eventsCookie));
            }
        }

        public virtual int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive) { return VSConstants.E_NOTIMPL; }
        public virtual int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew) { return VSConstants.E_NOTIMPL; }
        public virtual int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew) { return VSConstants.E_NOTIMPL; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && monSel != null && eventsCookie != 0)
            {
                monSel.UnadviseSelectionEvents(eventsCookie);
                eventsCookie = 0;
            }
        }
    }

    public static class NativeMethods
    {
        public const int WM_KEYFIRST = 0x0100;
        public const int WM_KEYLAST = 0x0108;
        public const int WM_MOUSEFIRST = 0x0200;
        public const int WM_MOUSELAST = 0x020D;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool IsDialogMessageA(IntPtr hDlg, ref Microsoft.VisualStudio.OLE.Interop.MSG msg);

        public static bool IsSamePath(string file1, string file2)
        {
            if (string.IsNullOrEmpty(file1) || string.IsNullOrEmpty(file2))
            {
                return string.IsNullOrEmpty(file1) && string.IsNullOrEmpty(file2);
            }
            return string.Equals(System.IO.Path.GetFullPath(file1).TrimEnd('\\', '/'), System.IO.Path.GetFullPath(file2).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
