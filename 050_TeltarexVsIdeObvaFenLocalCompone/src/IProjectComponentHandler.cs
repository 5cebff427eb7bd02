/*
 * Declares the project-level operations on ProjectComponent objects. A caller can add a single
 * component or a whole tree, check whether an update is needed, update, remove with or without a
 * dependency check, and commit. It can also list components, look one up by IComponent or by
 * filter, get each component's ComponentQuery, and read or update the component-info file path.
 * Only the declarations are shown, so behaviour comes from the implementing class.
 */
using System.Collections.Generic;
using TeltarexPackManagerWrapper;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    public interface IProjectComponentHandler
    {
        void AddComponent(ProjectComponent projectComponent);
        IProjectComponent AddComponentTree(ProjectComponent projectComponent);
        bool IsUpdateNeededForThisComponent(ProjectComponent newComponent);
        IProjectComponent UpdateComponent(ProjectComponent newComponent);
        IProjectComponent RemoveComponent(ProjectComponent projectComponent);
        IEnumerable<ProjectComponent> GetComponents();
        bool CanRemove(ProjectComponent projectComponent);
        IProjectComponent ForceRemoveComponent(ProjectComponent projectComponent);
        void Commit();
        IEnumerable<ComponentQuery> GetComponentQueryAttributes();
        ComponentQuery GetComponentQueryAttribute(IProjectComponent projectComponent);
        ProjectComponent GetComponent(IComponent component);
        ProjectComponent GetComponent(ProjectComponentFilter projectComponentFilter);
        void UpdateComponentInfoFilePath();
        string GetComponentInfoFilePath();
    }
}
