// Stand-in for the managed project framework (outside code, not served by any registry):
// ProjectNode, the root of the project tree. It holds the project file as an MSBuild project,
// reads and writes its properties, builds the tree of files, folders and references, and keeps
// the current configuration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;
using OleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public class ProjectPropertyChangedArgs : EventArgs
    {
        public ProjectPropertyChangedArgs(string propertyName, string oldValue, string newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; private set; }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }
    }

    public abstract partial class ProjectNode : HierarchyNode, IProjectEventsListener, IVsProject3
    {
        private readonly Dictionary<string, object> projectObjects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private ConfigProvider configProvider;
        private ReferenceContainerNode referenceContainer;
        private ServiceProvider site;
        private TaskProvider taskProvider;
        private NodeIcons imageHandler;
        private string currentConfigName;
        private bool isDirty;

        protected ProjectNode()
        {
            ItemIdMap = new NodeIdMap();
            ProjectMgr = this;
            ID = ItemIdMap.Add(this);
            CanProjectDeleteItems = true;
            IsClosed = true;
        }

        public event EventHandler<ProjectPropertyChangedArgs> OnProjectPropertyChanged;

        public bool IsProjectEventsListener { get; set; }

        /// <summary>The listener whose AfterProjectFileOpened the project handles.</summary>
        internal IProjectEvents ProjectEventsProvider
        {
            set
            {
                if (value != null)
                {
                    IsProjectEventsListener = true;
                    value.AfterProjectFileOpened += OnAfterProjectOpen;
                }
            }
        }

        #region properties

        public MSBuild.Project BuildProject { get; set; }

        public ProjectCollection BuildEngine { get; protected set; }

        /// <summary>The evaluated project of the current configuration.</summary>
        public ProjectInstance CurrentConfig { get; protected set; }

        public NodeIdMap ItemIdMap { get; private set; }

        public NodeIcons ImageHandler
        {
            get { return imageHandler ?? (imageHandler = new NodeIcons()); }
        }

        public ServiceProvider Site
        {
            get { return site; }
        }

        public ProjectPackage Package { get; set; }

        public TaskProvider TaskProvider
        {
            get
            {
                if (taskProvider == null && site != null)
                {
                    taskProvider = new TaskProvider(site);
                }
                return taskProvider;
            }
        }

        /// <summary>Full path of the project file.</summary>
        public string FileName { get; protected set; }

        /// <summary>File name of the project file, without its folder.</summary>
        public string ProjectFile
        {
            get { return Path.GetFileName(FileName ?? string.Empty); }
            set { SetEditLabel(value); }
        }

        public string ProjectFolder
        {
            get { return Path.GetDirectoryName(FileName ?? string.Empty); }
        }

        public UrlPath BaseURI
        {
            get { return new UrlPath(ProjectFolder + Path.DirectorySeparatorChar); }
        }

        public virtual string ProjectName
        {
            get { return Path.GetFileNameWithoutExtension(FileName ?? string.Empty); }
        }

        public Guid ProjectIDGuid { get; set; }

        public virtual Guid ProjectGuid
        {
            // This stub returns an empty GUID, unlike the managed project framework, where
            // ProjectGuid is abstract and each project type must supply its own factory GUID.
            get { return Guid.Empty; }
        }

        public virtual string ProjectType
        {
            // This stub returns an empty string, unlike the managed project framework, where
            // ProjectType is abstract and each project type must supply its own name.
            get { return string.Empty; }
        }

        public bool IsClosed { get; private set; }

        public bool IsNewProject { get; protected set; }

        public bool BuildInProgress { get; protected set; }

        public bool CanProjectDeleteItems { get; set; }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        public ConfigProvider ConfigProvider
        {
            get { return configProvider ?? (configProvider = CreateConfigProvider()); }
        }

        protected virtual bool SupportsProjectDesigner { get; set; }

        public override Guid ItemTypeGuid
        {
            get { return ProjectGuid; }
        }

        public override string Url
        {
            get { return FileName; }
        }

        public override string Caption
        {
            get { return ProjectName; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_PROJNODE; }
        }

        #endregion

        #region load, save and reload

        public virtual int SetSite(OleServiceProvider site)
        {
            this.site = new ServiceProvider(site);
            return VSConstants.S_OK;
        }

        public object GetService(Type type)
        {
            return site == null ? null : site.GetService(type);
        }

        /// <summary>Loads the project file (from the template when location and name name a new project) and builds its tree.</summary>
        public virtual void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            canceled = 0;
            IsNewProject = (flags & (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE) != 0;
            string projectFile = fileName;
            if (IsNewProject && !string.IsNullOrEmpty(location) && !string.IsNullOrEmpty(name))
            {
                projectFile = Path.Combine(location, name + Path.GetExtension(fileName));
                Directory.CreateDirectory(location);
                File.Copy(fileName, projectFile, true);
            }
            FileName = Path.GetFullPath(projectFile);
            if (BuildEngine == null)
            {
                // MSBuild looks for its own location first; outside Windows it is told this assembly's.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MSBUILD_EXE_PATH")))
                {
                    Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", typeof(ProjectNode).Assembly.Location);
                }
                BuildEngine = new ProjectCollection();
            }
            BuildProject = BuildEngine.LoadProject(FileName);
            if (ProjectIDGuid == Guid.Empty)
            {
                Guid guid;
                ProjectIDGuid = Guid.TryParse(BuildProject.GetPropertyValue(ProjectFileConstants.ProjectGuid), out guid) ? guid : Guid.NewGuid();
            }
            IsClosed = false;
            Reload();
            if (IsNewProject)
            {
                Save(FileName, 1, 0);
            }
            isDirty = false;
        }

        protected virtual void Reload()
        {
            for (HierarchyNode child = FirstChild; child != null; )
            {
                HierarchyNode next = child.NextSibling;
                RemoveChild(child);
                child = next;
            }
            referenceContainer = null;
            SetCurrentConfiguration();
            ProcessReferences();
            ProcessFolders();
            ProcessFiles();
            ProcessVirtualFolders();
        }

        public virtual int Save(string fileToBeSaved, int remember, uint formatIndex)
        {
            string target = string.IsNullOrEmpty(fileToBeSaved) ? FileName : fileToBeSaved;
            BuildProject.Save(target);
            if (remember != 0)
            {
                FileName = Path.GetFullPath(target);
                isDirty = false;
            }
            return VSConstants.S_OK;
        }

        public virtual int SaveCompleted(string filename)
        {
            return VSConstants.S_OK;
        }

        protected virtual void RenameProjectFile(string newFile)
        {
            if (string.IsNullOrEmpty(newFile) || string.Equals(newFile, FileName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            BuildProject.Save(newFile);
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            BuildProject.FullPath = newFile;
            FileName = newFile;
        }

        public virtual void SetProjectFileDirty(bool value)
        {
            isDirty = value;
        }

        public bool QueryEditProjectFile(bool suppressUI)
        {
            // This stub only reports whether the project is open, unlike the managed project
            // framework, which asks the shell's query-edit service whether the project file may be
            // edited (it may check the file out) and returns false if the edit is refused.
            return !IsClosed;
        }

        protected virtual void OnAfterProjectOpen(object sender, AfterProjectFileOpenedEventArgs e)
        {
        }

        internal void HandleAfterProjectOpen(object sender, AfterProjectFileOpenedEventArgs e)
        {
            OnAfterProjectOpen(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsClosed)
            {
                IsClosed = true;
                if (BuildEngine != null && BuildProject != null)
                {
                    BuildEngine.UnloadProject(BuildProject);
                }
                if (taskProvider != null)
                {
                    taskProvider.Dispose();
                    taskProvider = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region properties of the project file

        public virtual string GetProjectProperty(string propertyName)
        {
            return GetProjectProperty(propertyName, true);
        }

        /// <summary>The evaluated value of the property for the current configuration; null if it is not set.</summary>
        public virtual string GetProjectProperty(string propertyName, bool resetCache)
        {
            if (BuildProject == null)
            {
                return null;
            }
            if (resetCache)
            {
                BuildProject.ReevaluateIfNecessary();
            }
            ProjectProperty property = BuildProject.GetProperty(propertyName);
            return property == null ? null : property.EvaluatedValue;
        }

        /// <summary>The property's text as written in the project file.</summary>
        public string GetMsBuildPropertyUnEvaluated(string propertyName, bool resetCache)
        {
            if (BuildProject == null)
            {
                return null;
            }
            if (resetCache)
            {
                BuildProject.ReevaluateIfNecessary();
            }
            ProjectProperty property = BuildProject.GetProperty(propertyName);
            return property == null ? null : property.UnevaluatedValue;
        }

        /// <summary>Writes the property to the project file for every configuration and reports the change.</summary>
        public virtual void SetProjectProperty(string propertyName, string propertyValue)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            string oldValue = GetProjectProperty(propertyName, true);
            if (string.Equals(oldValue, propertyValue, StringComparison.Ordinal))
            {
                return;
            }
            BuildProject.SetProperty(propertyName, propertyValue ?? string.Empty);
            BuildProject.ReevaluateIfNecessary();
            SetProjectFileDirty(true);
            EventHandler<ProjectPropertyChangedArgs> handler = OnProjectPropertyChanged;
            if (handler != null)
            {
                handler(this, new ProjectPropertyChangedArgs(propertyName, oldValue, propertyValue));
            }
        }

        /// <summary>Objects that pages and tools keep with the project for the time it is open.</summary>
        public object GetProjectObject(string key)
        {
            object value;
            return projectObjects.TryGetValue(key, out value) ? value : null;
        }

        public void SetProjectObject(string key, object value)
        {
            projectObjects[key] = value;
        }

        #endregion

        #region configurations

        /// <summary>Evaluates the project for the named configuration.</summary>
        public void SetConfiguration(string config)
        {
            SetConfiguration(config, false);
        }

        public virtual void SetConfiguration(string config, bool force)
        {
            if (BuildProject == null || string.IsNullOrEmpty(config))
            {
                return;
            }
            string name = config;
            int pipe = name.IndexOf('|');
            if (pipe >= 0)
            {
                name = name.Substring(0, pipe);
            }
            if (force || !string.Equals(BuildProject.GetPropertyValue(ProjectFileConstants.Configuration), name, StringComparison.Ordinal))
            {
                BuildProject.SetGlobalProperty(ProjectFileConstants.Configuration, name);
                BuildProject.ReevaluateIfNecessary();
            }
            CurrentConfig = BuildProject.CreateProjectInstance();
        }

        /// <summary>Evaluates the project again for the active configuration.</summary>
        public void SetCurrentConfiguration()
        {
            if (BuildProject == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(currentConfigName))
            {
                currentConfigName = BuildProject.GetPropertyValue(ProjectFileConstants.Configuration);
            }
            if (string.IsNullOrEmpty(currentConfigName))
            {
                string[] names = ConfigProvider.GetConfigurationNames();
                currentConfigName = names.Length > 0 ? names[0] : "Debug";
            }
            SetConfiguration(currentConfigName, false);
        }

        public int GetCfgProvider(out IVsCfgProvider provider)
        {
            provider = ConfigProvider;
            return VSConstants.S_OK;
        }

        protected virtual ConfigProvider CreateConfigProvider()
        {
            return new ConfigProvider(this);
        }

        protected virtual Guid[] GetConfigurationDependentPropertyPages()
        {
            return new Guid[0];
        }

        protected virtual Guid[] GetConfigurationIndependentPropertyPages()
        {
            return new Guid[0];
        }

        protected virtual Guid[] GetPriorityProjectDesignerPages()
        {
            return new Guid[0];
        }

        #endregion

        #region build

        public virtual void PrepareBuild(string config, bool cleanBuild)
        {
            SetConfiguration(config);
        }

        /// <summary>Builds the target of the project for the current configuration, logging to the pane.</summary>
        public virtual bool Build(string target, IVsOutputWindowPane output)
        {
            if (BuildProject == null)
            {
                return false;
            }
            BuildInProgress = true;
            try
            {
                var loggers = new List<Microsoft.Build.Framework.ILogger>();
                Logger logger = BuildLogger ?? GetBuildLogger(output, this);
                if (logger != null)
                {
                    loggers.Add(logger);
                }
                return BuildProject.Build(target, loggers);
            }
            finally
            {
                BuildInProgress = false;
            }
        }

        /// <summary>The logger that the next builds write to (made for the output pane).</summary>
        protected Logger BuildLogger { get; set; }

        protected void SetOutputLogger(IVsOutputWindowPane output)
        {
            BuildLogger = GetBuildLogger(output, this);
        }

        public virtual void OnAfterBuild(EnvDTE.vsBuildAction buildAction)
        {
        }

        protected virtual Logger GetBuildLogger(IVsOutputWindowPane output, IVsHierarchy hierarchy)
        {
            return null;
        }

        #endregion

        #region the tree

        /// <summary>Adds a node for every reference item of the project file.</summary>
        protected virtual void ProcessReferences()
        {
            ReferenceContainerNode container = GetReferenceContainer();
            if (container == null)
            {
                container = CreateReferenceContainerNode();
                if (container == null)
                {
                    return;
                }
                referenceContainer = container;
                AddChild(container);
            }
            container.LoadReferencesFromBuildProject(BuildProject);
        }

        private void ProcessFolders()
        {
            foreach (ProjectItem item in BuildProject.GetItems(ProjectFileConstants.Folder))
            {
                string path = item.EvaluatedInclude.TrimEnd('\\', '/');
                if (path.Length > 0)
                {
                    CreateFolderNodes(path, new ProjectElement(this, item, false));
                }
            }
        }

        /// <summary>Adds a node for every file item (every item type but references, folders and project properties).</summary>
        private void ProcessFiles()
        {
            var dependents = new List<ProjectElement>();
            foreach (ProjectItem item in BuildProject.Items)
            {
                if (IsItemTypeFileType(item.ItemType) == false)
                {
                    continue;
                }
                var element = new ProjectElement(this, item, false);
                if (!string.IsNullOrEmpty(item.GetMetadataValue(ProjectFileConstants.DependentUpon)))
                {
                    dependents.Add(element);
                    continue;
                }
                HierarchyNode parent = GetItemParentNode(item.EvaluatedInclude);
                parent.AddChild(CreateFileNode(element));
            }
            foreach (ProjectElement element in dependents)
            {
                string parentName = Path.Combine(Path.GetDirectoryName(element.Item.EvaluatedInclude.ToFileSystemPath()), element.GetMetadata(ProjectFileConstants.DependentUpon).ToFileSystemPath());
                HierarchyNode parent = FindChild(Path.GetFullPath(Path.Combine(ProjectFolder, parentName))) ?? GetItemParentNode(element.Item.EvaluatedInclude);
                parent.AddChild(CreateDependentFileNode(element));
            }
        }

        protected virtual void ProcessVirtualFolders()
        {
        }

        private static bool IsItemTypeFileType(string type)
        {
            switch (type)
            {
                case ProjectFileConstants.Folder:
                case ProjectFileConstants.Reference:
                case ProjectFileConstants.ProjectReference:
                case ProjectFileConstants.COMReference:
                    return false;
            }
            return !type.StartsWith("_", StringComparison.Ordinal);
        }

        /// <summary>The folder node an item of the given relative path goes into; missing folders are created.</summary>
        private HierarchyNode GetItemParentNode(string relativePath)
        {
            string folder = Path.GetDirectoryName(relativePath.ToFileSystemPath().TrimEnd(Path.DirectorySeparatorChar));
            if (string.IsNullOrEmpty(folder) || Path.IsPathRooted(folder) || folder.StartsWith("..", StringComparison.Ordinal))
            {
                return this;
            }
            return CreateFolderNodes(folder, null);
        }

        /// <summary>Finds or creates the folder nodes of a relative path; the folders it creates are items of the project file.</summary>
        public HierarchyNode CreateFolderNodes(string path)
        {
            return CreateFolderNodes(path, null, false);
        }

        /// <summary>Finds or creates the folder nodes of a relative path.</summary>
        public HierarchyNode CreateFolderNodes(string path, ProjectElement element)
        {
            return CreateFolderNodes(path, element, true);
        }

        private HierarchyNode CreateFolderNodes(string path, ProjectElement element, bool virtualFolders)
        {
            HierarchyNode parent = this;
            string current = string.Empty;
            string[] parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                current = current.Length == 0 ? parts[i] : current + "\\" + parts[i];
                string full = Path.GetFullPath(Path.Combine(ProjectFolder, current.ToFileSystemPath()));
                HierarchyNode folder = null;
                for (HierarchyNode child = parent.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child is FolderNode && string.Equals(child.Url.TrimEnd('\\', '/'), full.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                    {
                        folder = child;
                        break;
                    }
                }
                if (folder == null)
                {
                    ProjectElement folderElement = i == parts.Length - 1 && element != null ? element
                        : virtualFolders ? new ProjectElement(this, null, true) : new ProjectElement(this, current + "\\", ProjectFileConstants.Folder);
                    if (folderElement.IsVirtual)
                    {
                        folderElement.SetMetadata(ProjectFileConstants.Include, current + "\\");
                    }
                    folder = CreateFolderNode(current, folderElement);
                    parent.AddChild(folder);
                }
                parent = folder;
            }
            return parent;
        }

        public virtual FileNode CreateFileNode(ProjectElement item)
        {
            return new FileNode(this, item);
        }

        /// <summary>Adds the file to the project file and makes its node.</summary>
        public FileNode CreateFileNode(string file)
        {
            return CreateFileNode(AddFileToMsBuild(file));
        }

        /// <summary>Adds the folder to the project file and makes its node.</summary>
        public FolderNode CreateFolderNode(string path)
        {
            string include = path.MakeRelativeIfRooted(BaseURI).TrimEnd('\\', '/') + "\\";
            return CreateFolderNode(path, new ProjectElement(this, include, ProjectFileConstants.Folder));
        }

        public virtual DependentFileNode CreateDependentFileNode(ProjectElement item)
        {
            return new DependentFileNode(this, item);
        }

        protected virtual FolderNode CreateFolderNode(string path, ProjectElement element)
        {
            return new FolderNode(this, path, element);
        }

        protected internal virtual HierarchyNode CreateNonMemberFolderNode(string relativePath)
        {
            return null;
        }

        protected internal virtual HierarchyNode CreateNonMemberFileNode(string relativePath)
        {
            return null;
        }

        protected virtual ReferenceContainerNode CreateReferenceContainerNode()
        {
            return new ReferenceContainerNode(this);
        }

        /// <summary>The order of two nodes in the tree: sort priority, then caption.</summary>
        public virtual int CompareNodes(HierarchyNode node1, HierarchyNode node2)
        {
            if (node1.SortPriority != node2.SortPriority)
            {
                return node1.SortPriority.CompareTo(node2.SortPriority);
            }
            return string.Compare(node1.Caption, node2.Caption, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The items of the project (all types) as evaluated for the current configuration.</summary>
        public IEnumerable<ProjectItemInstance> GetProjectItems()
        {
            if (BuildProject == null)
            {
                return new ProjectItemInstance[0];
            }
            ProjectInstance instance = CurrentConfig ?? BuildProject.CreateProjectInstance();
            return instance.Items;
        }

        /// <summary>Adds an item of the type to the project file.</summary>
        public virtual ProjectElement CreateMsBuildFileItem(string file, string itemType)
        {
            return new ProjectElement(this, file, itemType);
        }

        public int ParseCanonicalName(string name, out uint itemId)
        {
            itemId = VSConstants.VSITEMID_NIL;
            if (string.IsNullOrEmpty(name))
            {
                return VSConstants.E_INVALIDARG;
            }
            if (string.Equals(name, FileName, StringComparison.OrdinalIgnoreCase))
            {
                itemId = VSConstants.VSITEMID_ROOT;
                return VSConstants.S_OK;
            }
            HierarchyNode node = FindNodeRecursively(this, Path.IsPathRooted(name) ? name : Path.Combine(ProjectFolder, name));
            if (node == null)
            {
                return VSConstants.E_FAIL;
            }
            itemId = node.ID;
            return VSConstants.S_OK;
        }

        /// <summary>The node under the parent whose document is the file.</summary>
        public static HierarchyNode FindNodeRecursively(HierarchyNode parent, string fileName)
        {
            for (HierarchyNode child = parent.FirstChild; child != null; child = child.NextSibling)
            {
                string document = child.GetMkDocument();
                if (!string.IsNullOrEmpty(document) && NativeMethods.IsSamePath(document, fileName))
                {
                    return child;
                }
                HierarchyNode found = FindNodeRecursively(child, fileName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Adds the files under the parent node: copied into its folder (or linked), then put in the project file and the tree.</summary>
        public virtual int AddItemWithSpecific(HierarchyNode parentNode, VSADDITEMOPERATION op, string itemName, uint filesToOpen, string[] files, IntPtr dlgOwner, uint editorFlags, ref Guid editorType, string physicalView, ref Guid logicalView, VSADDRESULT[] result, bool resultAsBool = false)
        {
            if (files == null || result == null || files.Length == 0 || result.Length == 0)
            {
                return VSConstants.E_INVALIDARG;
            }
            HierarchyNode parent = parentNode ?? this;
            string folder = parent is ProjectNode ? ProjectFolder : parent.Url.TrimEnd('\\', '/');
            foreach (string file in files)
            {
                string target;
                if (op == VSADDITEMOPERATION.VSADDITEMOP_LINKTOFILE)
                {
                    target = file;
                }
                else
                {
                    target = Path.Combine(folder, files.Length == 1 && !string.IsNullOrEmpty(itemName) ? itemName : Path.GetFileName(file));
                    if (!NativeMethods.IsSamePath(file, target))
                    {
                        Directory.CreateDirectory(folder);
                        File.Copy(file, target, true);
                    }
                }
                if (FindNodeRecursively(this, target) == null)
                {
                    ProjectElement element = AddFileToMsBuild(target);
                    if (op == VSADDITEMOPERATION.VSADDITEMOP_LINKTOFILE)
                    {
                        element.SetMetadata(ProjectFileConstants.Link, Path.GetFileName(file));
                    }
                    parent.AddChild(CreateFileNode(element));
                }
            }
            result[0] = VSADDRESULT.ADDRESULT_Success;
            return VSConstants.S_OK;
        }

        public ReferenceContainerNode GetReferenceContainer()
        {
            if (referenceContainer == null)
            {
                for (HierarchyNode child = FirstChild; child != null; child = child.NextSibling)
                {
                    if (child is ReferenceContainerNode)
                    {
                        referenceContainer = (ReferenceContainerNode)child;
                        break;
                    }
                }
            }
            return referenceContainer;
        }

        /// <summary>Adds the file (full or relative path) to the project file as an item of the type its extension calls for.</summary>
        protected virtual ProjectElement AddFileToMsBuild(string file)
        {
            string itemPath = file.MakeRelativeIfRooted(BaseURI);
            string itemType = IsCodeFile(itemPath) ? ProjectFileConstants.Compile : ProjectFileConstants.None;
            return new ProjectElement(this, itemPath, itemType);
        }

        public virtual void AddFileFromTemplate(string source, string target)
        {
            File.Copy(source, target, true);
        }

        public virtual bool IsCodeFile(string fileName)
        {
            return false;
        }

        public virtual int AddProjectReference()
        {
            // This stub returns E_NOTIMPL, unlike the managed project framework, which shows the
            // shell's Add Reference dialog.
            return VSConstants.E_NOTIMPL;
        }

        protected virtual bool WarnUserIfFileWithSameNameExistsInParentNode(HierarchyNode parentNode, string newFileName)
        {
            return false;
        }

        public HierarchyNode NodeFromItemId(uint itemId)
        {
            if (itemId == VSConstants.VSITEMID_ROOT)
            {
                return this;
            }
            return ItemIdMap[itemId] as HierarchyNode;
        }

        /// <summary>The selected nodes; without the shell's selection the project node alone.</summary>
        public virtual IList<HierarchyNode> GetSelectedNodes()
        {
            return new List<HierarchyNode> { this };
        }

        /// <summary>The category id the automation extenders of the type are registered under.</summary>
        public virtual Guid GetCATIDForType(Type type)
        {
            // This stub returns the type's own GUID, unlike the managed project framework, which
            // looks the type up in the map of types the project has registered and gives
            // Guid.Empty for a type that is not registered.
            return type.GUID;
        }

        public override object GetAutomationObject()
        {
            return new Automation.OAProject(this);
        }

        #endregion
    }
}
