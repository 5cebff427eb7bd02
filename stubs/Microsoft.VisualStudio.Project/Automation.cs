// Stand-in for the managed project framework (outside code, not served by any registry):
// the automation (EnvDTE) objects of a project and of its items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EnvDTE;

namespace Microsoft.VisualStudio.Project.Automation
{
    [ComVisible(true)]
    public class OAProject : EnvDTE.Project
    {
        private readonly ProjectNode project;

        public OAProject(ProjectNode project)
        {
            this.project = project;
        }

        public ProjectNode Project
        {
            get { return project; }
        }

        public virtual string Name
        {
            get { return project.Caption; }
            // Setting the name does nothing in this stub, while the framework's OAProject renames
            // the project node.
            set { }
        }

        public virtual string FileName
        {
            get { return project.FileName; }
        }

        public virtual string FullName
        {
            get { return project.FileName; }
        }

        public virtual string UniqueName
        {
            get { return project.FileName; }
        }

        public virtual string Kind
        {
            get { return project.ProjectGuid.ToString("B"); }
        }

        public virtual bool IsDirty
        {
            get { return project.IsDirty; }
            set { project.SetProjectFileDirty(value); }
        }

        public virtual bool Saved
        {
            get { return !project.IsDirty; }
            set { project.SetProjectFileDirty(!value); }
        }

        public virtual object Object
        {
            get { return project; }
        }

        public virtual ProjectItems ProjectItems
        {
            get { return new OANavigableProjectItems(this, ChildItems(project), project); }
        }

        internal List<ProjectItem> ChildItems(HierarchyNode node)
        {
            var list = new List<ProjectItem>();
            for (HierarchyNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                ProjectItem item = child.GetAutomationObject() as ProjectItem;
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public virtual void Save(string fileName)
        {
            project.Save(string.IsNullOrEmpty(fileName) ? project.FileName : fileName, 1, 0);
        }

        public virtual void SaveAs(string newFileName)
        {
            Save(newFileName);
        }

        public virtual void Delete()
        {
        }

        public virtual object get_Extender(string extenderName)
        {
            return null;
        }

        public virtual object ExtenderNames
        {
            get { return new string[0]; }
        }

        public virtual string ExtenderCATID
        {
            get { return string.Empty; }
        }

        public virtual Projects Collection { get { return null; } }
        /// <summary>
        /// The DTE is always null in this stub, while the framework's OAProject gets it from the
        /// project's service provider.
        /// </summary>
        public virtual DTE DTE { get { return null; } }
        public virtual Properties Properties { get { return null; } }
        public virtual CodeModel CodeModel { get { return null; } }
        public virtual Globals Globals { get { return null; } }
        public virtual ConfigurationManager ConfigurationManager { get { return null; } }
        public virtual ProjectItem ParentProjectItem { get { return null; } }
    }

    [ComVisible(true)]
    public class OAProjectItem<T> : ProjectItem where T : HierarchyNode
    {
        private readonly OAProject project;
        private readonly T node;

        public OAProjectItem(OAProject project, T node)
        {
            this.project = project;
            this.node = node;
        }

        public T Node
        {
            get { return node; }
        }

        public OAProject Project
        {
            get { return project; }
        }

        public virtual string Name
        {
            get { return node.Caption; }
            set { node.SetEditLabel(value); }
        }

        public virtual string Kind
        {
            get { return node.ItemTypeGuid.ToString("B"); }
        }

        public virtual short FileCount
        {
            get { return 1; }
        }

        public virtual ProjectItems ProjectItems
        {
            get { return new OANavigableProjectItems(project, project.ChildItems(node), node); }
        }

        public virtual ProjectItems Collection
        {
            get { return null; }
        }

        public virtual EnvDTE.Project ContainingProject
        {
            get { return project; }
        }

        public virtual object Object
        {
            get { return node; }
        }

        public virtual bool IsDirty { get; set; }

        public virtual bool Saved { get; set; }

        public virtual string get_FileNames(short index)
        {
            return node.Url;
        }

        public virtual bool get_IsOpen(string viewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}")
        {
            return false;
        }

        public virtual Window Open(string viewKind = "{00000000-0000-0000-0000-000000000000}")
        {
            return null;
        }

        public virtual void Remove()
        {
            node.Remove(false);
        }

        public virtual void Delete()
        {
            node.Remove(true);
        }

        public virtual void Save(string fileName = "")
        {
        }

        public virtual bool SaveAs(string newFileName)
        {
            return false;
        }

        public virtual void ExpandView()
        {
        }

        public virtual object get_Extender(string extenderName)
        {
            return null;
        }

        public virtual object ExtenderNames
        {
            get { return new string[0]; }
        }

        public virtual string ExtenderCATID
        {
            get { return string.Empty; }
        }

        public virtual DTE DTE { get { return null; } }
        public virtual Properties Properties { get { return null; } }
        public virtual FileCodeModel FileCodeModel { get { return null; } }
        public virtual Document Document { get { return null; } }
        public virtual EnvDTE.Project SubProject { get { return null; } }
        public virtual ConfigurationManager ConfigurationManager { get { return null; } }
    }

    /// <summary>The items of a node, as automation sees them.</summary>
    [ComVisible(true)]
    public class OANavigableProjectItems : ProjectItems
    {
        private readonly OAProject project;
        private readonly IList<ProjectItem> items;
        private readonly HierarchyNode nodeWithItems;

        public OANavigableProjectItems(OAProject project, IList<ProjectItem> items, HierarchyNode nodeWithItems)
        {
            this.project = project;
            this.items = items;
            this.nodeWithItems = nodeWithItems;
        }

        public virtual int Count
        {
            get { return items.Count; }
        }

        public virtual object Parent
        {
            get { return nodeWithItems.GetAutomationObject(); }
        }

        public virtual EnvDTE.Project ContainingProject
        {
            get { return project; }
        }

        public virtual string Kind
        {
            get { return "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}"; }
        }

        public virtual DTE DTE
        {
            get { return null; }
        }

        /// <summary>The item at a 1-based index, or of the name.</summary>
        public virtual ProjectItem Item(object index)
        {
            // An index out of range or an unknown name gives null in this stub, whereas the
            // framework's collection throws an argument exception.
            if (index is int)
            {
                int i = (int)index;
                return i >= 1 && i <= items.Count ? items[i - 1] : null;
            }
            string name = index as string;
            foreach (ProjectItem item in items)
            {
                if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        public virtual IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public virtual ProjectItem AddFromFile(string fileName)
        {
            return null;
        }

        public virtual ProjectItem AddFromTemplate(string fileName, string name)
        {
            return null;
        }

        public virtual ProjectItem AddFromDirectory(string directory)
        {
            return null;
        }

        public virtual ProjectItem AddFolder(string name, string kind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
        {
            return null;
        }

        public virtual ProjectItem AddFromFileCopy(string filePath)
        {
            return null;
        }
    }
}
