// Stand-in for the managed project framework (outside code, not served by any registry):
// ProjectElement, one item of the project file (an MSBuild item), or a virtual one that is not in the file.
using System;
using System.Collections.Generic;
using System.IO;
using MSBuild = Microsoft.Build.Evaluation;

namespace Microsoft.VisualStudio.Project
{
    public class ProjectElement
    {
        private readonly ProjectNode itemProject;
        private readonly Dictionary<string, string> virtualProperties;
        private MSBuild.ProjectItem item;
        private bool deleted;

        public ProjectElement(ProjectNode project, MSBuild.ProjectItem existingItem, bool virtualFolder)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            itemProject = project;
            item = existingItem;
            IsVirtual = virtualFolder;
            if (virtualFolder)
            {
                virtualProperties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>Adds a new item of the given type to the project file.</summary>
        public ProjectElement(ProjectNode project, string itemPath, string itemType)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            if (string.IsNullOrEmpty(itemPath))
            {
                throw new ArgumentException(SR.GetString(SR.ParameterCannotBeNullOrEmpty), "itemPath");
            }
            itemProject = project;
            // itemType is not checked and itemPath is added unescaped in this stub; the
            // framework's element throws on an empty itemType and escapes the path for MSBuild.
            IList<MSBuild.ProjectItem> added = project.BuildProject.AddItem(itemType, itemPath);
            item = added.Count > 0 ? added[0] : null;
            project.SetProjectFileDirty(true);
        }

        public event EventHandler<EventArgs> ItemNameChanged;

        public bool IsVirtual { get; private set; }

        public MSBuild.ProjectItem Item
        {
            get { return item; }
        }

        public string ItemName
        {
            get
            {
                if (IsVirtual || item == null)
                {
                    return string.Empty;
                }
                return item.ItemType;
            }
            set
            {
                if (!IsVirtual && item != null && !string.Equals(item.ItemType, value, StringComparison.Ordinal))
                {
                    item.ItemType = value;
                    itemProject.SetProjectFileDirty(true);
                    EventHandler<EventArgs> handler = ItemNameChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        public string GetMetadata(string attributeName)
        {
            if (IsVirtual)
            {
                string value;
                return virtualProperties.TryGetValue(attributeName, out value) ? value : string.Empty;
            }
            if (item == null || deleted)
            {
                return string.Empty;
            }
            if (string.Equals(attributeName, ProjectFileConstants.Include, StringComparison.OrdinalIgnoreCase))
            {
                return item.EvaluatedInclude;
            }
            return item.GetMetadataValue(attributeName);
        }

        public void SetMetadata(string attributeName, string attributeValue)
        {
            if (IsVirtual)
            {
                virtualProperties[attributeName] = attributeValue;
                return;
            }
            if (item == null || deleted)
            {
                return;
            }
            if (string.Equals(attributeName, ProjectFileConstants.Include, StringComparison.OrdinalIgnoreCase))
            {
                Rename(attributeValue);
                return;
            }
            if (attributeValue == null)
            {
                item.RemoveMetadata(attributeName);
            }
            else
            {
                item.SetMetadataValue(attributeName, attributeValue);
            }
            itemProject.SetProjectFileDirty(true);
        }

        public void Rename(string newPath)
        {
            if (IsVirtual || item == null)
            {
                return;
            }
            // newPath goes to MSBuild unescaped in this stub; the framework's element escapes it
            // first.
            item.Rename(newPath);
            itemProject.SetProjectFileDirty(true);
        }

        public void RemoveFromProjectFile()
        {
            if (!deleted && item != null && !IsVirtual)
            {
                itemProject.BuildProject.RemoveItem(item);
                itemProject.SetProjectFileDirty(true);
            }
            deleted = true;
            item = null;
        }

        public bool HasItemBeenDeleted()
        {
            return deleted;
        }

        public string GetFullPathForElement()
        {
            string path = GetMetadata(ProjectFileConstants.Include).ToFileSystemPath();
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(itemProject.ProjectFolder, path);
            }
            return Path.GetFullPath(path);
        }
    }
}
