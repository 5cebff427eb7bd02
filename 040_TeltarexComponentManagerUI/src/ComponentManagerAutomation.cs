/*
 * Exposes the component manager to COM automation. Callers pass an EnvDTE Project and a component
 * name of the form CClass_CGroup, and each public method that touches the UI runs its work
 * synchronously on the WPF UI thread through the application dispatcher, then returns the result.
 * Listing and selection go through a newly built ComponentManagerControl and its view model.
 * Upgrades fetch the project's component manager from the pack service, find the component by
 * splitting its name, and hand it to a ComponentVersionChangeManager with an approver that shows
 * no dialog. A static context dictionary and cancel flag, set through setComponentContextList, are
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Teltarex.ComponentManagerUI.View;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;
using EnvDTE;

namespace Teltarex.ComponentManagerUI
{
    [ComVisible(true)]
    public class ComponentManagerAutomation
    {
        /// <summary>
        /// Single shared instance returned by Instance; more instances can still be created, but
        /// the context state below is static, so all of them see the same values.
        /// </summary>
        public static ComponentManagerAutomation compMgrAutomationObject = new ComponentManagerAutomation();

        public ComponentManagerAutomation()
        {
        }
        public static ComponentManagerAutomation Instance { get { return compMgrAutomationObject; } }

        /// <summary>
        /// Maps an outer key, which is not read here, to a pack name and a version string;
        /// setComponentContextList replaces the whole dictionary and may set it to null.
        /// </summary>
        private static Dictionary<string, KeyValuePair<string, string>> compsContext = new Dictionary<string, KeyValuePair<string, string>>();
        private static bool cancelupgrade = false;

        /// <summary>
        /// Keeps a reference to the caller's dictionary rather than a copy, so later changes the
        /// caller makes to it show up in getComponentContextList.
        /// </summary>
        public void setComponentContextList(Dictionary<string, KeyValuePair<string, string>> context, bool cancelUpgrade)
        {
            cancelupgrade = cancelUpgrade;
            compsContext = context;
        }

        public bool CanCancelUpgrade()
        {
            return cancelupgrade;
        }

        /// <summary>
        /// Returns null only when the stored dictionary is null, and an empty dictionary gives an
        /// empty list. For a value of ("PackA", "1.2.3") the list gets a PackContext for PackA at
        /// version 1.2.3, paired with version 0.0.0. Each version string must parse as
        /// System.Version, or the Version constructor throws.
        /// </summary>
        public List<ComponentContext> getComponentContextList()
        {
            List<ComponentContext> Context = null;
            if (compsContext != null)
            {
                Context = new List<ComponentContext>();
                compsContext.ForEach(x => Context.Add(new ComponentContext(new PackContext(x.Value.Key, new Version(x.Value.Value.ToString())), new Version("0.0.0"))));
            }
            return Context;
        }

        /// <summary>
        /// Builds a version selector view model for the named component, runs its populate command,
        /// then copies AvailableVersions into a new list so the caller does not hold the view
        /// model's collection.
        /// </summary>
        public List<string> GetComponentPackVersions(Project project, string componentName)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                IProjectComponentManager componentManager = GetComponentManager(project);

                IProjectComponent comp = GetComponent(componentName, componentManager);

                ComponentVersionSelectorControlVM compVersionVM = new ComponentVersionSelectorControlVM(componentManager, comp);
                compVersionVM.PopulateVersionsCommand.Execute(null);
                return new List<string>(compVersionVM.AvailableVersions);
            }
            );
        }

        /// <summary>
        /// Names are built as CClass_CGroup, the form GetComponent splits, so a name from this list
        /// can be passed back to the upgrade methods. The list is empty when the control's
        /// DataContext is not a ComponentManagerControlVM.
        /// </summary>
        public List<ComponentAutomation> GetComponents(Project project)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                List<ComponentAutomation> components = new List<ComponentAutomation>();
                ComponentManagerControl componentManagerControl = new ComponentManagerControl(project.Object as IProjectHandle);
                if (componentManagerControl != null)
                {
                    ComponentManagerControlVM compManagerViewModel = componentManagerControl.DataContext as ComponentManagerControlVM;
                    if (compManagerViewModel != null)
                    {
                        foreach (IProjectComponent comp in compManagerViewModel.ComponentModels)
                        {
                            components.Add(new ComponentAutomation(string.Format("{0}_{1}", comp.CClass, comp.CGroup), comp.CVersion, comp.PackVersion, comp.PackName));
                        }
                    }
                }
                return components;
            }
                );
        }

        /// <summary>
        /// Assigns the name on a new control's view model and returns the value read back from it,
        /// or an empty string when the DataContext is not a ComponentManagerControlVM.
        /// </summary>
        public string SelectComponent(Project project, string componentName)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                ComponentManagerControl componentManagerControl = new ComponentManagerControl(project.Object as IProjectHandle);
                if (componentManagerControl != null)
                {
                    ComponentManagerControlVM compManagerViewModel = componentManagerControl.DataContext as ComponentManagerControlVM;
                    if (compManagerViewModel != null)
                    {
                        compManagerViewModel.SelectedComponentName = componentName;
                        return compManagerViewModel.SelectedComponentName;
                    }
                }
                return string.Empty;
            }
                );
        }

        /// <summary>
        /// Uses the two-argument ComponentAutomation constructor, so PackVersion and packName stay
        /// null; name and version stay empty strings when no view model is found.
        /// </summary>
        public ComponentAutomation GetSelectedComponent(Project project)
        {
            string name = string.Empty;
            string version = string.Empty;
            return Application.Current.Dispatcher.Invoke(() =>
            {
                ComponentManagerControl componentManagerControl = new ComponentManagerControl(project.Object as IProjectHandle);
                if (componentManagerControl != null)
                {
                    ComponentManagerControlVM compManagerViewModel = componentManagerControl.DataContext as ComponentManagerControlVM;
                    if (compManagerViewModel != null)
                    {
                        name = compManagerViewModel.SelectedComponentName;
                        version = compManagerViewModel.ComponentVersion;
                    }
                }
                return new ComponentAutomation(name, version);
            }
                );
        }

        /// <summary>
        /// Returns the result of ChangeVersion, with LatestComponentVersionDisplayManager as the
        /// version display manager. The approver uses DummyComponentInfoDisplayManager, whose Show
        /// always returns true, and passes false for approving unmodified components. So no dialog
        /// appears, and only components with modified files or properties get backups before the
        /// change.
        /// </summary>
        public bool UpgradeComponent(Project project, string componentName)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                IProjectHandle projectHandle = project.Object as IProjectHandle;
                IProjectComponentManager componentManager = GetComponentManager(project);

                IProjectComponent comp = GetComponent(componentName, componentManager);

                IComponentVersionChangeApprover changeApprover = new ComponentVersionChangeApprover(
                    new ProjectComponentModificationTracker(projectHandle, FileContentHashCalculator.GetHasher()),
                    new FileBackupHandler(projectHandle),
                    new DummyComponentInfoDisplayManager("", ""),
                    false);

                ComponentVersionChangeManager compVersionChangeMgr = new ComponentVersionChangeManager(project.Object as IProjectHandle, componentManager, new LatestComponentVersionDisplayManager(componentManager, true), changeApprover);
                return compVersionChangeMgr.ChangeVersion(comp);
            }
                );
        }

        /// <summary>
        /// Follows the same flow as UpgradeComponent, but first fetches the component's available
        /// versions and passes them with the requested version string to
        /// SpecificComponentVersionDisplayManager.
        /// </summary>
        public bool UpgradeComponentToGivenVersion(Project project, string componentName, string componentVersion)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                IProjectHandle projectHandle = project.Object as IProjectHandle;
                IProjectComponentManager componentManager = GetComponentManager(project);

                IProjectComponent comp = GetComponent(componentName, componentManager);

                IComponentVersionChangeApprover changeApprover = new ComponentVersionChangeApprover(
                    new ProjectComponentModificationTracker(projectHandle, FileContentHashCalculator.GetHasher()),
                    new FileBackupHandler(projectHandle),
                    new DummyComponentInfoDisplayManager("", ""),
                    false);

                IEnumerable<ComponentContext> packContext = componentManager.GetVersions(comp);

                ComponentVersionChangeManager compVersionChangeMgr = new ComponentVersionChangeManager(project.Object as IProjectHandle, componentManager, new SpecificComponentVersionDisplayManager(componentManager, componentVersion, packContext), changeApprover);
                return compVersionChangeMgr.ChangeVersion(comp);
            }
                );
        }

        /// <summary>
        /// Returns null when the project or its automation object is null, or when the pack service
        /// gives no manager for the project handle.
        /// </summary>
        private IProjectComponentManager GetComponentManager(Project project)
        {
            if (project != null && project.Object != null)
            {
                IProjectComponentManager componentManager = ATServiceProvider.PackService.GetProjectComponentManager(project.Object as IProjectHandle);

                if (componentManager != null)
                {
                    return componentManager;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the first two underscore-separated parts only. "Foo_Bar" finds the component
        /// with CClass Foo and CGroup Bar, and for "Foo_Bar_Baz" the third part is ignored. Returns
        /// null when nothing matches.
        /// </summary>
        private IProjectComponent GetComponent(string componentName, IProjectComponentManager compMgr)
        {
            string[] splitNames = componentName.Split('_');
            return compMgr.ProjectComponents.FirstOrDefault(c => c.CClass == splitNames[0] && c.CGroup == splitNames[1]);
        }
    }

    /// <summary>
    /// Read-only record of a component returned to COM callers; its values are set only through the
    /// constructors.
    /// </summary>
    [ComVisible(true)]
    public class ComponentAutomation
    {
        public ComponentAutomation(string name, string version, string packversion, string packname)
        {
            Name = name;
            Version = version;
            PackVersion = packversion;
            packName = packname;
        }

        public ComponentAutomation(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Version
        {
            get;
            private set;
        }

        public string PackVersion
        {
            get;
            private set;
        }
        public string packName
        {
            get;
            private set;
        }
    }

}
