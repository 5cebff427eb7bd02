/*
 * Backs a version selector for one project component. The constructor seeds the version list with
 * the component's current pack version and derives the latest-or-fixed mode from its VersionMode.
 * When PopulateVersionsCommand runs, it fills the list once with pack versions that every
 * component of the same pack in the project can move to, leaving out the current one. The accept
 * and cancel commands raise ComponentVersionChangeAcceptStatusChanged with true or false, so a
 * host listens to that event and then reads UseLatestVersion and SelectedVersion through the
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ObvaFen.Services.Pack;
using System.Windows.Input;
using Teltarex.VsIde.AvrStudio.Utils.Command;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Teltarex.ComponentManagerUI.ViewModel
{
    /// <summary>
    /// Read-only view of the selector that a host reads after the accept or cancel event.
    /// </summary>
    public interface IComponentVersionSelectorControlVM
    {
        IEnumerable<ComponentContext> ComponentContexts { get; }

        bool UseLatestVersion { get; }

        string SelectedVersion { get; }

        event EventHandler<ComponentVersionChangeAcceptStatusEventArgs> ComponentVersionChangeAcceptStatusChanged;
    }

    public class ComponentVersionSelectorControlVM : INotifyPropertyChanged, IComponentVersionSelectorControlVM
    {
        #region Private Members

        private ICommand _populateVersionCommand;
        private string _selectedVersion;
        private ObservableCollection<string> _availableVersions;
        private bool _useLatestVersion;
        private IEnumerable<ComponentContext> _componentContexts;
        /// <summary>
        /// Guards PopulateVersions so that the project-wide version query runs at most once per
        /// instance.
        /// </summary>
        private bool _onceVersionsPopulated;
        private readonly IProjectComponent _selectedProjectComponent;
        private readonly IProjectComponentManager _atPackManager;
        private ICommand _versionChangeAcceptedCommand;
        private ICommand _versionChangeCancelCommand;

        #endregion Private Members

        #region Public Methods

        public event EventHandler<ComponentVersionChangeAcceptStatusEventArgs> ComponentVersionChangeAcceptStatusChanged;

        /// <summary>
        /// With a null component, AvailableVersions and SelectedVersion stay null and
        /// UseLatestVersion stays false, and PopulateVersions later returns early, so the list
        /// never fills.
        /// </summary>
        public ComponentVersionSelectorControlVM(IProjectComponentManager componentManager, IProjectComponent selectedProjectComponent)
        {
            this._atPackManager = componentManager;
            this._selectedProjectComponent = selectedProjectComponent;
            _availableVersions = null;
            _onceVersionsPopulated = false;
            if (selectedProjectComponent != null)
            {
                this._useLatestVersion = selectedProjectComponent.VersionMode == VersionMode.Latest;
                this._availableVersions = new ObservableCollection<string>();
                // The current version is the first entry, so the list can show a selection before
                // versions are populated.
                this._availableVersions.Add(selectedProjectComponent.PackVersion);
                this._selectedVersion = selectedProjectComponent.PackVersion;
            }
        }

        /// <summary>
        /// With no subscriber, the null-conditional invoke does nothing, so an accept or cancel is
        /// then lost.
        /// </summary>
        protected virtual void OnComponentVersionChangeApproveStatusChanged(ComponentVersionChangeAcceptStatusEventArgs e)
        {
            ComponentVersionChangeAcceptStatusChanged?.Invoke(this, e);
        }

        #endregion Public Methods

        #region Public Properties

        public ObservableCollection<string> AvailableVersions
        {
            get { return _availableVersions; }
            private set
            {
                _availableVersions = value;
                RaisePropertyChanged();
            }
        }

        public IEnumerable<ComponentContext> ComponentContexts
        {
            get { return _componentContexts; }
            private set
            {
                _componentContexts = value;
            }
        }

        /// <summary>
        /// Neither this nor UseFixedVersion raises PropertyChanged, so a bound view is not told
        /// when the other one changes through the shared field.
        /// </summary>
        public bool UseLatestVersion
        {
            get { return _useLatestVersion; }
            set
            {
                _useLatestVersion = value;
            }
        }

        /// <summary>
        /// Inverse view of the same field, so setting either one keeps both consistent.
        /// </summary>
        public bool UseFixedVersion
        {
            get { return !_useLatestVersion; }
            set
            {
                _useLatestVersion = !value;
            }
        }

        public string SelectedVersion
        {
            get { return _selectedVersion; }
            set
            {
                _selectedVersion = value;
                RaisePropertyChanged();
            }
        }

        #region COMMANDS

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand PopulateVersionsCommand
        {
            get { return _populateVersionCommand ?? (_populateVersionCommand = new RelayCommand(PopulateVersions)); }
        }

        public ICommand VersionChangeAcceptedCommand
        {
            get { return _versionChangeAcceptedCommand ?? (_versionChangeAcceptedCommand = new RelayCommand(() => { OnComponentVersionChangeApproveStatusChanged(new ComponentVersionChangeAcceptStatusEventArgs(true)); })); }
        }

        public ICommand VersionChangeCancelCommand
        {
            get { return _versionChangeCancelCommand ?? (_versionChangeCancelCommand = new RelayCommand(() => { OnComponentVersionChangeApproveStatusChanged(new ComponentVersionChangeAcceptStatusEventArgs(false)); })); }
        }

        #endregion COMMANDS

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Collects, from every component in the project whose PackName matches, the pack versions
        /// that GetVersions lists, keeping only versions common to all of them. The first match
        /// stores its list as is; each later match intersects case-insensitively with what is
        /// stored. Example: with versions {1.0, 1.1, 1.2} for the first component and {1.1, 1.2,
        /// 2.0} for the second, the result is {1.1, 1.2}.
        /// </summary>
        private List<string> getPackVersionsOfComponentsReferredInProject(string packName)
        {
            Dictionary<string, List<string>> packVersionOfComponentsReferredInProjects = new Dictionary<string, List<string>>();

            foreach (var projectComponent in _atPackManager.ProjectComponentsPresentInProject)
            {
                if (projectComponent.PackName == packName)
                {
                    List<string> packVersionOfComponent = new List<string>();
                    List<string> tempPackVersionOfComponentsReferredInProjects = null;

                    (_atPackManager.GetVersions(projectComponent) as List<ComponentContext>).ForEach((ver) =>
                    {
                        packVersionOfComponent.Add(ver.PackContext.PackVersion.ToString());
                    });

                    // On the first match for this pack the temp list stays null, so no
                    // intersection is made and that component's versions are stored unchanged.
                    if (!packVersionOfComponentsReferredInProjects.ContainsKey(projectComponent.PackName))
                    {
                        packVersionOfComponentsReferredInProjects[projectComponent.PackName] = new List<string>();
                    }
                    else
                    {
                        tempPackVersionOfComponentsReferredInProjects = packVersionOfComponentsReferredInProjects[projectComponent.PackName];
                    }

                    string[] arrayOfPackVersions = null;

                    if (tempPackVersionOfComponentsReferredInProjects == null)
                    {
                        arrayOfPackVersions = packVersionOfComponent.ToArray();
                    }
                    else
                    {
                        // Intersect also removes duplicates, while a list stored from a single
                        // component keeps any duplicates it had.
                        arrayOfPackVersions = packVersionOfComponent.Intersect(tempPackVersionOfComponentsReferredInProjects, StringComparer.InvariantCultureIgnoreCase).ToArray();
                    }

                    packVersionOfComponentsReferredInProjects[projectComponent.PackName] = arrayOfPackVersions.ToList();
                }
            }

            // No component of this pack is present, so there are no candidate versions.
            if (!packVersionOfComponentsReferredInProjects.ContainsKey(packName))
            {
                return new List<string>();
            }

            return packVersionOfComponentsReferredInProjects[packName];
        }

        private void PopulateVersions()
        {
            if (_onceVersionsPopulated)
                return;

            if (_selectedProjectComponent == null)
                return;

            // The flag is set before the query, so a query that throws is not retried on a later
            // command.
            _onceVersionsPopulated = true;

            List<string> availablePackVersions = getPackVersionsOfComponentsReferredInProject(_selectedProjectComponent.PackName);

            // The current version is skipped with a case-sensitive Equals, even though the
            // intersection above ignored case, and Contains stops repeated entries from being
            // added twice.
            foreach (string ver in availablePackVersions.Where((ver) => !_selectedProjectComponent.PackVersion.Equals(ver)))
            {
                if (!_availableVersions.Contains(ver))
                {
                    _availableVersions.Add(ver);
                }
            }
        }

        #endregion Private Methods

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property setter, so setters call this
        /// without arguments.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Implementation
    }

    /// <summary>
    /// Carries whether the user accepted (true) or cancelled (false) the version change.
    /// </summary>
    public class ComponentVersionChangeAcceptStatusEventArgs : EventArgs
    {
        public ComponentVersionChangeAcceptStatusEventArgs(bool isComponentVersionChangeAccepted)
        {
            IsComponentVersionChangeAccepted = isComponentVersionChangeAccepted;
        }

        public bool IsComponentVersionChangeAccepted { get; private set; }
    }
}
