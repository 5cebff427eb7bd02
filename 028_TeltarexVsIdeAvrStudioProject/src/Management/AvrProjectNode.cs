/*
 * Implements the abstract hierarchy node for AVR-style projects in the Visual Studio project
 * system, on top of ProjectNodeEx. On load and reload it rejects project versions that are too new
 * and validates the device. It then picks a toolchain flavour and publishes the toolchain
 * directory and pack repository path as both MSBuild global properties and process environment
 * variables, and runs the chain of project-file upgraders. Device components are added, upgraded
 * or swapped through a lazily created component manager, driven by load and by property-change
 * events. After open and after each build it rebuilds the navigation view behind the Dependencies
 * and Outputs virtual folders, and it exposes files, properties and configurations through the
 * explicitly implemented IProjectHandle interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Teltarex.ComponentManagerUI;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using ObvaFen.Utilities;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader;
using Teltarex.VsIde.AvrStudio.Project.Management.Resources;
using Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes;
using Teltarex.VsIde.AvrStudio.Project.Management.UI;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Utils.Internal;
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using EnvDTE;
using Language = ObvaFen.Extensibility.Toolchain.Language;
using Microsoft.Build.Exceptions;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Concrete project types derive from this node and must supply AddLanguageProperty and
    /// GetLegacyToolchainName; UpdateToolchain uses the latter when the project has no
    /// ToolchainName.
    /// </summary>
    public abstract class AvrProjectNode : ProjectNodeEx, IProjectHandle
    {
        /// <summary>
        /// Command set matched by ExecCommandThatDependsOnSelectedNodes and
        /// DisableCommandOnNodesThatDoNotSupportMultiSelection to route command 314.
        /// </summary>
        public static readonly Guid guidSolutionMenuAdditionsCmdSet = new Guid("50E8DC13-A411-4D56-B745-B0EBF9F9BD55");

        /// <summary>
        /// String form of the same GUID as guidSolutionMenuAdditionsCmdSet; the two values are
        /// separate literals and must be changed together.
        /// </summary>
        public const string guidSolutionMenuAdditionsString = "50E8DC13-A411-4D56-B745-B0EBF9F9BD55";

        /// <summary>
        /// Created once in OnAfterProjectOpen; its handler is detached in Dispose only when
        /// _bNavigationViewCreated is set.
        /// </summary>
        UpdateConfigurationEventListener _updatesolutionchangedlistener = null;
        /// <summary>
        /// Makes the listener and navigation-view setup in OnAfterProjectOpen run once per node,
        /// and gates the cleanup in Dispose.
        /// </summary>
        bool _bNavigationViewCreated = false;
        readonly ConfigurationManager _configurationManager;
        /// <summary>
        /// Null until GetProjectComponentManager first runs; that method also registers the macro
        /// helper's events on the instance it stores here.
        /// </summary>
        IProjectComponentManager _projectComponentManager = null;
        /// <summary>
        /// Registers on the component manager's events and fills macro variables from its
        /// components; Dispose unregisters it.
        /// </summary>
        ProjectComponentMacroHelper _projectComponentMacroHelper;
        /// <summary>
        /// Backing cache for PlatformSettings; SetProjectProperty clears its ToolInstanceInfo on
        /// every property write.
        /// </summary>
        PlatformSettingsDataSource platformSettingsDataSource;
        /// <summary>
        /// Holds the device-change progress window only while it is open; ShowProgressWindow(false)
        /// closes it and resets it to null.
        /// </summary>
        ProgressHostForm _progressHostForm = null;

        /// <summary>
        /// The navigation nodes start null so that CreateDependenciesNode and
        /// CreateOutputFolderNode build them on the first ProcessVirtualFolders call.
        /// </summary>
        protected AvrProjectNode()
        {
            LabelsNode = null;
            DependenciesFolderNode = null;
            OutputsFolderNode = null;
            NavigationView = null;
            _configurationManager = new ConfigurationManager(this);
            _projectComponentMacroHelper = new ProjectComponentMacroHelper(this);
        }

        public abstract void AddLanguageProperty();

        public abstract string GetLegacyToolchainName();

        #region Navigation Properties

        protected AvrLabelsNode LabelsNode { get; set; }
        protected AvrDependenciesNode DependenciesFolderNode { get; set; }
        protected AvrOutputsNode OutputsFolderNode { get; set; }
        /// <summary>
        /// Replaced on each RefreshNavigationView; stays null until the toolchain first supplies a
        /// provider, and RefreshOutputNode does nothing while it is null.
        /// </summary>
        protected INavigationViewInformation NavigationView { get; set; }

        public virtual PlatformSettingsDataSource PlatformSettings
        {
            // Created on first access with the tool service and then reused for the life of the
            // node.
            get { return platformSettingsDataSource ?? (platformSettingsDataSource = new PlatformSettingsDataSource(this, ATServiceProvider.ToolService)); }
        }

        public String EntryPointName { get; set; }
        /// <summary>
        /// Consumed once by RenameProjectFileAfterOpening, which performs the extension rename and
        /// clears the flag.
        /// </summary>
        public bool RenameProjectFileAfterOpenend { get; internal set; }

        #endregion

        /// <summary>
        /// Unlike GetProjectProperty, a missing property becomes an exception. Every failure,
        /// including an empty name or the missing-property case, is caught and rethrown as a new
        /// exception whose message is built from CouldNotGetProjectProperty, the property name and
        /// the caught message. Example: asking for an absent property produces an inner
        /// ProjectPropertyDoesNotExist message, which is then embedded in the outer
        /// CouldNotGetProjectProperty text.
        /// </summary>
        public virtual string GetProjectPropertyEx(string propertyName)
        {
            try
            {
                // check parameters
                if (String.IsNullOrEmpty(propertyName))
                {
                    throw new ArgumentNullException(propertyName);
                }

                // Only a null result is treated as an absent property; an empty string is returned
                // unchanged.
                string propertyValue = base.GetProjectProperty(propertyName);

                // check for 'no property exist'
                if (propertyValue == null)
                {
                    // Throw exception
                    throw new Exception(String.Format(System.Globalization.CultureInfo.CurrentCulture, Project.Management.Resources.Resource.ProjectPropertyDoesNotExist, propertyName));
                }

                return propertyValue;
            }
            catch (Exception exception)
            {
                // Throw exception
                throw new Exception(String.Format(CultureInfo.CurrentCulture, Project.Management.Resources.Resource.CouldNotGetProjectProperty, propertyName, exception.Message), exception.InnerException);
            }
        }

        /// <summary>
        /// The base load runs first so that project properties can be read below; the
        /// property-changed handler is attached afterwards, so property changes made during the
        /// base load do not reach it.
        /// </summary>
        public override void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            base.Load(fileName, location, name, flags, ref iidProject, out canceled);
            OnProjectPropertyChanged += new EventHandler<ProjectPropertyChangedArgs>(AvrProjectNode_OnProjectPropertyChanged);

            // New projects get their device components added and the creation event raised on both
            // the studio event service and the listener handler; existing projects instead get
            // their components checked and upgraded, then have macro variables refreshed from the
            // current components.
            if (IsNewProject)
            {
                AddDeviceComponents(IsNewProject);
                var studioEventService = ATServiceProvider.EventsService as ISupportsRaisingStudioEvents;
                var deviceName = GetProjectProperty("avrdevice");
                // The architecture is derived from the device name read just above and travels
                // with both creation events.
                var architecture = DeviceUtils.GetArchitecture(deviceName);

                studioEventService.RaiseProjectCreated(new ProjectCreatedEventArgs(deviceName, this, architecture));
                ATProjectListenerHandler.RaiseOnProjectCreated(new ProjectCreatedEventArgs(deviceName, this, architecture));
            }
            else
            {
                UpgradeAllComponents();
                _projectComponentMacroHelper.SetMacroVariables(GetProjectComponentManager().ProjectComponents);
            }
        }

        /// <summary>
        /// Collects device, toolchain type, output type, language and software model for component
        /// lookups. The enum parses ignore case, so "executable" matches an Executable member; a
        /// value that fails to parse leaves the enum at its default. GetCurrentToolchain throws
        /// when the project has no ToolchainFlavour, so this method needs a flavour to be set.
        /// </summary>
        public ComponentAttributeInfo ConstructComponentAttributeInfo(string deviceName)
        {
            BuildOutputArtifactType outputType;
            Enum.TryParse(GetProjectProperty("OutputType"), true, out outputType);

            Language language;
            Enum.TryParse(GetProjectProperty("Language"), true, out language);

            var toolchain = GetCurrentToolchain();
            var softwareModel = GetProjectProperty("SoftwareModel");

            return new ComponentAttributeInfo(deviceName, toolchain.Info.ToolchainType, outputType, language, softwareModel);
        }

        protected internal virtual void AddDeviceComponents(bool newProject = false)
        {
            // The before and after component-changed events bracket the work even when no pack
            // service is available and nothing is added.
            ATProjectListenerHandler.RaiseOnBeforeComponentChanged(new ComponentChangedEventArgs(this));

            var packService = ATServiceProvider.PackService as IPackService;
            if (packService != null)
            {
                var deviceName = GetProjectProperty("avrdevice");

                // The pack device information for the project's device is looked up through the
                // pack service's device manager and its first processor is taken.
                var processor = DeviceExtensions.GetPackDeviceInfo(packService.DeviceManager, deviceName).Summary.Processors.First();

                var tz = processor.Tz;

                var info = ConstructComponentAttributeInfo(deviceName);

                // A check-only action setting; only the newProject flag varies with the caller.
                var componentActionSetting = new ComponentActionSetting(check: true, add: false, remove: false, upgrade: false, newProject: newProject);
                GetProjectComponentManager().AddDeviceComponents(info, componentActionSetting);
            }

            ATProjectListenerHandler.RaiseOnAfterComponentChanged(new ComponentChangedEventArgs(this));
        }

        /// <summary>
        /// The swap runs on a thread-pool thread while the calling thread shows a modal progress
        /// window. ShowModal blocks until the worker's finally block closes it through the
        /// dispatcher, so with UI enabled the after-changed event is raised once the swap is done.
        /// With UI suppressed no window is shown and the after-changed event is raised at once
        /// while the worker may still be running.
        /// </summary>
        protected internal virtual void ChangeDeviceComponents(string existingDevice, string newDevice)
        {
            ATProjectListenerHandler.RaiseOnBeforeComponentChanged(new ComponentChangedEventArgs(this));

            ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
            {
                try
                {
                    var _projectcomponentmanager = GetProjectComponentManager();
                    // Components are touched only when the project already has some: those
                    // matching the old device are removed, then those for the new device are
                    // added, both with default action settings.
                    if (_projectcomponentmanager.ProjectComponentsPresentInProject.Count() > 0)
                    {
                        _projectcomponentmanager.RemoveDeviceComponents(ConstructComponentAttributeInfo(existingDevice), new ComponentActionSetting());

                        _projectcomponentmanager.AddDeviceComponents(ConstructComponentAttributeInfo(newDevice), new ComponentActionSetting());
                    }
                }
                catch (Exception exception)
                {
                    // Failures are reported as a status instead of thrown, because an exception
                    // escaping a thread-pool work item would end the process.
                    ATServiceProvider.StatusService.ReportStatus(new Status(21500, StatusSeverity.Error, "Unable to change device components", exception));
                }
                finally
                {
                    // The window was opened on the UI thread, so closing is marshalled to the WPF
                    // dispatcher; Invoke holds the worker until the close has run.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowProgressWindow(false);
                    });
                }
            }));

            if (!IsSuppressUIEnabled())
            {
                ShowProgressWindow(true);
            }

            ATProjectListenerHandler.RaiseOnAfterComponentChanged(new ComponentChangedEventArgs(this));
        }

        /// <summary>
        /// True only when a DTE exists, it has SuppressUI set, and the call is inside an automation
        /// function; with no DTE the UI is shown.
        /// </summary>
        bool IsSuppressUIEnabled()
        {
            DTE dte = ShellServices.DTE();
            return dte != null && (dte.SuppressUI && Utilities.IsInAutomationFunction(Site));
        }

        /// <summary>
        /// First refreshes component pack information with a check-only setting that reads the
        /// complete database. When an upgrade is required, the target versions come either from the
        /// approval dialog or, with UI suppressed, from the automation singleton, and are then
        /// applied with UpdateComponentsToSpecificVersion.
        /// </summary>
        protected internal virtual void UpgradeAllComponents()
        {
            var _projectcomponentmanager = GetProjectComponentManager();
            _projectcomponentmanager.UpdateComponentPackInfo(new ComponentActionSetting(check: true, add: false, remove: false, upgrade: false, newProject: false, readCompleteDb: true));

            if (_projectcomponentmanager.IsComponentUpgradeRequired())
            {
                IEnumerable<IProjectComponent> upgradeNeededComponents = _projectcomponentmanager.UpgradeNeededComponents;
                var componentContextList = new List<ComponentContext>();
                var lastUpgradeCancelled = false;

                List<IProjectComponent> upgradeNeededComponentsToUI = new List<IProjectComponent>();
                // Components with VersionMode.Select are left out of the dialog list but remain in
                // upgradeNeededComponents, which decides the fallback below.
                upgradeNeededComponents.ForEach(comp =>
                    {
                        if (comp.VersionMode != VersionMode.Select)
                            upgradeNeededComponentsToUI.Add(comp);
                    });

                if (!IsSuppressUIEnabled())
                {
                    var deviceName = GetProjectProperty("avrdevice");
                    ComponentVersionChangeApprover componentVersionChangeApprover = new ComponentVersionChangeApprover(
                        projectComponentModificationTracker: new ProjectComponentModificationTracker(this, FileContentHashCalculator.GetHasher()),
                        fileBackupHandler: new FileBackupHandler(this),
                        guiComponentInfoDisplayManager: new GuiComponentInfoDisplayManager(
                            componentManager: _projectcomponentmanager,
                            title: "Update pack",
                            description: "The project is referring to {0} ({1}) which is not available in the system",
                            context: "ProjectUpgrade",
                            deviceName: deviceName
                            ),
                        isApprovalNeededForUnModifiedComponents: true
                    );

                    bool continueProcess = false;
                    // Three outcomes: components for the dialog means the user decides and the
                    // chosen contexts are returned; only Select-mode components means the process
                    // continues with an empty context list; no components at all leaves
                    // continueProcess false and the method returns. Example: two components, both
                    // Select-mode, give an empty dialog list, so the second branch proceeds
                    // without a dialog.
                    if (upgradeNeededComponentsToUI.Count() != 0)
                    {
                        continueProcess = componentVersionChangeApprover.Approve(upgradeNeededComponentsToUI, this, out componentContextList);
                    }
                    else if (upgradeNeededComponents.Count() != 0)
                    {
                        continueProcess = true;
                    }

                    if (!continueProcess)
                    {
                        return;
                    }
                }
                else
                {
                    // In automation the context list and the cancel flag both come from the
                    // ComponentManagerAutomation singleton rather than from a dialog.
                    componentContextList = ComponentManagerAutomation.Instance.getComponentContextList();
                    lastUpgradeCancelled = ComponentManagerAutomation.Instance.CanCancelUpgrade();
                }

                // lastUpgradeCancelled can only become true on the automation path; on the UI path
                // a refused approval has already returned.
                if (!lastUpgradeCancelled)
                {
                    _projectcomponentmanager.UpdateComponentsToSpecificVersion(componentContextList, new ComponentActionSetting());
                }
            }
        }

        /// <summary>
        /// Update the device components when project is migrated and when device is changed in project properties.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AvrProjectNode_OnProjectPropertyChanged(object sender, ProjectPropertyChangedArgs e)
        {
            // A device change with a non-empty old value swaps components first, then raises the
            // device-changed event on the studio service (through a factory delegate) and on the
            // listener handler. Setting the device for the first time, with an empty old value, is
            // ignored here.
            if (e.PropertyName.Equals("avrdevice") && !string.IsNullOrEmpty(e.OldValue))
            {
                var oldDevice = e.OldValue;
                var newDevice = e.NewValue;
                ChangeDeviceComponents(oldDevice, newDevice);

                var studioEventService = ATServiceProvider.EventsService as ISupportsRaisingStudioEvents;
                Func<DeviceChangedEventArgs> deviceChangedDelegate = () => new DeviceChangedEventArgs(e.OldValue, e.NewValue, this);
                studioEventService.RaiseDeviceChanged(deviceChangedDelegate);

                ATProjectListenerHandler.RaiseOnDeviceChanged(new DeviceChangedEventArgs(e.OldValue, e.NewValue, this));
            }

            // Any flavour change, including the first assignment, recomputes the toolchain
            // directory.
            if (e.PropertyName.Equals("ToolchainFlavour"))
            {
                SetToolchainDirectoryPath(e.NewValue.ToString());
            }

            // The current device is passed as both old and new, so ChangeDeviceComponents removes
            // and re-adds components with attribute info built from the current property values,
            // including SoftwareModel; the device-changed events then carry the same name twice.
            if (e.PropertyName.Equals("SoftwareModel") && !string.IsNullOrEmpty(e.OldValue))
            {
                var deviceName = GetProjectProperty("avrdevice");
                ChangeDeviceComponents(deviceName, deviceName);

                var studioEventService = ATServiceProvider.EventsService as ISupportsRaisingStudioEvents;
                Func<DeviceChangedEventArgs> deviceChangedDelegate = () => new DeviceChangedEventArgs(deviceName, deviceName, this);
                studioEventService.RaiseDeviceChanged(deviceChangedDelegate);

                ATProjectListenerHandler.RaiseOnDeviceChanged(new DeviceChangedEventArgs(deviceName, deviceName, this));
            }
        }

        /// <summary>
        /// With true it builds an indeterminate progress window owned by the DTE main window and
        /// shows it modally; with false it closes any open window. If anything throws, the window
        /// is closed and cleared before the exception is rethrown, so _progressHostForm is never
        /// left pointing at a failed window.
        /// </summary>
        void ShowProgressWindow(bool bShow)
        {
            try
            {
                if (bShow)
                {
                    var progressControl = new ProgressControl();
                    _progressHostForm = new ProgressHostForm(progressControl);
                    _progressHostForm.SetDteMainWindowAsOwner();

                    progressControl.SetStatusMessage("Performing device change...");
                    progressControl.SetProgressStatusIndeterminate(true);

                    // Blocks the caller until the worker in ChangeDeviceComponents calls
                    // ShowProgressWindow(false) through the dispatcher.
                    _progressHostForm.ShowModal();
                }
                else
                {
                    if (_progressHostForm != null)
                    {
                        _progressHostForm.Close();
                    }
                    _progressHostForm = null;
                }
            }
            catch (Exception)
            {
                if (_progressHostForm != null)
                {
                    _progressHostForm.Close();
                }
                _progressHostForm = null;
                throw;
            }
        }

        /// <summary>
        /// Set the $(ToolchainDir) Process and Global variable based on the selected flavour in project.
        /// </summary>
        /// <param name="flavourName">Selected flavour name in project properties</param>
        private void SetToolchainDirectoryPath(string flavourName)
        {
            // The flavour is resolved within the packages manager of the project's ToolchainName.
            var toolchainName = GetProjectProperty("ToolchainName");
            string toolchainDirectory = string.Empty;
            try
            {
                // An InvalidOperationException from this lookup is treated as the flavour not
                // existing.
                toolchainDirectory = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).Find(flavourName).BasePath;
            }
            catch (System.InvalidOperationException)
            {
                // If the flavor doesn't exists in the toolchain then set it based on the defult package.
                toolchainDirectory = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).Find("Native").BasePath;
                // The fallback is written back to the project and the user is told with a message
                // box, so the stored flavour matches the directory that is published below.
                SetProjectProperty("ToolchainFlavour", "Native");
                System.Windows.Forms.MessageBox.Show(String.Format("The Toolchain flavor \"{0}\" doesn't exist, Hence setting default flavor to Native.", flavourName),
                    ATServiceProvider.StudioInfoService.DisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            // The directory is published as an MSBuild global property and as a process
            // environment variable under the same name.
            SetGobalAndEnvironmentVariable(ProjectPropertyNames.ToolchainDir, toolchainDirectory);
        }

        /// <summary>
        /// The base always answers false; subclasses override it to support a software framework.
        /// </summary>
        public virtual bool IsSoftwareFrameworkSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Extension project properties load
        /// </summary>
        public virtual void LoadExtensionProjectProperties()
        {
        }

        /// <summary>
        /// Extension project properties save
        /// </summary>
        public virtual void SaveExtensionProjectProperties()
        {
        }

        /// <summary>
        /// Extension project properties
        /// </summary>
        public virtual IDictionary<string, IProjectPropertyExtension> ExtensionProjectProperties
        {
            get
            {
                // The base type has no extension properties and returns null rather than an empty
                // dictionary.
                return null;
            }
        }

        /// <summary>
        /// Remove the Obsolete properties based on Project File version.
        /// </summary>
        public void RemoveObsoleteProjectProperties()
        {
            // Removes four obsolete project-level properties, then splits OutputFile into
            // OutputFileName and OutputFileExtension in each configuration, dropping the Generate*
            // properties there. When no configuration object is found, the split is done from the
            // project-level OutputFile instead. Every exception is swallowed, so a failure can
            // leave the migration partly done.
            try
            {
                RemoveProperty(ProjectPropertyNames.GlobalToolchainPath);
                RemoveProperty(ProjectPropertyNames.ToolchainDirPath);
                RemoveProperty(ProjectPropertyNames.MakeDirPath);
                RemoveProperty("UseGlobalToolchain");

                // Stays true only when no configuration name yields a configuration object, which
                // selects the project-level split further down.
                var isProjectLevelOptionsUsed = true;
                var configurationNames = ConfigProvider.GetConfigurationNames();

                if (configurationNames != null)
                {
                    foreach (var configurationName in configurationNames)
                    {
                        AvrProjectConfig config = ConfigProvider.GetConfig(configurationName);

                        if (config != null)
                        {
                            isProjectLevelOptionsUsed = false;
                            RemoveOutputFileGenerationProperties(config);

                            if (config.GetConfigurationProperty("OutputFile", true, true) != null)
                            {
                                // Example: an OutputFile of "blink.elf" becomes OutputFileName
                                // "blink" and OutputFileExtension ".elf".
                                config.SetConfigurationProperty("OutputFileName", Path.GetFileNameWithoutExtension(config.GetConfigurationProperty("OutputFile", true, true)));
                                config.SetConfigurationProperty("OutputFileExtension", Path.GetExtension(config.GetConfigurationProperty("OutputFile", true, true)));
                            }
                        }
                    }
                    // A second pass deletes OutputFile from every configuration only after all
                    // splits are done; the Select is lazy, so GetConfig runs again for each name
                    // here, and a failed removal in one configuration does not stop the others.
                    var configs = configurationNames.Select(configurationName => ConfigProvider.GetConfig(configurationName));
                    foreach (var config in configs)
                    {
                        if (config != null)
                        {
                            try
                            {
                                config.RemoveConfigurationProperty("OutputFile", true);
                            }
                            catch { }
                        }
                    }
                }

                if (isProjectLevelOptionsUsed)
                {
                    var outputFileName = Path.GetFileNameWithoutExtension(GetProjectProperty("OutputFile"));

                    SetProjectProperty("OutputFileName", outputFileName);

                    var outputFileExtension = Path.GetExtension(GetProjectProperty("OutputFile"));

                    SetProjectProperty("OutputFileExtension", outputFileExtension);
                }

                // The project-level OutputFile element is removed from the MSBuild project
                // directly, whether or not it was used for the split.
                var outputFile = BuildProject.GetProperty("OutputFile");

                if (outputFile != null)
                {
                    BuildProject.RemoveProperty(outputFile);
                }
            }
            catch(Exception )
            {
            }
        }

        /// <summary>
        /// Removes the MSBuild property element with the given name when present; an absent
        /// property is a no-op.
        /// </summary>
        private void RemoveProperty(string propertyName)
        {
            var globalToolchainPath = BuildProject.GetProperty(propertyName);
            if (globalToolchainPath != null)
            {
                BuildProject.RemoveProperty(globalToolchainPath);
            }
        }

        /// <summary>
        /// Empty in the base type; subclasses override it to migrate their own settings.
        /// </summary>
        public virtual void MigrateOutputFileGenerationSettings()
        {
        }

        /// <summary>
        /// Config Provider
        /// </summary>
        public new AvrConfigProvider ConfigProvider
        {
            get
            {
                // Hides the base property with a cast; if the base provider is not an
                // AvrConfigProvider, the cast throws InvalidCastException.
                return (AvrConfigProvider)base.ConfigProvider;
            }
        }

        public void SaveProjectProperties()
        {
            // Saves through the DTE automation object, so this covers the whole project and not
            // only properties.
            SaveProjectAndSourceFiles();
        }

        public override void SetProjectProperty(string propertyName, string propertyValue)
        {
            // A null name skips the write, but the platform settings cache below is still cleared.
            if (propertyName != null)
            {
                base.SetProjectProperty(propertyName, propertyValue);
            }

            if (platformSettingsDataSource != null)
            {
                // Drops the cached tool instance information so it reflects the property that was
                // just written.
                platformSettingsDataSource.ToolInstanceInfo = null;
            }
        }

        public void SaveProject()
        {
            // Saves to the project's current FileName through the base Save.
            base.Save(FileName, 1, 0);
        }

        public virtual ConfigurationManager ConfigurationManager
        {
            get { return _configurationManager; }
        }

        /// <summary>
        /// Execute after the project reload
        /// </summary>
        protected virtual void ExecuteAfterReload()
        {
        }

        /// <summary>
        /// Removes the four Generate* output options from one configuration;
        /// RemoveObsoleteProjectProperties calls this for each configuration it finds.
        /// </summary>
        protected virtual void RemoveOutputFileGenerationProperties(AvrProjectConfig config)
        {
            config.RemoveConfigurationProperty("GenerateHexFile", true);
            config.RemoveConfigurationProperty("GenerateListFile", true);
            config.RemoveConfigurationProperty("GenerateMapFile", true);
            config.RemoveConfigurationProperty("GenerateEepFile", true);
        }

        protected void SaveProjectAndSourceFiles()
        {
            // Saves only when the automation object is an EnvDTE.Project; otherwise nothing is
            // written.
            if (GetAutomationObject() is EnvDTE.Project)
            {
                EnvDTE.Project activeProject = GetAutomationObject() as EnvDTE.Project;
                activeProject.Save(string.Empty);
            }
        }

        /// <summary>
        /// The order matters: the version check comes first, then device validation (which may
        /// prompt for a new device), then flavour selection (which needs ToolchainName and the
        /// device), then the pack path, then the upgraders, references and the subclass hook. Any
        /// exception stops the reload at that step.
        /// </summary>
        protected override void Reload()
        {
            base.Reload();

            AvrProjectVersion currentVersion = new AvrProjectVersion(GetProjectProperty("ProjectVersion"));
            // A fresh copy of the latest version is built from its string form, and later steps
            // compare against that copy.
            AvrProjectVersion latestProjectVersion = new AvrProjectVersion(AvrProjectVersion.LatestProjectVersion.ToString());

            // Only projects newer than the latest supported version are rejected; equal versions
            // pass, and older versions are upgraded further down.
            if (currentVersion > latestProjectVersion)
            {
                throw new InvalidProjectFileException(string.Format("Incorrect project version ({0}). Studio supports project version <= {1}", currentVersion.ToString(), latestProjectVersion.ToString()));
            }

            ValidateAndUpdateDeviceNameInProperties();

            SetDefaultFlavour();

            SetPackProperties();

            UpgradeProjectFileToLatestVersion(currentVersion, latestProjectVersion);

            ProcessReferences();

            ExecuteAfterReload();
        }

        private void SetPackProperties()
        {
            // The pack service's default repository path is published the same way as the
            // toolchain directory, under ProjectPropertyNames.PackRepoDir.
            var packRepoDirPath = ATServiceProvider.PackService.PackRepoManager.DefaultRepoPath;

            SetGobalAndEnvironmentVariable(ProjectPropertyNames.PackRepoDir, packRepoDirPath);
        }

        private void updatesolutionchangedlistener_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            // Any event with a non-null hierarchy rebuilds this project's navigation view; the
            // hierarchy is not compared with this node.
            if (e.Hierarchy == null)
            {
                return;
            }

            CreateNavigationView();
        }

        protected override void OnAfterProjectOpen(object sender, AfterProjectFileOpenedEventArgs e)
        {
            // Open notifications for other projects are ignored, including the base handling.
            if (!IsCurrentProjectOpenedMessage(e))
            {
                return;

            }

            // call this method before calling the base's method.
            RenameProjectFileAfterOpening();

            try
            {
                if (!_bNavigationViewCreated)
                {
                    try
                    {
                        // The listener is built from the OLE service provider obtained from this
                        // node; a failure to create or subscribe it is swallowed so the navigation
                        // view is still created.
                        _updatesolutionchangedlistener = new UpdateConfigurationEventListener(new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider))));
                        _updatesolutionchangedlistener.ActiveConfigurationChanged += new EventHandler<ActiveConfigurationChangedEventArgs>(updatesolutionchangedlistener_ActiveConfigurationChanged);
                    }
                    catch (Exception)
                    {

                    }
                    CreateNavigationView();
                    // Set only after CreateNavigationView returns, so a throw leaves it false and
                    // a later open notification retries; the outer catch then reports only a
                    // warning.
                    _bNavigationViewCreated = true;
                }
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(21500, StatusSeverity.Warning, "Unable to create Navigation view details", exception));
            }

            // Reached for every notification that belongs to this project, whether or not the
            // navigation setup succeeded.
            base.OnAfterProjectOpen(sender, e);
        }

        protected override void ProcessVirtualFolders()
        {
            // Both virtual folders are created at most once, Dependencies before Outputs.
            CreateDependenciesNode();
            CreateOutputFolderNode();
        }

        public virtual void RefreshNavigationView(vsBuildAction buildAction)
        {
            try
            {
                // Builds a new provider from the current toolchain, the output directory of the
                // active configuration, the OutputType and the output file name. Example: the
                // project folder plus configuration "Debug" gives the Debug subfolder, and "blink"
                // plus ".elf" gives "blink.elf".
                NavigationView = GetCurrentToolchain().GetNavigationViewInformationProvider(GetProjectOutputDirectory(), GetProjectProperty("OutputType"), GetProjectOutputFile());

                RefreshDependencyNode();
                RefreshOutputNode(buildAction);
                RefreshReferencesNode();
            }
            catch (Exception)
            {
            }
        }

        public string GetActiveConfiguration(string projectName)
        {
            // Scans the solution's projects through the 1-based DTE collection and returns the
            // active configuration name of the last project whose name matches; with no DTE or no
            // match it returns an empty string.
            string configName = string.Empty;
            DTE dte = ShellServices.DTE();
            if (dte != null)
            {
                Projects projs = dte.Solution.Projects;
                for (int i = 1; i <= projs.Count; ++i)
                {
                    if (projs.Item(i).Name.Equals(projectName) && projs.Item(i).ConfigurationManager != null)
                    {
                        configName = projs.Item(i).ConfigurationManager.ActiveConfiguration.ConfigurationName;                      
                    }
                }
            }
            return configName;
        }

        protected string GetProjectOutputFile()
        {
            string outputFile = string.Empty;

            try
            {
                // Concatenates name and extension, which include their own dot, for example
                // "blink" + ".elf"; any exception yields an empty string.
                outputFile = GetProjectProperty("OutputFileName") + GetProjectProperty("OutputFileExtension");
            }
            catch (Exception)
            {
            }

            return outputFile;
        }

        protected string GetProjectOutputDirectory()
        {
            string outputDirectory = string.Empty;

            try
            {
                // Any exception, such as a missing project folder, yields an empty string.
                outputDirectory = Path.Combine(ProjectFolder, GetActiveConfiguration(ProjectName));
            }
            catch (Exception)
            {
            }

            return outputDirectory;
        }

        public override void OnAfterBuild(vsBuildAction buildAction)
        {
            // Every build refreshes the navigation view with the build action it reports.
            RefreshNavigationView(buildAction);
        }

        protected virtual void CreateDependenciesNode()
        {
            // Created and attached to the hierarchy only once; later calls leave the existing node
            // alone.
            if (DependenciesFolderNode == null)
            {
                DependenciesFolderNode = new AvrDependenciesNode(this);
                AddChild(DependenciesFolderNode);
            }
        }

        protected virtual void CreateNavigationView()
        {
            // The default refresh passes vsBuildActionBuild; subclasses may replace the whole
            // behaviour.
            RefreshNavigationView(vsBuildAction.vsBuildActionBuild);
        }

        protected virtual void RefreshDependencyNode()
        {
        }

        protected virtual void RefreshReferencesNode()
        {
        }

        protected virtual Platforms GetDefaultDeviceType()
        {
            // The platforms offered by the device chooser when an invalid device has to be
            // replaced.
            return Platforms.ARM | Platforms.AVR8 | Platforms.AVR32;
        }

        protected virtual IEnumerable<string> GetDefaultDeviceFamilyList()
        {
            // The device families allowed in that same chooser; subclasses can narrow the list.
            return DeviceFamily.AllFamilies;
        }

        protected override bool DisableCmdInCurrentMode(Guid commandGroup, uint command)
        {
            // The Refresh Toolbox command is always reported as disabled for this node; every
            // other command defers to the base rules.
            if (commandGroup == CommonVsCommandIds.RefreshToolboxCommandId.Guid
                && command == CommonVsCommandIds.RefreshToolboxCommandId.ID)
            {
                return true;
            }

            return base.DisableCmdInCurrentMode(commandGroup, command);
        }

        private void CreateOutputFolderNode()
        {
            if (OutputsFolderNode == null)
            {
                OutputsFolderNode = new AvrOutputsNode(this);
                AddChild(OutputsFolderNode);
            }
        }

        protected void RefreshOutputNode(vsBuildAction buildAction)
        {
            // Replaces the Outputs folder's children with the output files of the current
            // navigation view; it does nothing until both exist.
            if (NavigationView != null && OutputsFolderNode != null)
            {
                OutputsFolderNode.RefreshChildren(NavigationView.GetOutputFiles());
            }
        }

        /// <summary>
        /// An unknown device is reported, replaced by one the user picks (cancelling throws via
        /// E_ABORT), stored, propagated through the property-changed handler and saved. A known
        /// device must pass its prerequisite check, or an exception is thrown with the manager's
        /// message. Every exception is reported as an error and rethrown, which stops Reload.
        /// </summary>
        private void ValidateAndUpdateDeviceNameInProperties()
        {
            try
            {
                IDeviceInfoService deviceInfoManager = ATServiceProvider.DeviceService;

                if (deviceInfoManager != null)
                {
                    string deviceName = GetProjectProperty("avrdevice");

                    if (deviceInfoManager.GetDeviceFromName(deviceName) == null)
                    {
                        ShowErrorDialog(deviceName, Resource.InvalidDeviceName);

                        string newDeviceName = GetValidDeviceFromUser();
                        SetProjectProperty("avrdevice", newDeviceName);
                        // The handler is called directly with the invalid name as the old value,
                        // so the component swap and device-changed events run for the replacement
                        // device.
                        AvrProjectNode_OnProjectPropertyChanged(this, new ProjectPropertyChangedArgs("avrdevice", deviceName, newDeviceName));
                        SaveProject();
                    }
                    else
                    {
                        IDevicePrerequisiteManager devPrerequisiteManager = ATServiceProvider.PackService.DeviceManager.GetPrerequisiteManager(deviceName);

                        if(!devPrerequisiteManager.IsStudioVersionHonoured)
                        {
                            throw new Exception(devPrerequisiteManager.PrerequisiteErrorMessage);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(21500, StatusSeverity.Error, Resource.CouldNotValidateDeviceName, exception));
                throw;
            }
        }

        private void ShowErrorDialog(string deviceName, string errorMessage)
        {
            var dialogService = ATServiceProvider.DialogService;

            if (dialogService != null)
            {
                // The resource text receives the project name as {0} and the device name as {1};
                // without a dialog service no message is shown.
                var message = string.Format(errorMessage, ProjectName, deviceName);

                dialogService.ShowDialog(null, message, ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Ok, DialogIcon.Error);
            }
        }

        private string GetValidDeviceFromUser()
        {
            string device = String.Empty;
            // The chooser starts with no device selected and is limited to the families and
            // platforms from the two virtual defaults.
            var wizardState = new AvrWizardState
            {
                AllowedFamilies = GetDefaultDeviceFamilyList(),
                Device = string.Empty,
                Platform = GetDefaultDeviceType()
            };
            if (ChooseDevice(wizardState))
            {
                device = wizardState.Device;
            }
            else
            {
                // Cancelling the chooser throws from ThrowOnFailure, so no empty device name is
                // ever stored.
                ErrorHandler.ThrowOnFailure(VSConstants.E_ABORT);
            }

            return device;
        }

        /// <summary>
        /// Shows the device selection page on the state; true when the user chose a device.
        /// </summary>
        public static bool ChooseDevice(AvrWizardState wizardState)
        {
            var page = new DeviceSelectionWizardPage
            {
                State = wizardState
            };

            var host = new AvrControlHost(wizardState, page);

            host.SetDteMainWindowAsOwner();

            // The wizard state is filled in place by the page, so callers read the chosen device
            // from the state they passed in.
            var showModal = host.ShowModal();

            host.Close();

            // A null dialog result counts as no device chosen, the same as false.
            return showModal.HasValue && showModal.Value == true;
        }

        private void CheckAndRaiseOnBeforeProjectUpgrade(AvrProjectVersion currentAvrProjectVersion, AvrProjectVersion latestProjectVersion)
        {
            // Raised only when the first version is older than the second.
            if (currentAvrProjectVersion != latestProjectVersion && currentAvrProjectVersion < latestProjectVersion)
            {
                ATProjectListenerHandler.RaiseOnBeforeProjectUpgrade(new ProjectUpgradeEventArgs(currentAvrProjectVersion.ToString(), latestProjectVersion.ToString(), this, false));
            }
        }

        private void UpgradeProjectFileToLatestVersion(AvrProjectVersion currentAvrProjectVersion, AvrProjectVersion latestProjectVersion)
        {
            if (currentAvrProjectVersion != latestProjectVersion && currentAvrProjectVersion < latestProjectVersion)
            {
                // This correction runs before any upgrader, for every project older than the
                // latest version.
                AvrProject6Dot2To7Dot0BetaUpgrader.CorrectDeviceNameForMultiCoreDevices(this);

                // The factory receives a fresh copy of the current version and whether this is an
                // import sequence, and returns the upgraders to run in order.
                var requiredUpgraders = AvrProjectUpgraderFactory.GetRequiredUpgraders(new AvrProjectVersion(currentAvrProjectVersion.ToString()), IsImportSequence(this, currentAvrProjectVersion));
                var upgradeState = new UpgradeState();

                foreach (IProjectFileUpgrader upgrader in requiredUpgraders)
                {
                    CheckAndRaiseOnBeforeProjectUpgrade(upgrader.OldVersion, upgrader.NewVersion);
                    // Each upgrader receives the state returned by the previous one, starting from
                    // a new UpgradeState; the before and after events use that upgrader's own
                    // versions.
                    upgradeState = upgrader.Upgrade(this, upgradeState);
                    CheckAndRaiseOnAfterProjectUpgrade(upgrader.OldVersion, upgrader.NewVersion);
                }
            }
        }

        static bool IsImportSequence(ProjectNode node, AvrProjectVersion currentAvrProjectVersion)
        {
            // True only for projects at the 5.0 release project version whose AvrProjectType
            // equals ProjectPropertyNames.AvrProjectType under an ordinal comparison.
            return currentAvrProjectVersion == AvrProjectUpgraderFactory.Avr5Dot0ReleaseProjectVersion &&
                string.CompareOrdinal(node.GetProjectProperty("AvrProjectType"), ProjectPropertyNames.AvrProjectType) == 0;
        }

        private void CheckAndRaiseOnAfterProjectUpgrade(AvrProjectVersion currentAvrProjectVersion, AvrProjectVersion latestProjectVersion)
        {
            if (currentAvrProjectVersion != latestProjectVersion && currentAvrProjectVersion < latestProjectVersion)
            {
                ATProjectListenerHandler.RaiseOnAfterProjectUpgrade(new ProjectUpgradeEventArgs(currentAvrProjectVersion.ToString(), latestProjectVersion.ToString(), this, false));
            }
        }

        protected void UpdateToolchain()
        {
            // An empty ToolchainName falls back to the subclass's legacy name; when Language is
            // set, the name is then mapped from its old form through the selector. The result is
            // always written back, which also clears the platform settings cache.
            var toolchainName = GetProjectProperty("ToolchainName");

            if (string.IsNullOrEmpty(toolchainName))
            {
                toolchainName = GetLegacyToolchainName();
            }

            var languageName = GetProjectProperty("Language");

            if (!string.IsNullOrEmpty(languageName))
            {
                toolchainName = ToolchainSelector.GetToolchainNameByOldName(toolchainName, languageName, string.Empty);
            }

            SetProjectProperty("ToolchainName", toolchainName);
        }

        public virtual void SetDefaultFlavour()
        {
            // An existing flavour only normalises the toolchain name and publishes its directory.
            var flavourName = GetProjectProperty("ToolchainFlavour", true);
            if (!string.IsNullOrEmpty(flavourName))
            {
                UpdateToolchain();
                SetToolchainDirectoryPath(flavourName);
                return;
            }

            UpdateToolchain();

            var toolChainName = GetProjectProperty("ToolchainName");
            var packagesManager = ATServiceProvider.ToolchainService.GetPackagesManager(toolChainName);

            var partPackToolchainSupported = false;
            var deviceName = GetProjectProperty("avrdevice");

            IDeviceSupportService deviceSupportService = ATServiceProvider.DeviceSupportService;
            if (deviceSupportService != null)
            {
                partPackToolchainSupported = deviceSupportService.IsPartPackSupportedDevice(deviceName);
            }

            string selectedFlavourName = string.Empty;
            // The default package's name is the first candidate; it may be missing.
            if (packagesManager.DefaultPackage != null)
            {
                selectedFlavourName = packagesManager.DefaultPackage.Name;
            }
            // For devices with part-pack support, the first installed package whose toolchain
            // reports the device as supported replaces the default candidate. Example: if default
            // package A is set and the second installed package B supports the device, B is
            // chosen.
            if (partPackToolchainSupported)
            {
                var installedPackages = packagesManager.GetInstalledPackages();

                foreach (var installedPackage in installedPackages)
                {
                    var toolchain = ATServiceProvider.ToolchainService.GetToolchain(toolChainName, installedPackage.Name);

                    if (toolchain != null)
                    {
                        var deviceSupportInfoProvider = toolchain.GetDeviceSupportInformationProvider();
                        if (deviceSupportInfoProvider != null)
                        {
                            bool supportsDevice = deviceSupportInfoProvider.IsSupported(deviceName);
                            if (supportsDevice)
                            {
                                selectedFlavourName = installedPackage.Name;

                                break;
                            }
                        }
                    }
                }
            }

            if (!String.IsNullOrEmpty(selectedFlavourName))
            {
                SetProjectProperty("ToolchainFlavour", selectedFlavourName);
                SetToolchainDirectoryPath(selectedFlavourName);
                return;
            }

            // Reached only when neither the default package nor any installed package produced a
            // name.
            throw new NullReferenceException("The flavor name in the default package is null or empty");
        }

        protected internal override HierarchyNode CreateNonMemberFolderNode(string relativePath)
        {
            // Supplies the project-specific node types for folders that are not members of the
            // project.
            return new AvrNonMemberFolderNode(this, relativePath);
        }

        protected internal override HierarchyNode CreateNonMemberFileNode(string relativePath)
        {
            return new AvrNonMemberFileNode(this, relativePath);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup runs only when the navigation view was set up. The handler is detached
                // outside the try; the remaining steps are inside it, so their failures are
                // ignored.
                if (_bNavigationViewCreated)
                {
                    _updatesolutionchangedlistener.ActiveConfigurationChanged -= new EventHandler<ActiveConfigurationChangedEventArgs>(updatesolutionchangedlistener_ActiveConfigurationChanged);
                    try
                    {
                        _projectComponentMacroHelper.UnRegisterProjectComponentManagerEvents(_projectComponentManager);
                        _updatesolutionchangedlistener.Dispose();
                        // The two variables are cleared for the whole process, the same scope in
                        // which SetGobalAndEnvironmentVariable published them.
                        Environment.SetEnvironmentVariable(ProjectPropertyNames.ToolchainDir, string.Empty, EnvironmentVariableTarget.Process);
                        Environment.SetEnvironmentVariable(ProjectPropertyNames.PackRepoDir, string.Empty, EnvironmentVariableTarget.Process);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            base.Dispose(disposing);
        }

        public string GetToolchainIncludePath()
        {
            var result = GetIncludePaths();

            // C paths come before C++ paths and duplicates are kept. Example: C gives "a" and C++
            // gives "a" and "b", so the result is "a;a;b".
            return string.Join(";", result);
        }

        public string GetToolchainDefaultIncludePath()
        {
            var result = GetDefaultIncludePaths();

            // Built the same way from the compilers' default include paths.
            return string.Join(";", result);
        }

        public virtual IToolchain GetCurrentToolchain()
        {
            // Resolves the toolchain by name plus flavour. An empty flavour throws
            // NullReferenceException, and a missing toolchain service throws
            // InvalidOperationException naming the toolchain.
            var toolchainName = GetProjectProperty("ToolchainName");

            var toolchainService = ATServiceProvider.ToolchainService;
            if (toolchainService != null)
            {
                var flavourName = GetProjectProperty("ToolchainFlavour");

                if (!string.IsNullOrEmpty(flavourName))
                {
                    return toolchainService.GetToolchain(toolchainName, flavourName);
                }

                throw new NullReferenceException("The toolchain package name in the project is null or empty.");
            }
            
            throw new InvalidOperationException(string.Format("Failed to find the toolchain extension with the name {0}. Please check if the required toolchain is installed properly.", toolchainName));
        }

        private IEnumerable<string> GetDefaultIncludePaths()
        {
            // The active configuration's options are read; each compiler that is present is cast
            // to CompilerOptions, and any other type makes the cast throw InvalidCastException.
            var toolchainOptions = ConfigurationManager.GetActiveConfigProperties().ToolchainOptions;

            List<string> includePaths = new List<string>();

            if (toolchainOptions.CCompiler != null)
            {
                includePaths.AddRange(((CompilerOptions)toolchainOptions.CCompiler).DefaultIncludePaths);
            }

            if (toolchainOptions.CppCompiler != null)
            {
                includePaths.AddRange(((CompilerOptions)toolchainOptions.CppCompiler).DefaultIncludePaths);
            }

            return includePaths;
        }

        private IEnumerable<string> GetIncludePaths()
        {
            // Same shape as GetDefaultIncludePaths, but it reads the user include paths.
            var toolchainOptions = ConfigurationManager.GetActiveConfigProperties().ToolchainOptions;
            
            List<string> includePaths = new List<string>();

            if (toolchainOptions.CCompiler != null)
            {
                includePaths.AddRange(((CompilerOptions)toolchainOptions.CCompiler).IncludePaths);
            }

            if (toolchainOptions.CppCompiler != null)
            {
                includePaths.AddRange(((CompilerOptions)toolchainOptions.CppCompiler).IncludePaths);
            }

            return includePaths;
        }

        public string GetDeviceHeaderIncludeFilePaths()
        {
            var deviceName = GetProjectProperty("avrdevice");
            var info = ConstructComponentAttributeInfo(deviceName);

            // Headers are looked up with the same attribute info used for component changes and
            // are returned as one semicolon-separated string.
            var deviceHeaders = GetProjectComponentManager().GetDeviceHeaders(info);
            return string.Join(";", deviceHeaders);
        }

        /// <summary>
        /// Renames the project file and updates the component info file path.
        /// </summary>
        /// <param name="newFile"></param>
        protected override void RenameProjectFile(string newFile)
        {
            base.RenameProjectFile(newFile);

            // The component info path is updated only after the base rename has completed.
            var _projectcomponentmanager = GetProjectComponentManager();
            _projectcomponentmanager.RenameComponentInfoFilePath();
        }

        internal void RenameProjectFileAfterOpening()
        {
            // One-shot: the flag is cleared after the rename, so later open notifications do not
            // rename again.
            if (RenameProjectFileAfterOpenend)
            {
                RenameProjectFileNameAfterProjectIsOpened();
                RenameProjectFileAfterOpenend = false;
            }
        }

        /// <summary>
        /// For Language=C++ ,change Project file extention from *.asmproj to *.cppproj
        /// </summary>
        public void RenameProjectFileNameAfterProjectIsOpened()
        {
            // The new extension follows the Language property unless the current extension is
            // .avrobjproj, which always becomes objproj. An unrecognised language keeps the
            // extension, so the new path equals the old one and no rename happens.
            string fileName = ProjectFile;
            string fileExtension = Path.GetExtension(ProjectFile);
            string projectExtension = fileExtension;

            if (!string.IsNullOrEmpty(fileName))
            {
                if (fileExtension != null && !fileExtension.Equals(".avrobjproj", StringComparison.OrdinalIgnoreCase))
                {
                    var strLanguage = GetProjectProperty("Language", false);
                    if (strLanguage == Language.C.ToString())
                    {
                        projectExtension = "cproj";
                    }
                    else if (strLanguage == Language.CPP.ToString())
                    {
                        projectExtension = "cppproj";
                    }
                    else if (strLanguage == Language.ASSEMBLY.ToString())
                    {
                        projectExtension = "asmproj";
                    }
                }
                else
                {
                    //Need to rename for Studio5.0 projects'.objproj' to 'objproj'.
                    projectExtension = "objproj";
                }
            }

            string oldProjectFile = Path.Combine(ProjectFolder, fileName);

            // Path.ChangeExtension adds the dot. Example: "app.asmproj" with Language C becomes
            // "app.cproj".
            string newProjectFile = Path.ChangeExtension(oldProjectFile, projectExtension);

            var tempFileName = new StringBuilder();
            if(fileName != null && fileExtension != null)
                tempFileName.Append(fileName.Replace(fileExtension, string.Empty));
            // Builds the companion name by dropping the extension, appending "_5_0" and adding the
            // extension back. Example: "app.asmproj" gives "app_5_0.asmproj".
            tempFileName.Append("_5_0");
            tempFileName.Append(fileExtension).ToString();

            var file3 = Path.Combine(ProjectFolder, tempFileName.ToString());
           
            if (!newProjectFile.Equals(oldProjectFile))
            {
                // An existing file with the target name is made writable and deleted, so the base
                // rename does not collide with it.
                if (File.Exists(newProjectFile))
                {
                    File.SetAttributes(newProjectFile, FileAttributes.Normal);
                    File.Delete(newProjectFile);
                }

                base.RenameProjectFile(newProjectFile);
                SaveProject();

                // Moves the _5_0 file back under the original file name; File.Move throws if the
                // source is missing or the destination already exists.
                File.Move(file3, Path.Combine(ProjectFolder, fileName));
                
                ATServiceProvider.StatusService.ReportStatus(new Status(21500, StatusSeverity.Error, string.Format(CultureInfo.CurrentUICulture, "Successfully migrated project {0} to {1}", fileName, newProjectFile)));
            }

            // Any leftover _5_0 file is deleted whether or not a rename took place.
            if (File.Exists(file3))
            {
                File.Delete(file3);
            }
    }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            string guidVSStd97 = "2f423780-2df0-4fcc-83a2-538941037ae1";
            // For command 1150 of this group, the node always reports the command as supported; it
            // is enabled for C++ projects and invisible otherwise.
            if (cmdGroup == new Guid(guidVSStd97) &&
                cmd == 1150u)
            {
                result |= QueryStatusResult.SUPPORTED;
                if (IsCppProject())
                {
                    result |= QueryStatusResult.ENABLED;
                }
                else
                {
                    result |= QueryStatusResult.INVISIBLE;
                }
                return VSConstants.S_OK;
            }
            else
            {
                return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
            }
        }

        private bool IsCppProject()
        {
            // An exact, case-sensitive comparison with "C++".
            if (this.ProjectType == "C++")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        

        /// <summary>
        /// Sets a Global and Environment Variable for the given property.
        /// </summary>
        /// <param name="propertyName">Property Name of which the variable is set.</param>
        /// <param name="propertyValue">Path to the file of which the variable is set.</param>
        private void SetGobalAndEnvironmentVariable(string propertyName, string propertyValue)
        {
            // The global property affects later evaluations of this build project; the environment
            // variable is shared by the whole process, so the last project to set it decides its
            // value.
            BuildProject.SetGlobalProperty(propertyName, propertyValue);
            Environment.SetEnvironmentVariable(propertyName, propertyValue, EnvironmentVariableTarget.Process);
        }

        IProjectComponentManager GetProjectComponentManager()
        {
            // Created on first use and then cached, so the macro helper's events are registered
            // only once, for that first instance.
            if (_projectComponentManager != null)
            {
                return _projectComponentManager;
            }

            _projectComponentManager = ATServiceProvider.PackService.GetProjectComponentManager(this);
            _projectComponentMacroHelper.RegisterProjectComponentManagerEvents(_projectComponentManager);
            return _projectComponentManager;
        }

        #region IProjectHandle Members

        #region IProjectHandle Methods

        void IProjectHandle.AddFile(string source, string destination, bool link, string buildSettings, string metadata, bool overwrite)
        {
            AddFileHelper(source, destination, link, buildSettings, metadata, overwrite);
        }

        void IProjectHandle.AddFile(string source, string destination, bool link, string buildSettings, string metadata)
        {
            AddFileHelper(source, destination, link, buildSettings, metadata);
        }

        void IProjectHandle.AddFile(string source, string destination, bool link, string buildSettings)
        {
            AddFileHelper(source, destination, link, buildSettings);
        }

        void IProjectHandle.AddFile(string source, string destination, bool link)
        {
            AddFileHelper(source, destination, link);
        }

        void IProjectHandle.AddFile(string source, string destination)
        {
            // The two-argument form links the file and never overwrites, matching AddFileHelper's
            // defaults; the shorter overloads rely on those defaults for the remaining arguments.
            AddFileHelper(source, destination, link: true, overwrite: false);
        }

        void IProjectHandle.OpenFile(string fileName)
        {
            // FindFileNode throws when the file is not in the project; nodes that are not
            // AvrFileNode are found but not opened.
            HierarchyNode node = FindFileNode(fileName);
            if (node is AvrFileNode)
            {
                AvrFileNode fileNode = node as AvrFileNode;
                fileNode.OpenFile();
            }
        }

        IEnumerable<string> IProjectHandle.GetFiles()
        {
            // Only items of type Compile are listed; GetAllFiles below returns every item's
            // evaluated include.
            return from item in GetProjectItems()
                   where item.ItemType == "Compile"
                   select item.EvaluatedInclude;
        }

        IEnumerable<string> IProjectHandle.GetAllFiles()
        {
            return from projectItem in GetProjectItems() select projectItem.EvaluatedInclude;
        }

        string IProjectHandle.GetProperty(string propertyName, string configName)
        {
            // Reads the evaluated value from the named configuration, falling back to the project
            // level; the Unevaluated forms below pass evaluated false.
            return GetPropertyHelper(propertyName, configName);
        }

        string IProjectHandle.GetProperty(string propertyName)
        {
            return GetPropertyHelper(propertyName);
        }

        string IProjectHandle.GetPropertyUnevaluated(string propertyName, string configName)
        {
            return GetPropertyHelper(propertyName, configName, false);
        }

        string IProjectHandle.GetPropertyUnevaluated(string propertyName)
        {
            return GetPropertyHelper(propertyName, evaluated: false);
        }

        IVsProject3 IProjectHandle.GetUnderlyingProject()
        {
            // The node itself is the IVsProject3 implementation handed out.
            return this;
        }

        IEnumerable<string> IProjectHandle.GetConfigNames()
        {
            return ConfigProvider.GetConfigurationNames();
        }

        #endregion

        #region Public Properties

        string IProjectHandle.ProjectFolder
        {
            get
            {
                return ProjectFolder;
            }
        }

        string IProjectHandle.Name
        {
            get
            {
                return ProjectName;
            }
        }

        string IProjectHandle.DeviceName
        {
            get
            {
                // The device is stored under the project property named avrdevice.
                return GetProjectProperty("avrdevice");
            }
        }

        string IProjectHandle.ToolchainName
        {
            get
            {
                return GetProjectProperty("ToolchainName");
            }
        }



        Language IProjectHandle.Language
        {
            get
            {
                Language languageType = default(Language);
                // This parse is case-sensitive, unlike ConstructComponentAttributeInfo: "cpp"
                // fails here and yields default(Language), while the other method maps it to CPP.
                Enum.TryParse(GetProjectProperty("Language"), out languageType);
                return languageType;
            }
        }

        BuildOutputArtifactType IProjectHandle.ArtifactType
        {
            get
            {
                BuildOutputArtifactType artifactType;
                // Also case-sensitive; a failed parse returns the default artifact type.
                Enum.TryParse(GetProjectProperty("OutputType"), out artifactType);
                return artifactType;
            }
        }

        #endregion

        #region Public Remove Members

        void IProjectHandle.RemoveFile(string fileName, bool delete)
        {
            // Failures never reach the caller; RemoveFileHelper turns them into warnings.
            RemoveFileHelper(fileName, delete);
        }

        void IProjectHandle.RemoveFile(string fileName)
        {
            RemoveFileHelper(fileName);
        }

        #endregion

        #region Public Set Members

        void IProjectHandle.SetProperty(string name, string value, string configuration)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input parameter is either null or empty");
            }

            // An empty configuration writes the project-level property; an unknown configuration
            // name is silently ignored.
            if (String.IsNullOrEmpty(configuration))
            {
                SetProjectProperty(name, value);
            }
            else
            {
                var config = ConfigProvider.GetConfig(configuration);
                if (config != null)
                {
                    config.SetConfigurationProperty(name, value);
                }
            }
        }

        void IProjectHandle.SetPropertyForAllConfiguration(string name, string value)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input parameter is either null or empty");
            }
            // Writes the same value into every configuration the provider returns.
            foreach (AvrProjectConfig config in ConfigProvider.GetProjectConfigurations())
            {
                config.SetConfigurationProperty(name, value);
            }
        }

        void IProjectHandle.SetPropertyForCurrentConfiguration(string name, string value)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input parameter is either null or empty");
            }

            // Goes through SetProjectProperty, the same path SetProperty uses when no
            // configuration is given.
            SetProjectProperty(name, value);
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Validates the source, creates the destination folder nodes (or uses the project root
        /// when there is no destination), then links or copies the file through
        /// AddItemWithSpecific. A copy that must not overwrite returns silently when the target
        /// already exists; any failed HRESULT or non-success result throws AddFileFailureException.
        /// </summary>
        private void AddFileHelper(string source, string destination, bool link = true, string buildSettings = "", string metadata = "", bool overwrite = false)
        {
            if (String.IsNullOrEmpty(source))
            {
                throw new ArgumentException("Given source file is either empty or null");
            }

            if (!File.Exists(source))
            {
                throw new FileNotFoundException(String.Format("The specified file {0} could not be found", source), source);
            }

            HierarchyNode parentNode = null;

            if (!String.IsNullOrEmpty(destination))
            {
                parentNode = CreateFolderNodes(destination);
            }
            else
            {
                parentNode = this;
            }

            VSADDITEMOPERATION op = VSADDITEMOPERATION.VSADDITEMOP_OPENFILE;

            if (link)
            {
                op = VSADDITEMOPERATION.VSADDITEMOP_LINKTOFILE;
            }

            Guid empty = Guid.Empty;
            VSADDRESULT[] result = new VSADDRESULT[1];

            if (!overwrite && !link)
            {
                // Example: source "led.c" with destination "src" is checked against
                // ProjectFolder\src\led.c.
                var newFileInProject = Path.Combine(destination, Path.GetFileName(source));

                var targetFileToBeAdded = Path.Combine(ProjectFolder, newFileInProject);

                if (File.Exists(targetFileToBeAdded))
                {
                    return;
                }
            }

            // resultAsBool is passed as true and the single-element result array receives the
            // outcome that is checked alongside the HRESULT.
            if (AddItemWithSpecific(parentNode, op, Path.GetFileName(source), 0u, new string[] { source }, IntPtr.Zero, 0u, ref empty, null, ref empty, result, resultAsBool: true) != VSConstants.S_OK || result[0] != VSADDRESULT.ADDRESULT_Success)
            {
                throw new AddFileFailureException(String.Format("Error in adding the file {0} to {1}", source, destination));
            }
        }

        private HierarchyNode FindFileNode(string fileName)
        {
            // An empty name throws ArgumentException; a name not found anywhere under this node
            // throws FileHierarchyDoesNotExistException.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("The specified file is either invalid or it is not found in the project", "fileName");
            }

            HierarchyNode node = FindNodeRecursively(this, fileName);

            if (null == node)
            {
                throw new FileHierarchyDoesNotExistException();
            }

            return node;
        }

        private void RemoveFileHelper(string fileName, bool delete = false)
        {
            // Every failure, including a missing file, is reported as a warning instead of
            // propagating.
            try
            {
                HierarchyNode node = FindFileNode(fileName);

                //Removing a file will also remove it from the source control
                node.Remove(delete);
            }
            catch (FileHierarchyDoesNotExistException exception)
            {
                ATServiceProvider.StatusService.ReportWarning(exception.Message);
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportWarning(exception.Message);
            }
        }

        private string GetPropertyHelper(string propertyName, string configName = "", bool evaluated = true)
        {
            // A configuration that exists returns its own value; an unknown configuration name
            // falls back to the project-level value instead of failing.
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("PropertyName argument cannot be null or empty", "propertyName");
            }

            string value = string.Empty;

            if (!string.IsNullOrEmpty(configName))
            {
                AvrProjectConfig config = ConfigProvider.GetConfig(configName);

                if (config != null)
                {
                    value = config.GetConfigurationProperty(propertyName, false, evaluated);
                }
                else
                {
                    value = GetPropertyValueHelper(propertyName, evaluated);
                }
            }
            else
            {
                value = GetPropertyValueHelper(propertyName, evaluated);
            }

            return value;
        }

        private string GetProjectPropertyUnEvaluated(string propertyName)
        {
            return GetMsBuildPropertyUnEvaluated(propertyName, true);
        }

        private string GetPropertyValueHelper(string propertyName, bool evaluated)
        {
            string propertyValue;
            // Chooses between the evaluated project property and the raw MSBuild text.
            if (evaluated)
            {
                propertyValue = GetProjectProperty(propertyName);
            }
            else
            {
                propertyValue = GetProjectPropertyUnEvaluated(propertyName);
            }
            return propertyValue;
        }

        #endregion
        #endregion

        protected override int ExecCommandThatDependsOnSelectedNodes(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, IList<HierarchyNode> selectedNodes, out bool handled)
        {

            if (cmdGroup == guidSolutionMenuAdditionsCmdSet)
            {

                if (cmdId == 314u) // Debug Without Downloading
                {
                    // The static flag is set before the debug command is raised, so the launch
                    // that command starts sees it.
                    Teltarex.VsIde.AvrStudio.Services.TargetService.PythonScript.nextLaunchIsAnAttach = true;

                    var cmds = Teltarex.VsIde.AvrStudio.Services.TargetService.PythonScript.dte.Commands;
                    string uiGuid = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
                    int ID = 357; // Debug Project Command ID
                    object customIn = null;
                    object customOut = null;
                    // Raises the command through the DTE command collection and marks the command
                    // as handled by this node.
                    cmds.Raise(uiGuid, ID, ref customIn, ref customOut);
                    handled = true;
                    return VSConstants.S_OK;                    
                }
            }
            return base.ExecCommandThatDependsOnSelectedNodes(cmdGroup, cmdId, cmdExecOpt, vaIn, vaOut, commandOrigin, selectedNodes, out handled);
        }

        protected override Microsoft.VisualStudio.Project.QueryStatusResult DisableCommandOnNodesThatDoNotSupportMultiSelection(Guid cmdGroup, uint cmd, IList<HierarchyNode> selectedNodes, out bool handled)
        {
            if (cmdGroup == guidSolutionMenuAdditionsCmdSet)
            {
                // Command 314 is reported as invisible and handled whenever this multi-selection
                // check runs; other commands defer to the base.
                if (cmd == 314u)
                {
                    handled = true;
                    return Microsoft.VisualStudio.Project.QueryStatusResult.INVISIBLE;
                }
                               
            }

            return base.DisableCommandOnNodesThatDoNotSupportMultiSelection(cmdGroup, cmd, selectedNodes, out handled);
        }
    }
}
