/*
 * Coordinates adding, removing, updating and version switching of pack components in one project.
 * A request resolves a query to a repository component through the repo handler. The project
 * handler then finds the project's own copy, if there is one. For new or replacement components,
 * the composer builds a project component from the repository component. The action handler
 * applies the change to the project, and the project handler records it. Each single-component
 * change ends with its own Commit, so batch methods save after every item. Every update path pairs
 * an existing project component with a freshly composed one and passes both to ModifyComponents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltarexPackManagerWrapper;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using Teltarex.VsIde.ObvaFen.ProjectComponentActions;
using ObvaFen.Services;
using ComponentQuery = TeltarexPackManagerWrapper.ComponentQuery;
using IComponent = TeltarexPackManagerWrapper.IComponent;



namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager
{
    class ComponentManager : IComponentManager
    {
        private readonly IProjectHandle _projectHandle;
        private readonly IRepoComponentHandler _repoComponentHandler;
        private readonly IProjectComponentHandler _projectComponentHandler;
        private readonly IProjectActionHandler _projectActionHandler;
        private readonly IProjectComponentComposer _projectComponentComposer;

        /// <summary>
        /// Builds the project handler, composer and action handler from factories, so only the repo
        /// handler is supplied by the caller. The composer is tied to the pack service singleton's
        /// default repository location.
        /// </summary>
        public ComponentManager(IProjectHandle projectHandle, IRepoComponentHandler repoComponentHandler)
            : this( projectHandle, LocalComponentManagerFactory.CreateProjectComponentHandler(projectHandle), repoComponentHandler, LocalComponentManagerFactory.CreateProjectComponentComposer(PackServiceFactory.Instance.PackRepoProvider.getDefaultRepositoryLocation()), ComponentProjectActionFactory.CreateProjectActionHandler(projectHandle))
        {
        }

        /// <summary>
        /// No collaborator is null-checked here, so a null one fails only when a method first uses
        /// it.
        /// </summary>
        public ComponentManager(IProjectHandle projectHandle, IProjectComponentHandler projectComponentHandler, IRepoComponentHandler repoComponentHandler, IProjectComponentComposer projectComponentComposer, IProjectActionHandler projectActionHandler)
        {
            _projectHandle = projectHandle;
            _projectComponentHandler = projectComponentHandler;
            _projectActionHandler = projectActionHandler;
            _repoComponentHandler = repoComponentHandler;
            _projectComponentComposer = projectComponentComposer;
        }

        public IEnumerable<IProjectComponent> AddComponents(List<ComponentQuery> componentAttributes, ComponentActionSetting settings)
        {
            // ToList runs every AddComponent, including its commit, before returning, even if the
            // caller never enumerates the result. Results follow input order. A null query throws
            // partway through, and the adds before it stay committed.
            return componentAttributes.Select(attribute => AddComponent(attribute, settings)).ToList();
        }

        public IEnumerable<IProjectComponent> RemoveComponents(List<ComponentQuery> componentAttributes, ComponentActionSetting settings)
        {
            // Entries come back null for queries whose component is not in the project or not
            // resolved as ePackFound.
            return componentAttributes.Select(attribute => RemoveComponent(attribute, settings)).ToList();
        }

        public IEnumerable<IProjectComponent> RemoveDeviceComponents(ComponentActionSetting settings)
        {
            // The inner ToList fixes the set of components flagged IsComponentInAtProject before
            // any removal changes the handler's components. Each removal then commits separately.
            return _projectComponentHandler.GetComponents().Where(p => p.IsComponentInAtProject).ToList().Select(dc => RemoveComponentInternal(dc, settings)).ToList();
        }

        public IProjectComponent AddComponent(ComponentQuery querryattr, ComponentActionSetting settings)
        {
            // A null query throws ArgumentException, not ArgumentNullException, with parameter
            // name "Queryattribute".
            if (querryattr == null)
            {
                throw new ArgumentException("Argument can not be null ", "Queryattribute");
            }

            var component = _repoComponentHandler.GetComponent(querryattr);
            // addedComponent is null when the project has no counterpart for the resolved
            // repository component.
            var addedComponent = _projectComponentHandler.GetComponent(component);
            IProjectComponent projectComponent;
            // Adds when the component is missing or present but not flagged PresentInProject. The
            // project action runs before the component tree is recorded, so if the action throws,
            // nothing is recorded or committed.
            if (!IsComponentAlreadyAddedInTheProject(addedComponent))
            {
                var projectComponentToAdd = _projectComponentComposer.Compose(component);
                _projectActionHandler.ExcecuteComponentAdd(projectComponentToAdd, settings);
                projectComponent = _projectComponentHandler.AddComponentTree(projectComponentToAdd);
            }
            else
            {
                // An existing component is returned without running any project action, but Commit
                // below still runs.
                projectComponent = addedComponent;
            }

            _projectComponentHandler.Commit();
            return projectComponent;
        }

        public IProjectComponent RemoveComponent(ComponentQuery componentAttributes, ComponentActionSetting settings)
        {
            if (componentAttributes == null)
            {
                throw new ArgumentException("Argument can not be null ", "Queryattribute");
            }

            // A query whose component is not in the project yields null here, and
            // RemoveComponentInternal then returns null without acting.
            var component = GetAddedComponentFromProject(componentAttributes);
            return RemoveComponentInternal(component, settings);
        }

        public bool IsComponentAlreadyAddedInTheProject(ComponentQuery componentAttributes)
        {
            return IsComponentAlreadyAddedInTheProject(GetAddedComponentFromProject(componentAttributes));
        }

        public IEnumerable<IProjectComponent> UpdateAllComponents(ComponentActionSetting settings)
        {
            // Each pair holds the existing component (Item1) and a newly composed one from the
            // unrestricted repository lookup (Item2). Specific-mode components that still have
            // their version in some pack are left out.
            var updatableComponents = GetUpdatableComponentsWithNewComponents();
            var updatedComponents = new List<IProjectComponent>();
            foreach (var update in updatableComponents)
            {
                var existingComponent = update.Item1;
                var newComponent = update.Item2;
                // The new component takes the existing version mode, so a component set to Latest
                // or Specific keeps that setting after the update.
                newComponent.ChangeVersionMode(existingComponent.VersionMode);
                updatedComponents.Add(ModifyComponents(existingComponent, newComponent, settings));
            }
            return updatedComponents;
        }

        /// <summary>
        /// Each context restricts the lookup to one fixed pack name and version, and this path does
        /// not skip Specific-mode components. A component matched under several contexts is
        /// modified once per context.
        /// </summary>
        public IEnumerable<IProjectComponent> UpdateAllComponents(IEnumerable<ComponentContext> componentContextList, ComponentActionSetting settings)
        {
            var updatedComponents = new List<IProjectComponent>();
            foreach (var componentContext in componentContextList)
            {
                var packList = new PackContextList();
                packList.addFixedContext(componentContext.PackContext.PackName, componentContext.PackContext.PackVersion.ToString());
                var updatableComponents = GetUpdatableComponentsWithNewComponents(packList);
                foreach (var update in updatableComponents)
                {
                    var existingComponent = update.Item1;
                    var newComponent = update.Item2;
                    newComponent.ChangeVersionMode(existingComponent.VersionMode);
                    updatedComponents.Add(ModifyComponents(existingComponent, newComponent, settings));
                }
            }
            return updatedComponents;
        }

        public IProjectComponent UpdateComponent(IProjectComponent existingComponent, ComponentContext componentContext, ComponentActionSetting settings)
        {
            var packName = componentContext.PackContext.PackName;
            var packVersion = componentContext.PackContext.PackVersion;
            var newVersion = componentContext.ComponentVersion;

            // Returns null and changes nothing if the pack name, pack version or target component
            // version is missing.
            if (packName == null || packVersion == null || newVersion == null)
            {
                return null;
            }
            var query = GetComponentQuery(existingComponent);
            var packList = new PackContextList();
            packList.addFixedContext(packName, packVersion.ToString());
            // The existing component's query is pinned to the requested component version and
            // resolved only inside the fixed pack. Unlike the batch updates, this path does not
            // copy the old version mode onto the new component.
            query.Bind(QueryAttribute.ComponentVersionAttr, componentContext.ComponentVersion.ToString());
            var newComponent = _repoComponentHandler.GetComponent(query, packList);
            var projectComponent = _projectComponentComposer.Compose(newComponent);
            return ModifyComponents(existingComponent, projectComponent, settings);
        }

        public IProjectComponent UpdateComponentVersionMode(IProjectComponent existingComponent, ComponentActionSetting settings, VersionMode versionMode)
        {
            ((ProjectComponent)existingComponent).ChangeVersionMode(versionMode);
            // The mode change is committed before any repository lookup. For Specific or any mode
            // other than Latest, the mode change is the only effect. The cast throws
            // InvalidCastException for an IProjectComponent that is not a ProjectComponent.
            _projectComponentHandler.Commit();

            IProjectComponent projectComponent = existingComponent;
            if (VersionMode.Latest == versionMode)
            {
                // Latest re-resolves the query with no pack restriction, so the newest repository
                // match replaces the existing component.
                var query = GetComponentQuery(existingComponent);
                var newComponent = _repoComponentHandler.GetComponent(query);
                var updatedComponent = _projectComponentComposer.Compose(newComponent);
                updatedComponent.ChangeVersionMode(versionMode);
                projectComponent = ModifyComponents(existingComponent, updatedComponent, settings);
            }
            return projectComponent;
        }

        public bool IsComponentUpdateRequiredForAddedComponents()
        {
            // Any stops early, but the helper builds its full list first, so every recorded query
            // is still resolved.
            return GetComponentsWhichNeedToBeUpdated().Any();
        }

        public IEnumerable<IProjectComponent> GetComponentsWhichNeedToBeUpdated()
        {
            // Only the existing components are returned, not their replacements.
            return GetUpdatableComponentsWithNewComponents().Select(t => t.Item1);
        }

        public IEnumerable<IProjectComponent> GetProjectComponentsMatchesWith(IEnumerable<ComponentQuery> componentQueries)
        {
            var matchedComponents = new List<IProjectComponent>();
            foreach (var query in componentQueries)
            {
                var addedComponent = GetAddedComponentFromProject(query);
                // Queries with no project counterpart, or whose counterpart is not
                // PresentInProject, add nothing.
                if (addedComponent != null && (addedComponent.PresentInProject))
                {
                    matchedComponents.Add(addedComponent);
                }
            }
            return matchedComponents;
        }

        public IEnumerable<ProjectComponent> GetProjectComponentsPresentInProject()
        {
            var addedComponents = new List<ProjectComponent>();
            foreach (var component in GetProjectComponents())
            {
                if (component.PresentInProject)
                {
                    addedComponents.Add(component);
                }
            }
            return addedComponents;
        }

        public IEnumerable<ProjectComponent> GetProjectComponents()
        {
            return _projectComponentHandler.GetComponents();
        }

        public IEnumerable<ComponentContext> GetVersions(IProjectComponent projectComponent)
        {
            var componentContexts = new List<ComponentContext>();
            var query = GetComponentQuery(projectComponent);
            // The result is used only when it is a List<IComponent>. Any other type, like null,
            // yields an empty list.
            var components = _repoComponentHandler.GetComponentsFromAllPackVersions(query) as List<IComponent>;
            if (components == null)
            {
                return componentContexts;
            }
            components
                .FindAll(comp => comp.CClass.Equals(projectComponent.CClass, StringComparison.OrdinalIgnoreCase))
                .ForEach((c) =>
                {
                    var packContext = new PackContext(c.PackName, new Version(c.PackVersion));
                    var resultComponent = new ComponentContext(packContext, new Version(c.CVersion));
                    componentContexts.Add(resultComponent);
                });

            return componentContexts;
        }

        public string ComponentInfoPersistentPath
        {
            get
            {
                return _projectComponentHandler.GetComponentInfoFilePath();
            }
        }

        /// <summary>
        /// Acts only on present components whose resolved pack version differs. If the component
        /// version also differs, it looks for the newest pack still holding the existing component
        /// version and skips the component if none exists. For example, existing component 2.0 in
        /// pack 1.0, with the repository now giving 3.0 in pack 2.0: a pack 1.5 holding 2.0 is
        /// chosen, so only the pack changes.
        /// </summary>
        public IEnumerable<IProjectComponent> UpdatePackInfo(ComponentActionSetting setting)
        {
            var componentList = _projectComponentHandler.GetComponentQueryAttributes();
            var updatedComponents = new List<IProjectComponent>();
            foreach (var queryAttributes in componentList)
            {
                var component = _repoComponentHandler.GetComponent(queryAttributes);
                var projectComponentToAdd = _projectComponentComposer.Compose(component);
                var existingProjectComponent = _projectComponentHandler.GetComponent(component);
                if (IsComponentAlreadyAddedInTheProject(existingProjectComponent) && (projectComponentToAdd.PackVersion != existingProjectComponent.PackVersion))
                {
                    if (projectComponentToAdd.CVersion != existingProjectComponent.CVersion)
                    {
                        projectComponentToAdd = GetProjectComponentForSpecificVersion(existingProjectComponent);
                        if (projectComponentToAdd == null)
                        {
                            continue;
                        }
                    }
                    // Checked again because the version-preserving lookup can return the same pack
                    // the component already uses.
                    if (projectComponentToAdd.PackVersion != existingProjectComponent.PackVersion)
                    {
                        projectComponentToAdd.ChangeVersionMode(existingProjectComponent.VersionMode);
                        updatedComponents.Add(ModifyComponents(existingProjectComponent, projectComponentToAdd, setting));
                    }
                }
            }

            return updatedComponents;
        }

        /// <summary>
        /// Updates the file path of the project's component info file.
        /// </summary>
        public void UpdateComponentInfoFilePath()
        {
           _projectComponentHandler.UpdateComponentInfoFilePath();
        }

        private IProjectComponent RemoveComponentInternal(ProjectComponent component, ComponentActionSetting settings)
        {
            // Null components and any status other than ePackFound return null with no action and
            // no commit.
            if ((component == null) || (component.Status != ResolutionStatus.ePackFound))
            {
                return null;
            }
            // The project action runs before the record changes, so a failing action leaves the
            // record untouched.
            _projectActionHandler.ExcecuteComponentRemove(component, settings);
            IProjectComponent projectComponent;
            // When CanRemove is false, the component is force-removed, so the record changes and
            // is committed either way.
            if (_projectComponentHandler.CanRemove(component))
            {
                projectComponent = _projectComponentHandler.RemoveComponent(component);
            }
            else
            {
                projectComponent = _projectComponentHandler.ForceRemoveComponent(component);
            }
            _projectComponentHandler.Commit();
            return projectComponent;
        }

        private ComponentQuery GetComponentQuery(IProjectComponent projectComponent)
        {
            return _projectComponentHandler.GetComponentQueryAttribute(projectComponent);
        }

        private IProjectComponent ModifyComponents(IProjectComponent componentToRemove, IProjectComponent componentToAdd, ComponentActionSetting settings)
        {
            // The as casts pass null for any IProjectComponent that is not a ProjectComponent. The
            // action runs first, then the record is updated from the new component and committed.
            _projectActionHandler.ExcecuteComponentModify(componentToRemove as ProjectComponent, componentToAdd as ProjectComponent, settings);
            var retProjectComponent = _projectComponentHandler.UpdateComponent(componentToAdd as ProjectComponent);
            _projectComponentHandler.Commit();
            return retProjectComponent;
        }

        private ProjectComponent GetAddedComponentFromProject(ComponentQuery componentAttributes)
        {
            // Resolves the query in the repository, then maps that component to its project
            // counterpart. The result is null if the project lacks it.
            return _projectComponentHandler.GetComponent(_repoComponentHandler.GetComponent(componentAttributes));
        }

        private ProjectComponent GetProjectComponentForSpecificVersion(IProjectComponent component)
        {
            // Sorting by pack version and then reversing makes the newest pack containing the same
            // component version win. The match compares CVersion text with the parsed version's
            // ToString.
            var packs = GetVersions(component).OrderBy(v=>v.PackContext.PackVersion);
            foreach (var pack in packs.Reverse())
            {
                if (component.CVersion.Equals(pack.ComponentVersion.ToString()))
                {
                    var query = GetComponentQuery(component);
                    var packList = new PackContextList();
                    packList.addFixedContext(pack.PackContext.PackName, pack.PackContext.PackVersion.ToString());
                    query.Bind(QueryAttribute.ComponentVersionAttr, pack.ComponentVersion.ToString());
                    var newComponents = _repoComponentHandler.GetComponent(query, packList);
                    var projectComponent = _projectComponentComposer.Compose(newComponents);
                    return projectComponent;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the unrestricted repository match for each recorded query. Specific-mode components
        /// are excluded while some pack still has their version. Once no pack has it, they fall
        /// through to the handler's update check like any other component.
        /// </summary>
        private List<Tuple<ProjectComponent, ProjectComponent>> GetUpdatableComponentsWithNewComponents()
        {
            var updatableComponents = new List<Tuple<ProjectComponent, ProjectComponent>>();
            var componentQueryAttributes = _projectComponentHandler.GetComponentQueryAttributes();
            foreach (var componentAttributes in componentQueryAttributes)
            {
                var component = _repoComponentHandler.GetComponent(componentAttributes);
                var projectComponentToAdd = _projectComponentComposer.Compose(component);
                var existingProjectComponent = _projectComponentHandler.GetComponent(component);

                // If version mode is specific, there is an explicit value for version component. Ignore those components.
                if (existingProjectComponent.VersionMode == VersionMode.Specific && GetProjectComponentForSpecificVersion(existingProjectComponent) != null)
                {
                }
                else if (_projectComponentHandler.IsUpdateNeededForThisComponent(projectComponentToAdd))
                {
                    updatableComponents.Add(new Tuple<ProjectComponent, ProjectComponent>(existingProjectComponent, projectComponentToAdd));
                }
            }

            return updatableComponents;
        }

        /// <summary>
        /// A non-null pack list limits resolution to those packs, and null falls back to an
        /// unrestricted lookup. There is no Specific-mode exclusion here.
        /// </summary>
        private List<Tuple<ProjectComponent, ProjectComponent>> GetUpdatableComponentsWithNewComponents(PackContextList packContextList)
        {
            var updatableComponents = new List<Tuple<ProjectComponent, ProjectComponent>>();
            var componentQueryAttributes = _projectComponentHandler.GetComponentQueryAttributes();
            foreach (var componentAttributes in componentQueryAttributes)
            {
                var component = (packContextList != null) ? _repoComponentHandler.GetComponent(componentAttributes, packContextList) : _repoComponentHandler.GetComponent(componentAttributes);
                var projectComponentToAdd = _projectComponentComposer.Compose(component);
                var existingProjectComponent = _projectComponentHandler.GetComponent(component);
                if (_projectComponentHandler.IsUpdateNeededForThisComponent(projectComponentToAdd))
                {
                    updatableComponents.Add(new Tuple<ProjectComponent, ProjectComponent>(existingProjectComponent, projectComponentToAdd));
                }
            }
            return updatableComponents;
        }

        private bool IsComponentAlreadyAddedInTheProject(ProjectComponent projectComponent)
        {
            // Counts as added only when a counterpart exists and is flagged PresentInProject.
            return ((projectComponent != null) && (projectComponent.PresentInProject));
        }
    }
}
