// Stand-in for the managed project framework (outside code, not served by any registry):
// the browse objects that the Properties window shows for nodes.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>Marks whether a property is reachable through automation.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Interface, Inherited = false)]
    public sealed class AutomationBrowsableAttribute : Attribute
    {
        public AutomationBrowsableAttribute(bool browsable)
        {
            Browsable = browsable;
        }

        public bool Browsable { get; private set; }
    }

    /// <summary>A property's category in the Properties window.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// In this stub the category text is shown as given. The framework's attribute treats it as
        /// a resource key and looks up the localized category name.
        /// </summary>
        public SRCategoryAttribute(string category)
            : base(category)
        {
        }
    }

    /// <summary>
    /// In this stub the class is a plain base with no type descriptor. The framework's
    /// LocalizableProperties implements ICustomTypeDescriptor, so the Properties window shows
    /// localized names and categories.
    /// </summary>
    [ComVisible(true)]
    public class LocalizableProperties
    {
        public virtual string GetClassName()
        {
            return GetType().FullName;
        }

        public virtual string GetComponentName()
        {
            return null;
        }
    }

    [ComVisible(true)]
    public class NodeProperties : LocalizableProperties
    {
        private readonly HierarchyNode node;

        public NodeProperties(HierarchyNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            this.node = node;
        }

        [Browsable(false)]
        [AutomationBrowsable(false)]
        public HierarchyNode Node
        {
            get { return node; }
        }

        [Browsable(false)]
        public virtual string Name
        {
            get { return node.Caption; }
        }

        public override string GetComponentName()
        {
            return node.Caption;
        }
    }

    [ComVisible(true)]
    public class FileNodeProperties : NodeProperties
    {
        public FileNodeProperties(HierarchyNode node)
            : base(node)
        {
        }

        [Browsable(false)]
        public virtual string FileName
        {
            get { return Node.Caption; }
        }

        [Browsable(false)]
        public string FullPath
        {
            get { return Node.Url; }
        }

        /// <summary>The item type of the file in the project file (Compile, None, ...).</summary>
        public virtual string BuildAction
        {
            get { return Node.ItemNode == null ? string.Empty : Node.ItemNode.ItemName; }
            set
            {
                if (Node.ItemNode != null)
                {
                    Node.ItemNode.ItemName = value;
                }
            }
        }
    }

    [ComVisible(true)]
    public class SingleFileGeneratorNodeProperties : FileNodeProperties
    {
        public SingleFileGeneratorNodeProperties(HierarchyNode node)
            : base(node)
        {
        }

        public virtual string CustomTool
        {
            get { return Node.ItemNode.GetMetadata("Generator"); }
            set { Node.ItemNode.SetMetadata("Generator", value); }
        }

        public virtual string CustomToolNamespace
        {
            get { return Node.ItemNode.GetMetadata("CustomToolNamespace"); }
            set { Node.ItemNode.SetMetadata("CustomToolNamespace", value); }
        }
    }

    [ComVisible(true)]
    public class ProjectNodeProperties : NodeProperties
    {
        public ProjectNodeProperties(ProjectNode node)
            : base(node)
        {
        }

        [Browsable(false)]
        public string ProjectFolder
        {
            get { return ((ProjectNode)Node).ProjectFolder; }
        }

        [Browsable(false)]
        public string ProjectFile
        {
            get { return ((ProjectNode)Node).ProjectFile; }
        }

        [Browsable(false)]
        public string FullPath
        {
            get { return Path.GetDirectoryName(((ProjectNode)Node).FileName) + Path.DirectorySeparatorChar; }
        }
    }
}
