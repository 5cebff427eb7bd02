/*
 * View model for choosing one of the project's components and changing its version. Each access to
 * ComponentModels re-reads the components from the manager, and each component is identified by
 * its class and group joined with an underscore. The selection is held as a component object and
 * is re-resolved by that name whenever the manager reports an add, remove or change. The
 * constructor subscribes to those three events, so UnSubcribeToComponentEvents is needed to
 * detach.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils.Command;

namespace Teltarex.ComponentManagerUI.ViewModel
{
    /// <summary>
    /// The component settings page: the project's components, the selected one by its
    /// class_group name, and its version change.
    /// </summary>
    public class ComponentManagerControlVM : INotifyPropertyChanged
    {
        private readonly IProjectComponentManager _projectComponentManager;
        private readonly IComponentVersionChangeManager _componentVersionChangeManager;
        private IProjectComponent _selectedComponent;
        private EventHandler _dataChanged;
        private ICommand _changeVersionCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public ComponentManagerControlVM(IProjectComponentManager projectComponentManager, IComponentVersionChangeManager componentVersionChangeManager)
        {
            _projectComponentManager = projectComponentManager;
            _componentVersionChangeManager = componentVersionChangeManager;
            _projectComponentManager.ProjectComponentAdded += OnProjectComponentsChanged;
            _projectComponentManager.ProjectComponentRemoved += OnProjectComponentsChanged;
            _projectComponentManager.ProjectComponentChanged += OnProjectComponentsChanged;
            // Starts on the first component, or null when the project has none; the name and
            // version properties then read as empty strings.
            _selectedComponent = ComponentModels.FirstOrDefault();
        }

        public IEnumerable<IProjectComponent> ComponentModels
        {
            // Every read takes a new snapshot list from the manager.
            get { return _projectComponentManager.ProjectComponentsPresentInProject.ToList(); }
        }

        /// <summary>
        /// An unknown name leaves the selection as it was.
        /// </summary>
        public string SelectedComponentName
        {
            get { return _selectedComponent == null ? string.Empty : GetName(_selectedComponent); }
            set
            {
                // Matching ignores case, so "a_b" selects a component with class A and group B. A
                // match raises notifications for both the name and the version.
                var component = ComponentModels.FirstOrDefault(c => string.Equals(GetName(c), value, StringComparison.OrdinalIgnoreCase));
                if (component != null)
                {
                    _selectedComponent = component;
                    RaisePropertyChanged();
                    RaisePropertyChanged("ComponentVersion");
                }
            }
        }

        public string ComponentVersion
        {
            get { return _selectedComponent == null ? string.Empty : _selectedComponent.CVersion; }
        }

        public ICommand ChangeVersionCommand
        {
            // Created once. It reads _selectedComponent only when executed, so it acts on the
            // selection at that moment, which may be null.
            get { return _changeVersionCommand ?? (_changeVersionCommand = new RelayCommand(() => _componentVersionChangeManager.ChangeVersion(_selectedComponent))); }
        }

        /// <summary>
        /// Only one handler is kept, and a later call replaces it; OnProjectComponentsChanged
        /// invokes it after its notifications.
        /// </summary>
        public void SetDataChangedEventContext(EventHandler dataChanged)
        {
            _dataChanged = dataChanged;
        }

        public void UnSubcribeToComponentEvents()
        {
            _projectComponentManager.ProjectComponentAdded -= OnProjectComponentsChanged;
            _projectComponentManager.ProjectComponentRemoved -= OnProjectComponentsChanged;
            _projectComponentManager.ProjectComponentChanged -= OnProjectComponentsChanged;
        }

        private void OnProjectComponentsChanged(object sender, ProjectComponentChangedEventArgs e)
        {
            // The old name is read before the selection changes. Matching here is case-sensitive,
            // unlike the setter. If the component is gone, the first remaining one is selected, or
            // null when none remain.
            string name = SelectedComponentName;
            _selectedComponent = ComponentModels.FirstOrDefault(c => GetName(c) == name) ?? ComponentModels.FirstOrDefault();
            RaisePropertyChanged("ComponentModels");
            RaisePropertyChanged("SelectedComponentName");
            RaisePropertyChanged("ComponentVersion");
            _dataChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string GetName(IProjectComponent component)
        {
            // For example, class A and group B give "A_B".
            return string.Format("{0}_{1}", component.CClass, component.CGroup);
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
