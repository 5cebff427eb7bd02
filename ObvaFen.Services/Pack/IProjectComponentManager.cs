using System;
using System.Collections.Generic;

namespace ObvaFen.Services.Pack
{
    /// <summary>
    /// Adds, removes and upgrades the pack components of one project.
    /// </summary>
    public interface IProjectComponentManager
    {
        void AddDeviceComponents(ComponentAttributeInfo componentAttributeInfo, ComponentActionSetting settings);

        void RemoveDeviceComponents(ComponentAttributeInfo componentAttributeInfo, ComponentActionSetting settings);

        IEnumerable<IProjectComponent> DeviceComponentsPresentInProject { get; }

        IList<string> GetDeviceHeaders(ComponentAttributeInfo componentAttributeInfo);

        bool IsComponentUpgradeRequired();

        void RemoveComponent(ComponentQuery query, ComponentActionSetting settings);

        void UpgradeAllComponents(ComponentActionSetting settings);

        IEnumerable<ComponentContext> GetVersions(IProjectComponent projectComponent);

        void UpdateComponentToSpecificVersion(IProjectComponent availableComponent, ComponentContext componentContext, ComponentActionSetting settings);

        void UpdateComponentVersionMode(IProjectComponent projectComponent, ComponentActionSetting settings, VersionMode versionMode);

        void UpdateComponentsToSpecificVersion(IEnumerable<ComponentContext> componentContextList, ComponentActionSetting setting);

        void UpdateComponentPackInfo(ComponentActionSetting setting);

        void RenameComponentInfoFilePath();

        IEnumerable<IProjectComponent> UpgradeNeededComponents { get; }

        IEnumerable<IProjectComponent> ProjectComponentsPresentInProject { get; }

        IEnumerable<IProjectComponent> ProjectComponents { get; }

        event EventHandler<ProjectComponentChangedEventArgs> ProjectComponentAdded;

        event EventHandler<ProjectComponentChangedEventArgs> ProjectComponentRemoved;

        event EventHandler<ProjectComponentChangedEventArgs> ProjectComponentChanged;
    }

    /// <summary>
    /// The components that an add, remove or change touched.
    /// </summary>
    public class ProjectComponentChangedEventArgs : EventArgs
    {
        public ProjectComponentChangedEventArgs(IEnumerable<IProjectComponent> projectComponents)
        {
            ProjectComponents = projectComponents;
        }

        public IEnumerable<IProjectComponent> ProjectComponents { get; private set; }
    }

    /// <summary>
    /// What the project file actions do while a component is added or removed.
    /// </summary>
    public class ComponentActionSetting
    {
        private readonly bool m_add;
        private readonly bool m_remove;
        private readonly bool m_removeMainFile;
        private readonly bool m_readCompleteDb;

        /// <summary>
        /// A new project gets the main file; an upgrade neither removes nor adds it, so the user's
        /// main file stays.
        /// </summary>
        public ComponentActionSetting(bool check = true, bool add = true, bool remove = true, bool upgrade = true, bool newProject = false, bool readCompleteDb = false)
        {
            m_add = newProject || add && !upgrade;
            m_remove = remove;
            m_removeMainFile = remove && !upgrade;
            m_readCompleteDb = readCompleteDb;
        }

        public bool AddMainFileWhenAddingComponent { get { return m_add; } }

        public bool OpenMainFileWhenAddingComponent { get { return m_add; } }

        public bool RemoveMainFileWhenRemovingComponent { get { return m_removeMainFile; } }

        public bool RemoveTemplateFilesWhenRemovingComponent { get { return m_remove; } }

        public bool DeleteEmptyComponentFolderWhenRemovingComponent { get { return m_remove; } }

        /// <summary>
        /// Only the pack information is reread; the project files are left alone.
        /// </summary>
        public bool IgnoreProjectFileAction { get { return m_readCompleteDb; } }
    }
}
