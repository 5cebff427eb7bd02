/*
 * Keeps the project's components in memory together with a reverse lookup from each component to
 * the components whose DependentComponents contain it. Adding walks a component's
 * DependentComponents recursively. Each one is replaced by the instance already in the store, so
 * shared dependencies become a single object, and its reverse link is recorded. Removal is allowed
 * only when no other component lists the target. Afterwards, dependencies are removed that are
 * neither present in the project nor reachable upstream from a present component. Updating swaps
 * an equal component with new versions and rewires every component that listed the old one.
 * StoreSerializer loads the set at construction and writes it on Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    internal class StoreManager : IStoreManager
    {
        private readonly StoreSerializer _storeSerializer;
        /// <summary>
        /// Set membership follows ProjectComponent equality; lookups by Equals return the stored
        /// instance, which callers get back instead of their argument.
        /// </summary>
        private readonly HashSet<ProjectComponent> _projectComponents = new HashSet<ProjectComponent>();
        /// <summary>
        /// Maps a component to its upstream components, those that list it in DependentComponents.
        /// An entry is created lazily and can be left with an empty set after removals.
        /// </summary>
        private readonly Dictionary<ProjectComponent, HashSet<ProjectComponent>> _dependencyDictionary = new Dictionary<ProjectComponent,HashSet<ProjectComponent>>(); 
       
        /// <summary>
        /// Loading happens immediately, so the set and the reverse lookup are filled from the file
        /// before any other call.
        /// </summary>
        public StoreManager(StoreSerializer storeSerializer)
        {
            _storeSerializer = storeSerializer;
            Load();
        }

        /// <summary>
        /// Without a serializer nothing is loaded and Save does nothing.
        /// </summary>
        public StoreManager()
        {
            
        }

        public void Save()
        {            
            if(_storeSerializer != null)
                _storeSerializer.Save(new Store(_projectComponents));
        }

        /// <summary>
        /// Only the top component is marked present. Its dependencies enter the store but keep
        /// their own presence flags. If an equal component is already stored, that stored instance
        /// is the one marked.
        /// </summary>
        public void AddComponent(ProjectComponent projectComponent)
        {
            projectComponent = AddComponentInternal(projectComponent);
            projectComponent.ChangeProjectPresence(true);
        }

        /// <summary>
        /// Marks every component reachable through DependentComponents as present. The returned
        /// object is the stored instance, which may differ from the argument.
        /// </summary>
        public IProjectComponent AddComponentTree(ProjectComponent projectComponent)
        {
            projectComponent = AddComponentInternal(projectComponent);
            ChangeProjectPresence(projectComponent);
            return projectComponent;
        }

        private static void ChangeProjectPresence(ProjectComponent projectComponent)
        {
            ChangeProjectPresence(projectComponent, new HashSet<ProjectComponent>());
        }

        /// <summary>
        /// Depth-first walk. scratchMemory stops repeats, so with A listing B and C and B also
        /// listing C, C is marked once, and cycles end.
        /// </summary>
        private static void ChangeProjectPresence(ProjectComponent projectComponent, HashSet<ProjectComponent> scratchMemory)
        {
            if (scratchMemory.Contains(projectComponent))
                return;

            projectComponent.ChangeProjectPresence(true);

            scratchMemory.Add(projectComponent);

            var dependentComponents = projectComponent.DependentComponents;
            if (dependentComponents == null)
                return;

            foreach (ProjectComponent childProjectComponent in dependentComponents)
                ChangeProjectPresence(childProjectComponent, scratchMemory);
        }

        public bool IsUpdateNeededForThisComponent(ProjectComponent newComponent)
        {
            var oldComponent = RetrieveComponent(newComponent);
            if (oldComponent == null)
                return false;
            return RequiresUpdate(oldComponent,newComponent);
        }

        /// <summary>
        /// Returns the old instance untouched when PackVersion and CVersion both match. Throws when
        /// no equal component is stored.
        /// </summary>
        public IProjectComponent UpdateComponent(ProjectComponent newComponent)
        {
            var oldComponent = RetrieveComponent(newComponent);
            if (oldComponent == null)
                throw new System.Exception("Component is not in store");

            if (!RequiresUpdate(oldComponent, newComponent))
                return oldComponent;

            // The old upstream set is captured before removal, because RemoveComponentInternal
            // deletes the old component's dictionary entry.
            HashSet<ProjectComponent> dependentSet = null;
            if (_dependencyDictionary.ContainsKey(oldComponent))
                dependentSet = _dependencyDictionary[oldComponent];

            RemoveComponentInternal(oldComponent);
            // The old instance is already gone, so AddComponent stores newComponent itself and
            // marks it present.
            AddComponent(newComponent);

            if (dependentSet == null)
                return newComponent;

            // Starts from whatever upstream entry the new component gained during its own add, so
            // those links are kept.
            HashSet<ProjectComponent> reverseLookUpEntriesForNewComponent =  _dependencyDictionary.ContainsKey(newComponent) ? _dependencyDictionary[newComponent] : new HashSet<ProjectComponent>();
            foreach (var toBeModifiedComponent in dependentSet)
            {
                // A self-entry of the old component is skipped, so the removed instance is neither
                // rewired nor recorded as upstream of the new one.
                if(ReferenceEquals(oldComponent, toBeModifiedComponent))
                    continue;
                ReplaceDependentComponent(toBeModifiedComponent, oldComponent, newComponent);
                reverseLookUpEntriesForNewComponent.Add(toBeModifiedComponent);
            }
            _dependencyDictionary[newComponent] = reverseLookUpEntriesForNewComponent;

            return newComponent;
        }

        public IProjectComponent RemoveComponent(ProjectComponent projectComponent)
        {
            if(!CanRemove(projectComponent))
                throw new UnableToRemoveComponentException();

            var removedComponent = RemoveComponentInternal(projectComponent);
            // Runs after RemoveComponentInternal, which has already dropped this component from
            // its dependencies' upstream sets, so it no longer keeps them alive.
            GarbageCollectInactiveComponentsFrom(projectComponent, new HashSet<ProjectComponent>());
            return removedComponent;
        }

        /// <summary>
        /// True when there is no upstream entry, the entry is empty, or its only member is the
        /// component itself. For example, {X} for X gives true, while {X, Y} gives false.
        /// </summary>
        public bool CanRemove(ProjectComponent projectComponent)
        {
            bool canBeRemoved = (!_dependencyDictionary.ContainsKey(projectComponent) || !_dependencyDictionary[projectComponent].Any());
            if (!canBeRemoved)
            {
                var parentComponents = _dependencyDictionary[projectComponent];
                if (parentComponents.Count == 1 && parentComponents.Contains(projectComponent))
                    canBeRemoved = true;    
            }
            return canBeRemoved;
        }

        /// <summary>
        /// When upstream components still list it, the component stays stored but is marked absent
        /// from the project. A later removal of its last present upstream component can then
        /// garbage-collect it.
        /// </summary>
        public IProjectComponent ForceRemoveComponent(ProjectComponent projectComponent)
        {
            if(CanRemove(projectComponent))
                return RemoveComponent(projectComponent);
            
            projectComponent.ChangeProjectPresence(false);
            return projectComponent;
        }

        public IEnumerable<ProjectComponent> GetComponents()
        {
            // Returns the live set, so later adds and removals show up through the returned
            // sequence.
            return _projectComponents;
        }

        public ProjectComponent RetrieveComponent(ProjectComponentFilter projectComponentFilter)
        {
            // Linear scan returning the first match in set enumeration order, or null.
            return _projectComponents.FirstOrDefault(c=>c.MatchesWith(projectComponentFilter));
        }

        private void Load()
        {
            var store = _storeSerializer.Load();
            // Each loaded component goes through AddComponentInternal, so shared dependencies are
            // merged and the reverse lookup is rebuilt. Presence flags are left as loaded.
            foreach (var component in store.ProjectComponents)
                AddComponentInternal(component);
        }

        private ProjectComponent AddComponentInternal(ProjectComponent projectComponent)
        {
            // An equal stored component is returned as is; the dependencies of the incoming
            // duplicate are not merged into it.
            var component = RetrieveComponent(projectComponent);
            if (component != null)
                return component;

            // Added before recursing, so a cycle such as A to B to A finds A already stored and
            // stops.
            _projectComponents.Add(projectComponent);

            var dependentComponents = projectComponent.DependentComponents;
            if (dependentComponents == null)
                return projectComponent;

            List<ProjectComponent> dependentComponentsInStore = new List<ProjectComponent>();
            foreach (IComponentInfo dependentComponent in dependentComponents)
            {
                // Each entry must be a ProjectComponent, otherwise the cast throws
                // InvalidCastException.
                ProjectComponent dependentComponentInStore = AddComponentInternal((ProjectComponent)dependentComponent);
                AddToReverseLookUpDictionary(projectComponent, dependentComponentInStore);
                dependentComponentsInStore.Add(dependentComponentInStore);
            }
            // Re-plugs the list with store instances. If C lists B2 equal to a stored B, C now
            // points at B.
            projectComponent.PlugDependentComponents(dependentComponentsInStore);
            
            return projectComponent;
        }

        private void AddToReverseLookUpDictionary(ProjectComponent projectComponent, ProjectComponent depComponent)
        {
            if (!_dependencyDictionary.ContainsKey(depComponent))
                _dependencyDictionary[depComponent] = new HashSet<ProjectComponent>();
            _dependencyDictionary[depComponent].Add(projectComponent);
        }

        /// <summary>
        /// For each not-yet-visited dependency, checks its whole upstream chain with a fresh
        /// scratch set. If nothing there is present in the project, the dependency is removed and
        /// its own dependencies are examined in turn.
        /// </summary>
        private void GarbageCollectInactiveComponentsFrom(ProjectComponent projectComponent, HashSet<ProjectComponent> scratchMemory)
        {
            IEnumerable<ProjectComponent> dependentComponents = projectComponent.DependentComponents != null ? projectComponent.DependentComponents.Cast<ProjectComponent>() : null;
            if (dependentComponents == null)
                return;

            foreach (var childProjectComponent in dependentComponents)
            {
                if (scratchMemory.Contains(childProjectComponent))
                    continue;

                scratchMemory.Add(childProjectComponent);
                HashSet<ProjectComponent> localScratchMemoryMemory = new HashSet<ProjectComponent>();
                if (AllUpstreamComponentsNotPresentInProject(childProjectComponent, localScratchMemoryMemory))
                {
                    RemoveComponentInternal(childProjectComponent);
                    GarbageCollectInactiveComponentsFrom(childProjectComponent, scratchMemory);
                }
            }
        }

        /// <summary>
        /// Drops the component from the set, removes its own upstream entry, and removes it from
        /// each dependency's upstream set. Components that list it and presence flags are not
        /// touched.
        /// </summary>
        private IProjectComponent RemoveComponentInternal(ProjectComponent projectComponent)
        {
            _projectComponents.Remove(projectComponent);
            _dependencyDictionary.Remove(projectComponent);

            IEnumerable<ProjectComponent> dependentComponents = projectComponent.DependentComponents != null ? projectComponent.DependentComponents.Cast<ProjectComponent>() : null;
            if (dependentComponents != null)
            foreach (ProjectComponent childComponent in dependentComponents)
            {
                if (_dependencyDictionary.ContainsKey(childComponent))
                    _dependencyDictionary[childComponent].Remove(projectComponent);
            }
            
            return projectComponent;
        }
        
        /// <summary>
        /// Returns false as soon as the component or any transitive upstream is PresentInProject.
        /// For example, with C's upstream B absent and B's upstream A present, the result is false
        /// and C is kept.
        /// </summary>
        private bool AllUpstreamComponentsNotPresentInProject(ProjectComponent projectComponent, HashSet<ProjectComponent> scratchMemory)
        {
            if (projectComponent.PresentInProject)
                return false;

            if (_dependencyDictionary.ContainsKey(projectComponent))
                foreach (var upStreamComponent in _dependencyDictionary[projectComponent])
                {
                    if(scratchMemory.Contains(upStreamComponent))
                        continue;

                    scratchMemory.Add(upStreamComponent);
                    if (!AllUpstreamComponentsNotPresentInProject(upStreamComponent, scratchMemory))
                        return false;
                }

            return true;
        }

        private static void ReplaceDependentComponent(ProjectComponent component, ProjectComponent oldDependentComponent, ProjectComponent newDependentComponent)
        {
            if (component.DependentComponents == null)
                return;

            // Rebuilt as a HashSet, so a duplicate of the new component collapses and the original
            // order is not kept.
            var dependentComponentList = new HashSet<ProjectComponent>(component.DependentComponents.Cast<ProjectComponent>());
            dependentComponentList.Remove(oldDependentComponent);
            dependentComponentList.Add(newDependentComponent);
            component.PlugDependentComponents(dependentComponentList);
        }

        /// <summary>
        /// Any difference in either PackVersion or CVersion counts as an update.
        /// </summary>
        private static bool RequiresUpdate(ProjectComponent oldComponent, ProjectComponent newComponent)
        {
            return (oldComponent.PackVersion != newComponent.PackVersion
                    || oldComponent.CVersion != newComponent.CVersion);
        }

        private ProjectComponent RetrieveComponent(ProjectComponent projectComponent)
        {
            // Calls inside the class that pass a ProjectComponent bind to this Equals-based
            // overload rather than the filter-based one.
            return _projectComponents.FirstOrDefault(c => c.Equals(projectComponent));
        }

        public void UpdateComponentInfoFilePath(string newStoreFilePath)
        {
            // The serializer moves the store file itself, not only the path it remembers.
            _storeSerializer.UpdateStoreFilePath(newStoreFilePath);
        }
    }

    class UnableToRemoveComponentException : Exception
    {
        public UnableToRemoveComponentException() : base("Unable to remove this component. Some components are dependent on this component")
        {
        }
    }
}
