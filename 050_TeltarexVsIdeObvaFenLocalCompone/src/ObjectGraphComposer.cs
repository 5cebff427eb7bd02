/*
 * Turns a repository component and its dependency tree into a graph of ProjectComponent objects
 * whose files carry content hashes. Compose clears the set of built components, then
 * BuildObjectGraph recurses depth first. Any component already built whose seven C attributes
 * match is reused, so a dependency reached through several parents becomes one shared instance.
 */
using System.Collections.Generic;
using System.Linq;
using TeltarexPackManagerWrapper;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    internal class ObjectGraphComposer : IProjectComponentComposer
    {
        private readonly IFileContentHashCalculator _fileContentHashCalculator;
        private readonly string _defaultRepoLocation;

        /// <summary>
        /// Shared by all calls on this instance and emptied at the start of each Compose.
        /// </summary>
        private readonly HashSet<ProjectComponent> _components = new HashSet<ProjectComponent>();

        public ObjectGraphComposer(string defaultRepoLocation, IFileContentHashCalculator fileContentHashCalculator)
        {
            _defaultRepoLocation = defaultRepoLocation;
            _fileContentHashCalculator = fileContentHashCalculator;
        }

        public ProjectComponent Compose(IComponent component)
        {
            // Without this reset, a component built by an earlier Compose call would be returned
            // in place of a freshly composed one.
            _components.Clear();
            return BuildObjectGraph(component);
        }

        private ProjectComponent BuildObjectGraph(IComponent component)
        {
            ProjectComponentFilter projectComponentFilter = ProjectComponentFilter.CreateProjectComponentFilter(component);
            ProjectComponent projectComponent = RetrieveComponent(projectComponentFilter);
            if (projectComponent != null)
            {
                return projectComponent;
            }

            projectComponent = CreateProjectComponentWithOutDependentComponents(component);

            // The component is added before its dependencies are built, so a dependency that leads
            // back to it finds it here and the recursion stops. Example: A depends on B and C, and
            // both depend on D; D is built once and plugged into both.
            _components.Add(projectComponent);

            if (component.DependentComponents != null)
            {
                // ToList runs the recursion now, before the list is plugged in.
                var dependentProjectComponents = component.DependentComponents.Select(BuildObjectGraph).ToList();

                projectComponent.PlugDependentComponents(dependentProjectComponents);
            }

            return projectComponent;
        }

        private ProjectComponent CreateProjectComponentWithOutDependentComponents(IComponent component)
        {
            // ToList computes every file hash once, at composition time, rather than on each later
            // enumeration.
            var files = CreateFileInfos(component.Files).ToList();
            // Dependents start empty and are plugged in later by BuildObjectGraph. Every composed
            // component starts as not present in the project, with Automatic version mode.
            return new ProjectComponent(component.CApiVersion,
                component.CBundle,
                component.CClass,
                component.CGroup,
                component.CSub,
                component.CVariant,
                component.CVendor,
                component.CVersion,
                component.Description,
                component.PackName,
                component.PackVersion,
                component.ReferenceConditionID,
                component.PaackPath,
                Enumerable.Empty<ProjectComponent>(),
                files,
                component.RTEComponents,
                component.Status,
                false,
                _defaultRepoLocation,
                global::ObvaFen.Services.Pack.VersionMode.Automatic,
                component.IsComponentInAtProject
                );
        }

        private IEnumerable<global::ObvaFen.Services.Pack.IFileInfo> CreateFileInfos(IEnumerable<IFile> files)
        {
            if (files == null)
            {
                return Enumerable.Empty<global::ObvaFen.Services.Pack.IFileInfo>();
            }
            return files.Select(file => new FileInfo(file.AbsolutePath,
                file.Attribute,
                file.Category,
                file.Condition,
                file.FileVersion,
                file.Name,
                file.Select,
                file.Src,
                GetFileContentHash(file)));
        }

        private string GetFileContentHash(IFile fileInfo)
        {
            return _fileContentHashCalculator.GetFileContentHash(fileInfo.AbsolutePath);
        }

        private ProjectComponent RetrieveComponent(ProjectComponentFilter projectComponentFilter)
        {
            return _components.FirstOrDefault(c => c.MatchesWith(projectComponentFilter));
        }
    }
}
