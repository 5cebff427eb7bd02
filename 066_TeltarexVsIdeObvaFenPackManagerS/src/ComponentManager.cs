/*
 * Declares the contracts the pack manager service uses. IComponentManager covers adding, removing,
 * updating and querying a project's components: each change takes a ComponentActionSetting and
 * returns the affected components. IPackServiceFactory gives access to the device, component and
 * pack repository providers. Only signatures are given here, so all behaviour lives in the
 * implementing classes.
 */
using TeltarexPackManagerWrapper;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using System.Collections.Generic;
using ComponentQuery = TeltarexPackManagerWrapper.ComponentQuery;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    /// <summary>
    /// Batch methods take a list of queries and single forms take one query. Version changes go
    /// through GetVersions, whose ComponentContext results are what UpdateComponent accepts.
    /// </summary>
    internal interface IComponentManager
    {
        IEnumerable<IProjectComponent> AddComponents(List<ComponentQuery> componentAttributes, ComponentActionSetting settings);
        IEnumerable<IProjectComponent> RemoveComponents(List<ComponentQuery> componentAttributes, ComponentActionSetting settings);
        IEnumerable<IProjectComponent> RemoveDeviceComponents(ComponentActionSetting settings);
        IProjectComponent AddComponent(ComponentQuery querryattr, ComponentActionSetting settings);
        IProjectComponent RemoveComponent(ComponentQuery componentAttributes, ComponentActionSetting settings);
        bool IsComponentAlreadyAddedInTheProject(ComponentQuery componentAttributes);
        /// <summary>
        /// There are two UpdateAllComponents overloads: this one takes only settings, and the last
        /// member also takes the contexts to update to.
        /// </summary>
        IEnumerable<IProjectComponent> UpdateAllComponents(ComponentActionSetting settings);
        bool IsComponentUpdateRequiredForAddedComponents();
        IEnumerable<IProjectComponent> GetComponentsWhichNeedToBeUpdated();
        IEnumerable<IProjectComponent> GetProjectComponentsMatchesWith(IEnumerable<ComponentQuery> componentQueries);
        /// <summary>
        /// These two queries return the concrete ProjectComponent type rather than the interface,
        /// unlike the other lookups.
        /// </summary>
        IEnumerable<ProjectComponent> GetProjectComponentsPresentInProject();
        IEnumerable<ProjectComponent> GetProjectComponents();
        IEnumerable<ComponentContext> GetVersions(IProjectComponent projectComponent);
        IProjectComponent UpdateComponent(IProjectComponent availableComponent, ComponentContext componentContext, ComponentActionSetting settings);
        IProjectComponent UpdateComponentVersionMode(IProjectComponent projectComponent, ComponentActionSetting settings, VersionMode versionMode);
        string ComponentInfoPersistentPath { get; }
        IEnumerable<IProjectComponent> UpdatePackInfo(ComponentActionSetting setting);
        void UpdateComponentInfoFilePath();
        IEnumerable<IProjectComponent> UpdateAllComponents(IEnumerable<ComponentContext> componentContextList, ComponentActionSetting settings);
    }

    internal interface IPackServiceFactory
    {
        IPackDeviceProvider PackDeviceProvider { get; }
        IComponentServiceProvider ComponentServiceProvider { get; }
        IPackRepoProvider PackRepoProvider { get; }
    }
}
