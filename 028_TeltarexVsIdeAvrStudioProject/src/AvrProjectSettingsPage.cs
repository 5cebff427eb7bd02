/*
 * Hosts a Windows Forms editor control inside the Visual Studio property-page frame through the
 * COM IPropertyPage contract, and gives derived pages read and write access to global, project and
 * per-configuration properties. Visual Studio hands over the site and the selection through
 * SetPageSite and SetObjects, then drives Activate, Move, Show, Apply and Deactivate. Activate
 * builds a hidden panel, attaches it to the host window, asks the derived class for its editor
 * control once, and binds values through UpdateObjects. Build and debugger events from the DTE
 * become Disable or Enable notifications that set two flags, and the editor stays disabled while
 * either flag is set. All pages also share one static notifier, so a change on one page can make
 * every subscribed page refresh.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;
namespace Teltarex.VsIde.AvrStudio.Project {
    /// <summary>
    /// Base class for all AVR project settings pages.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public abstract partial class AvrProjectSettingsPage : LocalizableProperties, IPropertyPage, IDisposable {

        #region fields

        /// <summary>
        /// Set to true in Activate only once an editor control has been attached; SetObjects checks
        /// it to decide whether to rebind at once.
        /// </summary>
        private bool _isActive = false; // Is this page Active?            
        /// <summary>
        /// Change this only through IsDirty, so that the page site is told about the new state.
        /// </summary>
        private bool _isDirty; // Does this page contain changes?
        /// <summary>
        /// Created lazily on the first activation that has a sited project, kept across Deactivate
        /// and disposed only in Dispose.
        /// </summary>
        private Control _projectPropertiesEditorControl;
        bool _isDisposed = false;
        string _pageName;
        Panel _parentPanel;             // The handle of the Panel we create and give to Visual Studio as the control for our page on the tabstrip.
        ProjectNode _project;
        /// <summary>
        /// Configurations chosen by SetObjects. GetConfigProperty compares the values across all of
        /// them, and SetConfigProperty writes into each of them.
        /// </summary>
        ProjectConfig[] _projectConfigs;
        /// <summary>
        /// Null until SetPageSite is called; IsDirty reports status changes here only once it is
        /// set.
        /// </summary>
        IPropertyPageSite _propertyPageSite; // Site object for this page
        /// <summary>
        /// Static, so all page instances of every subclass share this one lock; only Dispose takes
        /// it.
        /// </summary>
        private static volatile object _syncLock = new object();

        // Debug or Build status
        public delegate void BuildOrDebugStatusChanged(PropertyVisibilityStatus debugStatus, InitiatorCode categoryCode);
        /// <summary>
        /// Raised by RaiseBuildorDebugStatusEvent; InitializeDebugSubscription wires
        /// NotifyPropertyVisibilityStatus to it.
        /// </summary>
        public event BuildOrDebugStatusChanged OnBuildOrDebugStatusChanged;
        /// <summary>
        /// True between a build or debug Disable and the following Enable; FinalizeControlStatus
        /// disables the editor while this or the makefile flag is true.
        /// </summary>
        protected bool _bBuildorDebugInProgress;
        /// <summary>
        /// Updated by visibility notifications whose initiator code is anything other than
        /// DebugOrBuild.
        /// </summary>
        protected bool _bIsExternalMakeFileSelected;

        //To get DTE instance
        EnvDTE.DTE _dte;
        EnvDTE.DebuggerEvents _dbgEvents;
        EnvDTE.BuildEvents _buildEvents;
        #endregion
        #region InterPageNotification
        /// <summary>
        /// Plain broadcast: RaisePropertyChanged calls every subscribed handler with the notifier
        /// as sender and empty arguments, and does nothing when there are no subscribers.
        /// </summary>
        public class PropertyChangeNotifier {
            public event EventHandler<EventArgs> PropertyChanged;
            public void RaisePropertyChanged() {
                if (PropertyChanged != null) {
                    PropertyChanged(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// One notifier for the whole process, created on first access through the property below
        /// and then shared by every page.
        /// </summary>
        static PropertyChangeNotifier interPagePropertyChangeNotifier = null;
        static PropertyChangeNotifier InterPagePropertyChangeNotifier {
            get {
                if (interPagePropertyChangeNotifier == null) {
                    interPagePropertyChangeNotifier = new PropertyChangeNotifier();
                }
                return interPagePropertyChangeNotifier;
            }
        }
        #endregion
        #region abstracts
        /// <summary>
        /// When implemented in a derived class, this method is called when the user selects the Apply or OK buttons of the property page.
        /// </summary>
        protected abstract int ApplyChanges();

        /// <summary>
        /// When implemented in a derived class, gets the current instance of the properties page that is active
        /// </summary>
        protected abstract Control GetProjectPropertiesEditorControl();
        #endregion
        #region c'tor
        /// <summary>
        /// Subscriptions are made here, before any activation; Activate removes them and adds them
        /// again, so each handler stays attached only once.
        /// </summary>
        protected AvrProjectSettingsPage() {
            InterPagePropertyChangeNotifier.PropertyChanged += ExternalPagePropertyChanged;
            //Debug or Build Subscription and unsubscription
            InitializeDebugSubscription();
        }
        #endregion
        #region override properties
        /// <summary>
        /// Gets/sets the name of the property page
        /// </summary>
        [Browsable(false)]
        [AutomationBrowsable(false)]
        public string Name {
            get {
                return _pageName;
            }
            set {
                _pageName = value;
            }
        }

        /// <summary>
        /// Gets/sets the ProjectNode for this PropertyPage
        /// </summary>
        [Browsable(false)]
        [AutomationBrowsable(false)]
        public ProjectNode ProjectMgr {
            get {
                return _project;
            }
            set {
                _project = value;
            }
        }

        /// <summary>
        /// Only a real change notifies the site: dirty reports Dirty together with Validate, and
        /// clean reports Clean.
        /// </summary>
        protected bool IsDirty {
            get {
                return _isDirty;
            }
            set {
                if (_isDirty != value) {
                    _isDirty = value;
                    if (_propertyPageSite != null) {
                        _propertyPageSite.OnStatusChange((uint)(_isDirty ? (PropPageStatus.Dirty | PropPageStatus.Validate) : PropPageStatus.Clean));
                    }
                }
            }
        }

        protected Panel ParentPanel {
            get {
                return _parentPanel;
            }
        }
        #endregion
        #region Virtuals
        /// <summary>
        /// Called when the active object has changed.  The property page should update its
        /// display to reflect the attributes of the new active object.
        /// </summary>
        protected virtual void BindProperties() {
            // The base version only reapplies the build/debug enabled state to the editor;
            // UpdateObjects calls it whenever the bound configurations are refreshed.
            FinalizeControlStatus();
        }

        /// <summary>
        /// Called only from FinalizeControlStatus, which first checks that the editor exists;
        /// overrides can disable just part of the editor.
        /// </summary>
        protected virtual void SetProjectPropertiesEditorEnabledStatusOnDebugOrBuild(bool enabled) {
            _projectPropertiesEditorControl.Enabled = enabled;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets the Typed value for this config and property name or null if it doesn't exist
        /// </summary>
        /// <param name="name">Property name to get</param>
        /// <param name="type">type to use to return as</param>
        /// <returns>Returns the value of this property</returns>
        public object GetTypedConfigProperty(string name, Type type) {
            // Then get the actual property
            string propValue = GetConfigProperty(name);
            // A missing property or differing values across configurations yield an empty or null
            // string, so the converter never sees them and null comes back.
            if (string.IsNullOrEmpty(propValue)) {
                return null;
            }
            // Conversion uses the invariant culture, so "1.5" becomes 1.5 as a double whatever the
            // UI culture; text the converter cannot parse throws.
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return converter.ConvertFromInvariantString(propValue);
        }
        /// <summary>
        /// Same conversion as above, but GetProperty reads the build project's global properties,
        /// so a missing key also ends as null.
        /// </summary>
        public object GetTypedProperty(string name, Type type) {
            // Then get the actual property
            string propValue = GetProperty(name);
            if (string.IsNullOrEmpty(propValue)) {
                return null;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return converter.ConvertFromInvariantString(propValue);
        }
        /// <summary>
        /// Gets the global property of the build project.
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        /// <returns>the value for this property or an empty string if it doesn't exist</returns>
        public string GetProperty(string propertyName) {
            if (ProjectMgr != null) {
                string value;
                // A missing key and a key stored with a null value both fall through to the empty
                // string.
                if (ProjectMgr.BuildProject.GlobalProperties.TryGetValue(propertyName, out value) && value != null) {
                    return value;
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Gets the configuration dependent property from the project file and evaluates it.
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        /// <returns>the evaluated value for this property or null if it doesn't exist. In the case where there are multiple configuraitons selected and they differ in the value it returns an empty string</returns>
        public string GetConfigProperty(string propertyName) {
            // Without a project the result is an empty string; with a project, configurations that
            // all lack the property leave the result null.
            if (ProjectMgr != null) {
                string result = null;
                bool first = true;

                for (int i = 0; i < _projectConfigs.Length; i++) {
                    // The second argument is true only on the first call of the loop.
                    string value = _projectConfigs[i].GetConfigurationProperty(propertyName, first, true);
                    first = false;
                    if (value != null) {
                        // Values are trimmed before comparing, so Debug " -O0" and Release "-O0"
                        // give "-O0", while Debug "-O0" and Release "-O2" give an empty string.
                        string trimmedValue = value.Trim();
                        if (i == 0) {
                            result = trimmedValue;
                        } else if (result != trimmedValue) {
                            result = String.Empty; //If they are different we just return an empty string
                            break;
                        }
                    }
                }
                return result;
            }

            return String.Empty;
        }


        /// <summary>
        /// Sets the configuration property based on the property name the configuraiton and the platform
        /// </summary>
        public void SetConfigProperty(string name, string value) {
            // Null is stored as an empty string so that every configuration receives a real value.
            if (value == null) {
                value = string.Empty;
            }
            // This marks the project file dirty but leaves the page's IsDirty unchanged, unlike
            // SetProjectProperty.
            if (this.ProjectMgr != null) {
                int length = _projectConfigs.Length;
                for (int i = 0; i < length; i++) {
                    _projectConfigs[i].SetConfigurationProperty(name, value);
                }

                // Set the project as dirty, so that the user is asked whether to save or not when exiting.
                ProjectMgr.SetProjectFileDirty(true);
            }
        }
        #endregion

        #region IPropertyPage implementation

        /// <summary>
        /// Order matters: re-subscribe, create the panel, find or build a managed wrapper for the
        /// host window, attach the panel, then create and bind the editor.
        /// </summary>
        public virtual void Activate(IntPtr parent, RECT[] pRect, int bModal) {
            // Deactivate drops these subscriptions, so they are made again here; removing first
            // keeps each one single.
            InterPagePropertyChangeNotifier.PropertyChanged -= ExternalPagePropertyChanged;
            InterPagePropertyChangeNotifier.PropertyChanged += ExternalPagePropertyChanged;
            DebugStatusUnSubscription();
            InitializeDebugSubscription();
            // Deactivate disposes and clears the panel, so each activation builds a new one, sized
            // from the host rectangle and kept hidden until Show.
            if (_parentPanel == null) {
                _parentPanel = new Panel();
                _parentPanel.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left, pRect[0].bottom - pRect[0].top);
                _parentPanel.Text = SR.GetString("Settings", CultureInfo.CurrentUICulture);
                _parentPanel.Visible = false;
            }

            //Get the wrapper control
            Control wrapper = Control.FromHandle(parent);
            // The host window is native, so a property grid from the IVSMDPropertyBrowser service
            // is created to serve as the managed wrapper.
            if (wrapper == null) {
                IVSMDPropertyGrid ppgridInterface = null;
                if (this._project != null && this._project.Site != null) {
                    IVSMDPropertyBrowser psrv = this._project.Site.GetService(typeof(IVSMDPropertyBrowser)) as IVSMDPropertyBrowser;
                    if (psrv != null) {
                        ppgridInterface = psrv.CreatePropertyGrid();
                    }
                }

                // Without the service or a grid, Activate stops here; the page stays empty and
                // _isActive remains false.
                if (ppgridInterface == null) {
                    return;
                }

                // The panel's native window is placed under the host window, and the grid is moved
                // into the host and then into the panel.
                NativeMethods.SetParent(_parentPanel.Handle, parent);
                wrapper = Control.FromHandle(ppgridInterface.Handle);
                wrapper.Parent = Control.FromHandle(parent);
                wrapper.Location = new System.Drawing.Point(3, 3);
                wrapper.Visible = true;
                // The grid's toolbar is hidden, and categorized and alphabetical sorting are both
                // requested.
                ppgridInterface.SetOption(_PROPERTYGRIDOPTION.PGOPT_TOOLBAR, false);
                ppgridInterface.GridSort = 
                    _PROPERTYGRIDSORT.PGSORT_CATEGORIZED | _PROPERTYGRIDSORT.PGSORT_ALPHABETICAL
                    ;
                NativeMethods.SetParent(ppgridInterface.Handle, _parentPanel.Handle);
            }
            // Scrolling on the host panel is switched off; size changes reach the page only
            // through Move.
            if (wrapper is System.Windows.Forms.Panel) {
                (wrapper as System.Windows.Forms.Panel).AutoScroll = false;
                (wrapper as System.Windows.Forms.Panel).AutoScrollMinSize = new System.Drawing.Size(0, 0);
            }

            //Set the parent window
            wrapper.Controls.Add(_parentPanel);
            using (new MemoryPressureReliever()) {

                //create the actual page
                if (_projectPropertiesEditorControl == null && _project != null && _project.Site != null) {
                    // The editor is requested once, and only after SetObjects has supplied a
                    // project with a site; later activations reuse it.
                    _projectPropertiesEditorControl = GetProjectPropertiesEditorControl();
                    _projectPropertiesEditorControl.Dock = DockStyle.Fill;
                }
                // When no editor exists, nothing is attached and the page stays inactive, so
                // SetObjects will not try to rebind.
                if (_projectPropertiesEditorControl != null) {
                    _isActive = true;

                    _parentPanel.Controls.Add(_projectPropertiesEditorControl);

                    // Values are bound only now that the editor is inside the panel.
                    UpdateObjects();
                }
            }
        }

        /// <summary>
        /// When the page is not dirty, S_OK is returned without calling the derived class;
        /// otherwise ApplyChanges' result goes straight back to the host, and clearing IsDirty is
        /// left to the derived class.
        /// </summary>
        public virtual int Apply() {
            if (IsDirty) {
                return ApplyChanges();
            } else {
                return VSConstants.S_OK;
            }
        }

        /// <summary>
        /// Drops the DTE and inter-page subscriptions and the panel; the editor control survives
        /// for the next Activate.
        /// </summary>
        public virtual void Deactivate() {
            //Debug or Build UnSubscription
            DebugStatusUnSubscription();
            if (_parentPanel != null) {
                // The editor control is taken out first so that disposing the panel leaves it
                // usable for the next activation.
                _parentPanel.Controls.Remove(_projectPropertiesEditorControl);
                _parentPanel.Dispose();
                _parentPanel = null;
            }
            InterPagePropertyChangeNotifier.PropertyChanged -= ExternalPagePropertyChanged;
            _isActive = false;
        }

        /// <summary>
        /// Only the first array element is filled; the title comes from Name and the size is fixed
        /// at 550 by 300.
        /// </summary>
        public virtual void GetPageInfo(PROPPAGEINFO[] arrInfo) {
            PROPPAGEINFO info;
            info = new PROPPAGEINFO();
            info.cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
            info.dwHelpContext = 0;
            info.pszDocString = "testDocString";
            info.pszHelpFile = "testHelpFileName";
            info.pszTitle = _pageName;
            info.SIZE.cx = 550;   // Set to size as it's displayed
            info.SIZE.cy = 300;
            // Set up the PROPPAGEINFO for this page
            arrInfo[0] = info; // Assign struct to output
        }

        public virtual void Help(string helpDir) {
            System.Windows.Forms.Help.ShowHelp(null, "AVR.properties");
        }

        public virtual int IsPageDirty() {
            // Follows the IPropertyPage convention: S_OK means dirty and S_FALSE means clean.
            return (IsDirty ? VSConstants.S_OK : VSConstants.S_FALSE);
        }

        /// <summary>
        /// Needs the panel that Activate created. For example, left 10, top 20, right 560 and
        /// bottom 320 place it at (10, 20) with a size of 550 by 300.
        /// </summary>
        public virtual void Move(RECT[] arrRect) {
            using (new MemoryPressureReliever()) {

                RECT r = arrRect[0];

                _parentPanel.Location = new System.Drawing.Point(r.left, r.top);
                _parentPanel.Size = new System.Drawing.Size(r.right - r.left, r.bottom - r.top);
            }
        }

        /// <summary>
        /// Accepts either configuration objects or node properties, judged by the first element
        /// only; the project is taken from the selection only if none is set yet.
        /// </summary>
        public virtual void SetObjects(uint count, object[] punk) {
            if (count > 0) {
                if (punk[0] is ProjectConfig) {
                    System.Collections.ArrayList objs = new System.Collections.ArrayList();
                    for (int i = 0; i < count; i++) {
                        ProjectConfig config = (ProjectConfig)punk[i];
                        if (_project == null) {
                            _project = config.ProjectMgr;
                        }
                        objs.Add(config);
                    }
                    _projectConfigs = (ProjectConfig[])objs.ToArray(typeof(ProjectConfig));
                } else if (punk[0] is NodeProperties) {
                    if (_project == null) {
                        _project = ((NodeProperties)punk[0]).Node.ProjectMgr;
                    }
                    System.Collections.Generic.Dictionary<string, ProjectConfig> objs = new System.Collections.Generic.Dictionary<string, ProjectConfig>();
                    for (int i = 0; i < count; i++) {
                        IVsCfgProvider provider;
                        ErrorHandler.ThrowOnFailure(((NodeProperties)punk[i]).Node.ProjectMgr.GetCfgProvider(out provider));
                        uint[] cnt = new uint[1];
                        // The first GetCfgs call passes zero to learn the count only; the second
                        // call fetches that many.
                        ErrorHandler.ThrowOnFailure(provider.GetCfgs(0, null, cnt, null));
                        if (cnt[0] > 0) {
                            ProjectConfig[] cfgs = new ProjectConfig[cnt[0]];
                            uint[] fetched = new uint[1];
                            ErrorHandler.ThrowOnFailure(provider.GetCfgs(cnt[0], cfgs, fetched, null));
                            foreach (ProjectConfig cfg in cfgs) {
                                if (!objs.ContainsKey(cfg.ConfigName)) {
                                    objs.Add(cfg.ConfigName, cfg);
                                }
                            }
                        }
                    }
                    // When no configurations are found, the previous _projectConfigs stays in
                    // place.
                    if (objs.Count > 0) {
                        // An array already present is reused only when it has the same size as
                        // the new set.
                        if (_projectConfigs == null || _projectConfigs.Length != objs.Count) {
                            _projectConfigs = new ProjectConfig[objs.Keys.Count];
                        }
                        objs.Values.CopyTo(_projectConfigs, 0);
                    }
                }
            } else {
                // An empty selection clears the project but keeps the last configurations, so
                // UpdateObjects will skip binding.
                _project = null;
            }

            //If the page is active then update the objects
            if (_isActive && _project != null) {
                UpdateObjects();
            }
        }

        public virtual void SetPageSite(IPropertyPageSite theSite) {
            _propertyPageSite = theSite;
        }

        /// <summary>
        /// Shows the panel on every call, whatever cmd is.
        /// </summary>
        public virtual void Show(uint cmd) {
            using (new MemoryPressureReliever()) {

                _parentPanel.Visible = true;
                _parentPanel.Show();
            }
        }

        public virtual int TranslateAccelerator(MSG[] arrMsg)
        {
            MSG message = arrMsg[0];
            // Only keyboard and mouse messages are passed on to dialog navigation; for all others,
            // 1 (S_FALSE) tells the host to handle the message itself.
            if ((message.message < NativeMethods.WM_KEYFIRST || message.message > NativeMethods.WM_KEYLAST) && (message.message < NativeMethods.WM_MOUSEFIRST || message.message > NativeMethods.WM_MOUSELAST))
            {
                return 1;
            }
            // IsDialogMessageA handles Tab and arrow navigation inside the panel; 0 (S_OK) reports
            // that the message was handled.
            if (!NativeMethods.IsDialogMessageA(_parentPanel.Handle, ref message))
            {
                return 1;
            }
            return 0;
        }
        #endregion
        #region helper methods

        /// <summary>
        /// This is the page's own array, so changes a caller makes to its elements are seen by the
        /// page.
        /// </summary>
        protected ProjectConfig[] GetProjectConfigurations() {
            return _projectConfigs;
        }

        /// <summary>
        /// Does nothing until both configurations and a project are known. The page's IUnknown is
        /// taken and written into a CoTaskMem block; the finally block frees the block and releases
        /// the reference even when BindProperties throws.
        /// </summary>
        protected void UpdateObjects() {
            if (_projectConfigs != null && _project != null) {
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
                IntPtr objPtr = Marshal.GetIUnknownForObject(this);
                IntPtr ppunk = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));

                try {
                    Marshal.WriteIntPtr(ppunk, objPtr);
                    BindProperties();
                } finally {
                    if (ppunk != IntPtr.Zero) {
                        Marshal.FreeCoTaskMem(ppunk);
                    }
                    if (objPtr != IntPtr.Zero) {
                        Marshal.Release(objPtr);
                    }
                }
            }
        }
        protected void GetDTEInstance() {
            // Asked again on each subscription, so the latest shell DTE is used.
            _dte = ShellServices.DTE();
        }

        /// <summary>
        /// Remove-then-add keeps NotifyPropertyVisibilityStatus attached once; the current state is
        /// checked before subscribing, so a build or debug session already running disables the
        /// page. Failures are reported to the status service with code 12000 and are not rethrown.
        /// </summary>
        protected void InitializeDebugSubscription() {
            try {
                GetDTEInstance();
                if (_dte != null) {
                    this.OnBuildOrDebugStatusChanged -= new BuildOrDebugStatusChanged(NotifyPropertyVisibilityStatus);
                    this.OnBuildOrDebugStatusChanged += new BuildOrDebugStatusChanged(NotifyPropertyVisibilityStatus);
                    CheckForDisablingOnInitialize();
                    SubscribeToDTEDebugEvents();
                }
            } catch (Exception ex) {
                ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(12000, StatusSeverity.Error, "Error while subscribing to Build/Debug Events", ex.InnerException));
            }
        }
        /// <summary>
        /// Either a debugged process or a running solution build raises Disable; both only set the
        /// same flag.
        /// </summary>
        private void CheckForDisablingOnInitialize() {
            if (_dte != null) {
                var debuggedProcesses = _dte.Debugger.DebuggedProcesses;
                if (debuggedProcesses != null && debuggedProcesses.Count > 0) {
                    RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Disable);
                }
                if (_dte.Solution.SolutionBuild != null && _dte.Solution.SolutionBuild.BuildState == vsBuildState.vsBuildStateInProgress) {
                    RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Disable);
                }
            }
        }
        /// <summary>
        /// Always uses DebugOrBuild as the initiator, so only _bBuildorDebugInProgress changes
        /// through this path.
        /// </summary>
        private void RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus visibilityStatus) {
            if (OnBuildOrDebugStatusChanged != null) {
                OnBuildOrDebugStatusChanged(visibilityStatus, InitiatorCode.DebugOrBuild);
            }
        }
        /// <summary>
        /// Disposes managed resources and skips finalization for this object.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _isDisposed makes repeated calls do nothing; with disposing false, only the flag is set.
        /// </summary>
        private void Dispose(bool disposing) {
            if (!_isDisposed) {
                lock (_syncLock) {
                    if (disposing) {
                        InterPagePropertyChangeNotifier.PropertyChanged -= ExternalPagePropertyChanged;
                        DebugStatusUnSubscription();
                        if (_parentPanel != null) {
                            _parentPanel.Dispose();
                        }
                        if (_projectPropertiesEditorControl != null) {
                            _projectPropertiesEditorControl.Dispose();
                        }
                    }
                    _isDisposed = true;
                }
            }
        }

        #endregion
        #region property helpers
        protected string GetProjectProperty(string propertyId) {
            // Gives null when no project is set.
            return this.ProjectMgr?.GetProjectProperty(propertyId);
        }
        /// <summary>
        /// Needs a project. It makes sure a current configuration exists before reevaluating and
        /// always resets it afterwards; it returns the text as written in the project, so
        /// "$(SolutionDir)out" comes back unexpanded, and an empty string when the property is
        /// absent.
        /// </summary>
        protected string GetUnevalueatedProjectProperty(string propertyId) {
            try {
                if (this.ProjectMgr.CurrentConfig == null)
                    this.ProjectMgr.SetCurrentConfiguration();
                this.ProjectMgr.BuildProject.ReevaluateIfNecessary();
                var projectProperty = this.ProjectMgr.BuildProject.GetProperty(propertyId);
                return (projectProperty == null)? string.Empty : projectProperty.UnevaluatedValue;
            } finally {
                this.ProjectMgr.SetCurrentConfiguration();
            }
        }

        protected void SetProjectProperty(string propertyId, object propertyValue) {
            // Without a project the call does nothing. Strings and null go through
            // SetProjectProperty, other objects through SetProjectObject, and the page is marked
            // dirty so the host enables Apply.
            if (this.ProjectMgr == null) { return; }
            if (propertyValue == null || propertyValue is string) {
                this.ProjectMgr.SetProjectProperty(propertyId, propertyValue as string);
            } else {
                this.ProjectMgr.SetProjectObject(propertyId, propertyValue);
            }
            this.IsDirty = true;
        }

        private void ExternalPagePropertyChanged(object sender, EventArgs e) {
            // Notifications are ignored until SetObjects has provided configurations.
            if (_projectConfigs == null) {
                return;
            }
            ExternalPagePropertyChanged();
        }
        /// <summary>
        /// Every page that is subscribed at the moment receives this, including the raising page
        /// itself.
        /// </summary>
        protected virtual void NotifyOtherPages() {
            InterPagePropertyChangeNotifier.RaisePropertyChanged();
        }
        /// <summary>
        /// The default does nothing; derived pages override it to reload values changed elsewhere.
        /// </summary>
        protected virtual void ExternalPagePropertyChanged() {
        }
        #endregion

        #region NotifyDebugStatusChanging
        /// <summary>
        /// Stores the new state in one of the two flags, chosen by the initiator, then reapplies
        /// the combined enabled state.
        /// </summary>
        protected virtual void NotifyPropertyVisibilityStatus(PropertyVisibilityStatus visibilityStatus, InitiatorCode initiatorCode) {
            if (initiatorCode == InitiatorCode.DebugOrBuild) {
                ChangeControlStatus(visibilityStatus, ref _bBuildorDebugInProgress);
            } else {
                ChangeControlStatus(visibilityStatus, ref _bIsExternalMakeFileSelected);
            }
            FinalizeControlStatus();
        }

        /// <summary>
        /// When either flag is set, the editor is disabled and, if it implements
        /// IProjectPropertiesStatus, its status control is enabled; otherwise the reverse. After a
        /// finished build the editor stays disabled if the external-makefile flag is still true.
        /// </summary>
        private void FinalizeControlStatus() {
            if (_projectPropertiesEditorControl != null) {
                IProjectPropertiesStatus iProjPropStatusControl = _projectPropertiesEditorControl as IProjectPropertiesStatus;
                if (_bBuildorDebugInProgress || _bIsExternalMakeFileSelected) {
                    SetProjectPropertiesEditorEnabledStatusOnDebugOrBuild(false);
                    if (iProjPropStatusControl != null) {
                        iProjPropStatusControl.EnableStatusControl(true);
                    }
                } else {
                    SetProjectPropertiesEditorEnabledStatusOnDebugOrBuild(true);
                    if (iProjPropStatusControl != null) {
                        iProjPropStatusControl.EnableStatusControl(false);
                    }
                }
            }
        }

        /// <summary>
        /// Statuses other than Disable and Enable leave the flag as it was.
        /// </summary>
        private void ChangeControlStatus(PropertyVisibilityStatus visibilityStatus, ref bool controlStatus) {
            if (visibilityStatus == PropertyVisibilityStatus.Disable) {
                controlStatus = true;
            } else if (visibilityStatus == PropertyVisibilityStatus.Enable) {
                controlStatus = false;
            }
        }
        #endregion
        #region DTE Events
        /// <summary>
        /// These DTE handlers map the start of a debugger run or a build to Disable, and a return
        /// to design mode or a finished build to Enable.
        /// </summary>
        private void OnDebuggerEnterRunMode(dbgEventReason _Reason)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Disable);
        }
        private void OnDebuggerEnterDesignMode(dbgEventReason _Reason)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Enable);
        }
        private void OnBuildBegin(vsBuildScope _Scope, vsBuildAction _Action)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Disable);
        }
        private void OnBuildDone(vsBuildScope _Scope, vsBuildAction _Action)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Enable);
        }
        private void OnDebuggerRunModeChanged(dbgEventReason _Reason)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Disable);
        }
        private void OnDebuggerDesignModeChanged(dbgEventReason _Reason)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Enable);
        }
        private void OnBuildStarted(vsBuildScope _Scope, vsBuildAction _Action)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Disable);
        }
        private void OnBuildFinished(vsBuildScope _Scope, vsBuildAction _Action)
        {
            RaiseBuildorDebugStatusEvent(PropertyVisibilityStatus.Enable);
        }
        #endregion
    }
}
