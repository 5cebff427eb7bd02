/*
 * Manages the components recorded for one project by delegating to a store manager, whose
 * serializer targets a componentinfo.xml file in the project folder. It also builds repository
 * queries from the stored components. Each query combines a component's seven C attributes with
 * the project's current toolchain type, device name and, when set, output binary type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using ObvaFen.Services.Pack;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    internal class ProjectComponentHandler : IProjectComponentHandler
    {
        private readonly IProjectHandle _projectHandle;

        private readonly IStoreManager _storeManager;

        private const string ComponentInfoFileNamePost = "componentinfo.xml";

        public ProjectComponentHandler(IProjectHandle projectHandle)
        {
            _projectHandle = projectHandle;
            // The store file path is fixed here from the project's name and folder;
            // UpdateComponentInfoFilePath must be called to point the store at a recomputed path.
            _storeManager = new StoreManager(new StoreSerializer(GetComponentInfoFilePath()));
            // Save is called on the new store manager once, before the handler is used.
            Commit();
        }

        public string GetComponentInfoFilePath()
        {
            // Example: a project named Blink in folder P gives P\Blink.componentinfo.xml.
            string filename = string.Concat(_projectHandle.Name, ".", ComponentInfoFileNamePost);
            return Path.Combine(_projectHandle.ProjectFolder, filename);
        }

        public void AddComponent(ProjectComponent projectComponent)
        {
            _storeManager.AddComponent(projectComponent);
        }

        public IProjectComponent AddComponentTree(ProjectComponent projectComponent)
        {
            return _storeManager.AddComponentTree(projectComponent);
        }

        public bool IsUpdateNeededForThisComponent(ProjectComponent newComponent)
        {
            return _storeManager.IsUpdateNeededForThisComponent(newComponent);
        }

        public IProjectComponent UpdateComponent(ProjectComponent newComponent)
        {
            return _storeManager.UpdateComponent(newComponent);
        }

        public IProjectComponent RemoveComponent(ProjectComponent projectComponent)
        {
            return _storeManager.RemoveComponent(projectComponent);
        }

        public IEnumerable<ProjectComponent> GetComponents()
        {
            return _storeManager.GetComponents();
        }

        public bool CanRemove(ProjectComponent projectComponent)
        {
            return _storeManager.CanRemove(projectComponent);
        }

        public IProjectComponent ForceRemoveComponent(ProjectComponent projectComponent)
        {
            return _storeManager.ForceRemoveComponent(projectComponent);
        }

        public void Commit()
        {
            _storeManager.Save();
        }

        public IEnumerable<ComponentQuery> GetComponentQueryAttributes()
        {
            // The toolchain type is read once and applied to every query from this call.
            var cType = ProjectHelper.GetCurrentToolchainType(_projectHandle);
            // The components are copied into a list now, but Select is lazy. Each query is built
            // when the caller enumerates it, and device name and binary type are read at that
            // time.
            return new List<ProjectComponent>(GetComponents())
                .Select(projectComponent => GetComponentQuery(projectComponent, cType));
        }

        public ComponentQuery GetComponentQueryAttribute(IProjectComponent projectComponent)
        {
            string toolchainType = ProjectHelper.GetCurrentToolchainType(_projectHandle);
            // Only a ProjectComponent instance is accepted; any other IProjectComponent throws
            // InvalidCastException.
            return GetComponentQuery((ProjectComponent)projectComponent, toolchainType);
        }

        private ComponentQuery GetComponentQuery(ProjectComponent projectComponent, string toolchainType)
        {
            var queryattr = projectComponent.GetComponentQuery();
            queryattr.Bind(QueryAttribute.eCType, toolchainType);
            queryattr.Bind(QueryAttribute.eDevice, _projectHandle.DeviceName);

            var atbinaryType = ProjectHelper.GetOutputTypeAsString(_projectHandle);
            // Binary type is bound only when the project reports a non-empty value, while
            // toolchain type and device are bound even when null or empty.
            if (!string.IsNullOrEmpty( atbinaryType ) )
            {
                queryattr.Bind( QueryAttribute.eAtBinaryType, atbinaryType );
            }

            return queryattr;
        }

        public ProjectComponent GetComponent(ProjectComponentFilter projectComponentFilter)
        {
            return _storeManager.RetrieveComponent(projectComponentFilter);
        }

        public ProjectComponent GetComponent(IComponent component)
        {
            // Finds a stored component by the seven attributes of a repository component.
            return GetComponent(ProjectComponentFilter.CreateProjectComponentFilter(component));
        }

        public void UpdateComponentInfoFilePath()
        {
            _storeManager.UpdateComponentInfoFilePath(GetComponentInfoFilePath());
        }
    }
}
