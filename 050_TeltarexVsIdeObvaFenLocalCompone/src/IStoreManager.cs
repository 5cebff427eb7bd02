/*
 * Contract that StoreManager implements to keep project components and the links between them.
 * RetrieveComponent returns the first component matching a filter, or null. Save persists the
 * current set through the store's serializer, and UpdateComponentInfoFilePath passes a new store
 * file path on to it.
 */
using System.Collections.Generic;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    interface IStoreManager
    {
        void AddComponent(ProjectComponent projectComponent);
        IProjectComponent AddComponentTree(ProjectComponent projectComponent);
        IProjectComponent RemoveComponent(ProjectComponent projectComponent);
        bool CanRemove(ProjectComponent projectComponent);
        IProjectComponent ForceRemoveComponent(ProjectComponent projectComponent);
        IEnumerable<ProjectComponent> GetComponents();
        ProjectComponent RetrieveComponent(ProjectComponentFilter projectComponentFilter);
        void Save();
        bool IsUpdateNeededForThisComponent(ProjectComponent newComponent);
        IProjectComponent UpdateComponent(ProjectComponent newComponent);
        void UpdateComponentInfoFilePath(string storeFilePath);
    }
}
