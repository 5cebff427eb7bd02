/*
 * Implements the pack service, which hands out the device manager, repository manager and
 * component finder given at construction, plus one ProjectComponentManager per project handle.
 * Managers live in a dictionary keyed by handle identity. Repeated requests for the same handle
 * object return the same manager, while a distinct handle object for the same project gets a new
 * one. The project-removed handler drops an entry when it sees a project whose Object is an
 * IProjectHandle. The constructor assigns the three services before it calls SubscribeToDTEEvents.
 */
using System;
using System.Collections.Generic;

using EnvDTE;

using ObvaFen.Services;
using ObvaFen.Services.Pack;

using Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager;

using TeltarexPackManagerWrapper;
using Teltarex.VsIde.ObvaFen.PackManagerService.Helper;


namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal partial class PackService : IPackService, SPackService
    {
        #region Constructor
        public PackService(IDeviceManager deviceManager, IPackRepoManager repoManager, IComponentInfoFinder componentInfoFinder )
        {
            ComponentInfoFinder = componentInfoFinder;
            DeviceManager = deviceManager;
            PackRepoManager = repoManager;

            SubscribeToDTEEvents();
        }
        #endregion

        #region Events
        private void _solutionEvents_ProjectRemoved(Project project)
        {
            IProjectHandle projecthandle = project.Object as IProjectHandle;
            // A project whose automation object is not an IProjectHandle gives no key to look up,
            // so it is ignored.
            if (projecthandle == null)
                return;
            RemoveProjectComponentManagerFromCache(projecthandle);
        }
        #endregion

        #region IPackService
        public IDeviceManager DeviceManager
        {
            get;
            private set;
        }

        public IComponentInfoFinder ComponentInfoFinder
        {
            get;
            private set;
        }

        public IPackRepoManager PackRepoManager
        {
            get;
            private set;
        }

        public IProjectComponentManager GetProjectComponentManager(IProjectHandle projectHandle)
        {
            return GetProjectComponentManagerFromCache(projectHandle);
        }
        public IProjectComponentManager GetProjectComponentManagerForNewProject(IProjectHandle projectHandle)
        {
            // A new project takes the same path as an existing one: a cached manager is returned
            // if present, and otherwise one is created and cached.
            return GetProjectComponentManager(projectHandle);
        }
        #endregion

        #region Public methods and fields
        #endregion

        #region Private methods and fields
        private void ClearProjectComponentManagerCache()
        {
            _projectComponentManagerCache.Clear();
        }

        private IProjectComponentManager GetProjectComponentManagerFromCache(IProjectHandle projectHandle)
        {
            // The cache is checked first; a missing handle falls through to creating a manager,
            // which is stored before it is returned so the next call reuses it.
            if (_projectComponentManagerCache.ContainsKey(projectHandle))
            {
                return _projectComponentManagerCache[projectHandle];
            }

            IProjectComponentManager projectCPMgr = new ProjectComponentManager.ProjectComponentManager(projectHandle);
            _projectComponentManagerCache[projectHandle] = projectCPMgr;
            return projectCPMgr;
        }

        private bool RemoveProjectComponentManagerFromCache(IProjectHandle projectHandle)
        {
            return _projectComponentManagerCache.Remove(projectHandle);
        }

        private DTE _dte;
        private Events _events;
        private SolutionEvents _solutionEvents;

        private readonly Dictionary<IProjectHandle, IProjectComponentManager> _projectComponentManagerCache =
            new Dictionary<IProjectHandle, IProjectComponentManager>(new ReferenceEqualityComparer<IProjectHandle>());

        #endregion
    }
}
