// Stand-in for the managed project framework (outside code, not served by any registry):
// the References folder of the project tree and its reference nodes.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;

namespace Microsoft.VisualStudio.Project
{
    public class ReferenceContainerNode : HierarchyNode
    {
        public ReferenceContainerNode(ProjectNode root)
            : base(root)
        {
            VirtualNodeName = "References";
            ExcludeNodeFromScc = true;
        }

        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_VirtualFolder; }
        }

        public override string Url
        {
            get { return VirtualNodeName; }
        }

        public override string Caption
        {
            // This stub gives a fixed English caption. The framework's container reads the
            // localized folder name from its resources.
            get { return "References"; }
        }

        public override int SortPriority
        {
            get { return 200; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_REFERENCEROOT; }
        }

        protected virtual string[] SupportedReferenceTypes
        {
            get { return new[] { ProjectFileConstants.ProjectReference, ProjectFileConstants.Reference, ProjectFileConstants.COMReference }; }
        }

        public IList<ReferenceNode> EnumReferences()
        {
            var list = new List<ReferenceNode>();
            for (HierarchyNode child = FirstChild; child != null; child = child.NextSibling)
            {
                ReferenceNode reference = child as ReferenceNode;
                if (reference != null)
                {
                    list.Add(reference);
                }
            }
            return list;
        }

        /// <summary>Adds the reference chosen in the selector to the project file and the tree.</summary>
        public ReferenceNode AddReferenceFromSelectorData(VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null)
        {
            ReferenceNode node;
            switch (selectorData.type)
            {
                case VSCOMPONENTTYPE.VSCOMPONENTTYPE_Project:
                    node = CreateProjectReferenceNode(selectorData);
                    break;
                case VSCOMPONENTTYPE.VSCOMPONENTTYPE_Com2:
                    node = CreateComReferenceNode(selectorData, wrapperTool);
                    break;
                default:
                    node = CreateFileComponent(selectorData, wrapperTool);
                    break;
            }
            if (node != null)
            {
                node.AddReference();
            }
            return node;
        }

        /// <summary>Adds a node for each reference item of a supported type.</summary>
        public virtual void LoadReferencesFromBuildProject(MSBuild.Project buildProject)
        {
            foreach (string referenceType in SupportedReferenceTypes)
            {
                foreach (MSBuild.ProjectItem item in buildProject.GetItems(referenceType))
                {
                    ProjectElement element = new ProjectElement(ProjectMgr, item, false);
                    ReferenceNode node = CreateReferenceNode(referenceType, element);
                    if (node != null)
                    {
                        AddChild(node);
                    }
                }
            }
        }

        protected virtual ReferenceNode CreateReferenceNode(string referenceType, ProjectElement element)
        {
            switch (referenceType)
            {
                case ProjectFileConstants.ProjectReference:
                    return CreateProjectReferenceNode(element);
                case ProjectFileConstants.Reference:
                    return CreateAssemblyReferenceNode(element);
                case ProjectFileConstants.COMReference:
                    return CreateComReferenceNode(element);
            }
            return null;
        }

        protected virtual ProjectReferenceNode CreateProjectReferenceNode(ProjectElement element)
        {
            return new ProjectReferenceNode(ProjectMgr, element);
        }

        protected virtual ProjectReferenceNode CreateProjectReferenceNode(VSCOMPONENTSELECTORDATA selectorData)
        {
            return new ProjectReferenceNode(ProjectMgr, selectorData.bstrTitle, selectorData.bstrFile, selectorData.bstrProjRef);
        }

        protected virtual AssemblyReferenceNode CreateAssemblyReferenceNode(ProjectElement element)
        {
            return new AssemblyReferenceNode(ProjectMgr, element);
        }

        protected virtual AssemblyReferenceNode CreateAssemblyReferenceNode(string fileName)
        {
            return new AssemblyReferenceNode(ProjectMgr, fileName);
        }

        protected virtual ComReferenceNode CreateComReferenceNode(ProjectElement reference)
        {
            return new ComReferenceNode(ProjectMgr, reference);
        }

        protected virtual ComReferenceNode CreateComReferenceNode(VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null)
        {
            return new ComReferenceNode(ProjectMgr, selectorData, wrapperTool);
        }

        protected virtual ReferenceNode CreateFileComponent(VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null)
        {
            return CreateAssemblyReferenceNode(selectorData.bstrFile);
        }

    }

    public abstract class ReferenceNode : HierarchyNode
    {
        protected ReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            ExcludeNodeFromScc = true;
        }

        protected ReferenceNode(ProjectNode root)
            : base(root)
        {
            ExcludeNodeFromScc = true;
        }

        public override Guid ItemTypeGuid
        {
            get { return Guid.Empty; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_REFERENCE; }
        }

        public override string Caption
        {
            get { return ItemNode == null ? string.Empty : Path.GetFileNameWithoutExtension(ItemNode.GetMetadata(ProjectFileConstants.Include)); }
        }

        public virtual bool CanRemoveReference
        {
            get { return true; }
        }

        protected virtual bool CanShowDefaultIcon()
        {
            return !string.IsNullOrEmpty(Url) && File.Exists(Url);
        }

        /// <summary>Writes the reference to the project file and puts the node under the References folder.</summary>
        public virtual void AddReference()
        {
            // This stub makes no check for a reference that is already in the project. The
            // framework's AddReference refuses a duplicate before it binds the data or adds the
            // node.
            ReferenceContainerNode container = ProjectMgr.GetReferenceContainer();
            BindReferenceData();
            if (container != null && Parent == null)
            {
                container.AddChild(this);
            }
            ProjectMgr.SetProjectFileDirty(true);
        }

        protected virtual void BindReferenceData()
        {
        }

        public override void Remove(bool removeFromStorage)
        {
            base.Remove(false);
        }
    }

    public class AssemblyReferenceNode : ReferenceNode
    {
        private readonly string assemblyPath;

        public AssemblyReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            // In this stub the path comes only from the HintPath metadata, so a reference without
            // one has an empty Url and caption. The framework's node resolves the assembly through
            // MSBuild and takes its caption from the assembly name.
            assemblyPath = element.GetMetadata("HintPath");
        }

        public AssemblyReferenceNode(ProjectNode root, string assemblyPath)
            : base(root)
        {
            if (string.IsNullOrEmpty(assemblyPath))
            {
                throw new ArgumentNullException("assemblyPath");
            }
            this.assemblyPath = assemblyPath;
        }

        public override string Url
        {
            get { return assemblyPath ?? string.Empty; }
        }

        public override string Caption
        {
            get { return Path.GetFileNameWithoutExtension(Url); }
        }

        protected override void BindReferenceData()
        {
            if (ItemNode == null)
            {
                ItemNode = new ProjectElement(ProjectMgr, Caption, ProjectFileConstants.Reference);
                ItemNode.SetMetadata("HintPath", assemblyPath.MakeRelativeIfRooted(ProjectMgr.BaseURI));
            }
        }
    }

    public class ProjectReferenceNode : ReferenceNode
    {
        private readonly string referencedProjectName;
        private readonly string projectPath;
        private readonly string projectReference;

        public ProjectReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            referencedProjectName = element.GetMetadata(ProjectFileConstants.Name);
            projectPath = element.GetFullPathForElement();
            projectReference = element.GetMetadata(ProjectFileConstants.Project);
        }

        public ProjectReferenceNode(ProjectNode root, string referencedProjectName, string projectPath, string projectReference)
            : base(root)
        {
            this.referencedProjectName = referencedProjectName;
            this.projectPath = projectPath;
            this.projectReference = projectReference;
        }

        public override string Caption
        {
            get { return referencedProjectName ?? Path.GetFileNameWithoutExtension(projectPath ?? string.Empty); }
        }

        public override string Url
        {
            get { return projectPath ?? string.Empty; }
        }

        /// <summary>The referenced project's path relative to this project.</summary>
        public string ReferencedProjectRelativePath
        {
            get
            {
                if (ItemNode != null && !ItemNode.IsVirtual)
                {
                    return ItemNode.GetMetadata(ProjectFileConstants.Include);
                }
                return (projectPath ?? string.Empty).MakeRelativeIfRooted(ProjectMgr.BaseURI);
            }
        }

        /// <summary>The project's guid as written in the reference ("{guid}|path" or "{guid}").</summary>
        public Guid ReferencedProjectGuid
        {
            get
            {
                Guid guid;
                string text = projectReference ?? string.Empty;
                int bar = text.IndexOf('|');
                return Guid.TryParse(bar >= 0 ? text.Substring(0, bar) : text, out guid) ? guid : Guid.Empty;
            }
        }

        protected override void BindReferenceData()
        {
            if (ItemNode == null)
            {
                ItemNode = new ProjectElement(ProjectMgr, projectPath.MakeRelativeIfRooted(ProjectMgr.BaseURI), ProjectFileConstants.ProjectReference);
            }
            ItemNode.SetMetadata(ProjectFileConstants.Name, referencedProjectName);
            ItemNode.SetMetadata(ProjectFileConstants.Project, ReferencedProjectGuid.ToString("B"));
            ItemNode.SetMetadata(ProjectFileConstants.Private, "True");
        }
    }

    public class ComReferenceNode : ReferenceNode
    {
        private readonly string typeName;

        public ComReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            // In this stub only the type name is read from the item, so TypeGuid stays empty and
            // the version and locale values stay null. The framework's node reads them from the
            // item's Guid, VersionMajor, VersionMinor and Lcid metadata.
            typeName = element.GetMetadata(ProjectFileConstants.Include);
        }

        public ComReferenceNode(ProjectNode root, VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null)
            : base(root)
        {
            typeName = selectorData.bstrTitle;
            TypeGuid = selectorData.guidTypeLibrary;
            MajorVersionNumber = selectorData.wTypeLibraryMajorVersion.ToString();
            MinorVersionNumber = selectorData.wTypeLibraryMinorVersion.ToString();
            LCID = selectorData.lcidTypeLibrary.ToString();
            WrapperTool = wrapperTool;
        }

        public Guid TypeGuid { get; private set; }

        public string MajorVersionNumber { get; private set; }

        public string MinorVersionNumber { get; private set; }

        public string LCID { get; private set; }

        public string WrapperTool { get; private set; }

        public override string Caption
        {
            get { return typeName ?? string.Empty; }
        }

        protected override void BindReferenceData()
        {
            if (ItemNode == null)
            {
                ItemNode = new ProjectElement(ProjectMgr, typeName, ProjectFileConstants.COMReference);
                ItemNode.SetMetadata("Guid", TypeGuid.ToString("B"));
                ItemNode.SetMetadata("VersionMajor", MajorVersionNumber);
                ItemNode.SetMetadata("VersionMinor", MinorVersionNumber);
                ItemNode.SetMetadata("Lcid", LCID);
                ItemNode.SetMetadata("WrapperTool", WrapperTool);
            }
        }
    }
}
