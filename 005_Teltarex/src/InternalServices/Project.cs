/*
 * Wraps one project hierarchy and turns its add and delete notifications into ItemAdded and
 * ItemRemoved events that carry the item's canonical name. The constructor subscribes to the
 * hierarchy's events and keeps the cookie, and the subscription lasts until Dispose hands that
 * cookie back. File paths are read through a HierarchyEnumerator over the same hierarchy. Two
 * instances are equal when they wrap the same hierarchy reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    public class ProjectItemEventArgs: ProjectEventArgs
    {
        public string ItemFilePath { get; set; }
    }
    

    public class ProjectEventArgs : EventArgs
    {
        public Project Project { get; set; }
    }
    public class Project : IVsHierarchyEvents, IDisposable
    {
        private HierarchyEnumerator hierarchyEnumerator;
        private uint cookie;
        public IVsHierarchy ProjectHierarchy { get; private set; }

        /// <summary>
        /// SolutionEventsDispatcher sets this to true when the project opens and to false when it
        /// is about to close.
        /// </summary>
        public bool IsLoaded { get; internal set; }

        public event EventHandler<ProjectItemEventArgs> ItemAdded;
        public event EventHandler<ProjectItemEventArgs> ItemRemoved;

        public Project(IVsHierarchy projectHierarchy)
        {
            ProjectHierarchy = projectHierarchy;
            hierarchyEnumerator = new HierarchyEnumerator(projectHierarchy);
            projectHierarchy.AdviseHierarchyEvents(this, out cookie);
        }

        /// <summary>
        /// Lazy: each enumeration walks the whole hierarchy again, leaving out the root item.
        /// </summary>
        public IEnumerable<string> GetItemFilePaths()
        {
            return hierarchyEnumerator.GetItemIds().Select(itemId => hierarchyEnumerator.GetCanonicalName(itemId));
        }
        
        public int OnInvalidateIcon(IntPtr hicon)
        {
            return VSConstants.S_OK;
        }

        public int OnInvalidateItems(uint itemidParent)
        {
            return VSConstants.S_OK;
        }

        public int OnItemAdded(uint itemidParent, uint itemidSiblingPrev, uint itemidAdded)
        {
            string path = hierarchyEnumerator.GetCanonicalName(itemidAdded);

            if (ItemAdded != null)
            {   
                ItemAdded(this, new ProjectItemEventArgs {Project = this, ItemFilePath = path});
            }

            return VSConstants.S_OK;
        }

        public int OnItemDeleted(uint itemid)
        {
            string path = hierarchyEnumerator.GetCanonicalName(itemid);

            if (ItemRemoved != null)
            {
                ItemRemoved(this, new ProjectItemEventArgs { Project = this, ItemFilePath = path });
            }

            return VSConstants.S_OK;
        }

        public int OnItemsAppended(uint itemidParent)
        {
            return VSConstants.S_OK;
        }

        public int OnPropertyChanged(uint itemid, int propid, uint flags)
        {
            return VSConstants.S_OK;
        }

        public void Dispose()
        {
            ProjectHierarchy.UnadviseHierarchyEvents(cookie);
        }

        /// <summary>
        /// Equality compares hierarchy references, which matches GetHashCode, so two wrappers of
        /// one hierarchy count as the same key in lists, dictionaries and hash sets.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;

            var project = obj as Project;
            if (project == null) return false;

            return project.ProjectHierarchy == ProjectHierarchy;
        }

        public override int GetHashCode()
        {
            if (ProjectHierarchy == null) return 0;
            return ProjectHierarchy.GetHashCode();
        }

        /// <summary>
        /// Uses an exact, case-sensitive match against each canonical name, and each call costs a
        /// full hierarchy walk.
        /// </summary>
        public bool HasItem(string filePath)
        {
            return GetItemFilePaths().Contains(filePath);
        }
    }
}
