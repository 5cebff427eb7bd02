/*
 * Answers component queries by converting them to the pack manager wrapper's query type and asking
 * the shared component service provider, either across all pack versions or only the latest ones.
 * The availability checks stop at the first match through Any. The list methods turn each returned
 * component into an IComponentInfo through a project component composer built for the default
 * repository location. Both collaborators come from PackServiceFactory.Instance when the object is
 * constructed.
 */
using System.Collections.Generic;
using System.Linq;
using TeltarexPackManagerWrapper;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager;
using ComponentQuery = ObvaFen.Services.Pack.ComponentQuery;


namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal class PackComponentInfoFinder : IComponentInfoFinder
    {
        public PackComponentInfoFinder()
        {
            _componentServiceProvider = PackServiceFactory.Instance.ComponentServiceProvider;
            // The composer is tied to the repository location read at construction time; if either
            // factory access throws, the exception leaves the constructor.
            _componentComposer = LocalComponentManagement.LocalComponentManagerFactory.CreateProjectComponentComposer(PackServiceFactory.Instance.PackRepoProvider.getDefaultRepositoryLocation());
        }

        #region Public methods
        public bool IsComponentAvailable(ComponentQuery query)
        {
            return _componentServiceProvider.GetComponentsFromAllPackVersions(PackManagerConverter.ConvertComponentQuery(query)).Any();
        }

        public IEnumerable<IComponentInfo> GetComponentInfoListFromAllPacks(ComponentQuery query)
        {
            // Compose runs lazily for each component as the caller enumerates, and runs again on
            // every new enumeration of the result.
            return _componentServiceProvider.GetComponentsFromAllPackVersions(PackManagerConverter.ConvertComponentQuery(query)).Select(c => _componentComposer.Compose(c));
        }

        public bool IsComponentAvailableInLatestPack(ComponentQuery query)
        {
            return _componentServiceProvider.GetComponentsFromLatestPackVersions(PackManagerConverter.ConvertComponentQuery(query)).Any();
        }

        public IEnumerable<IComponentInfo> GetComponentInfoListFromLatestPacks(ComponentQuery query)
        {
            return _componentServiceProvider.GetComponentsFromLatestPackVersions(PackManagerConverter.ConvertComponentQuery(query)).Select(c => _componentComposer.Compose(c));
        }
        #endregion

        #region Private methods and fields

        private readonly IComponentServiceProvider _componentServiceProvider;
        private readonly IProjectComponentComposer _componentComposer;

        #endregion
    }
}
