namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using EnvDTE;
    using Teltarex.CProjectSystem;
    using Teltarex.CPPProjectSystem;
    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;

    /// <summary>
    ///  AvrGccPackage represents the implementation of the VSPackage package that enables Visual 
    /// Studio to build and compile AVR GCC projects.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideLoadKey("Standard", "1.0", "AVR Studio GCC Project", "Teltarex Corporation", 104)]
    [ProvideOptionPage(typeof(CustomEditorSettingsPage), "Environment", "Custom Settings", 13569, 32667, true)]
    [ProvideMenuResource(1000, 1)]

    /// <summary>
    /// Associate project file extensions with a project type.
    /// </summary>
    [ProvideProjectFactory(typeof(AvrGccFactory), "C", "Legacy AvrGCC Project Files (*.avrgccproj);*.avrgccproj;Legacy Solution Files (*.avrsln);*.avrsln", "avrgccproj", "avrsln", "ProjectTemplates", LanguageVsTemplate = "AVRGCC")]
    [ProvideProjectFactory(typeof(CProjectFactory), "C/C++", "C Project Files (*.cproj);*.cproj", "cproj", "cproj;avrgccproj", "ProjectTemplates", LanguageVsTemplate = "CandCPP", DisplayProjectTypeVsTemplate = "C/C++")]
    [ProvideProjectFactory(typeof(CPPProjectFactory), "C/C++", "C++ Project Files (*.cppproj);*.cppproj", "cppproj", "cppproj", "ProjectTemplates", LanguageVsTemplate = "CandCPP", DisplayProjectTypeVsTemplate = "C/C++")]

    [Guid("dce6c7e3-ee26-4d79-826b-08594b9ad897")]
    
    /// <summary>
    /// Registers the settings pages and automation objects of the package.
    /// </summary>
    [ProvideObject(typeof(AvrGccBaseToolchainSettingsPage))]
    [ProvideObject(typeof(Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage.AvrGccBuildSettingsPage))]
    [ProvideObject(typeof(Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage.AvrGccBuildEventsPage))]    
    [ProvideObject(typeof(Teltarex.VsIde.AvrStudio.Project.AvrDebugSettingsPage))]
    [ProvideObject(typeof(AvrDeviceSettingsPage))]
    [ProvideObject(typeof(Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage.AvrAdvancedSettingsPage))]
    [ProvideObject(typeof(Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage.ComponentSettingsPage))]
    [ProvideAutomationObject(AvrGccPackage.AutomationName)]
    [ProvideAutomationObject("AutomationSwitch")]
    [ProvideAutomationObject("Automation.AsfConfiguration")]
    [ProvideAutomationObject("ATServiceProvider")]
    public sealed class AvrGccPackage : ProjectPackageEx
    {
        #region Fields

        /// <summary>
        /// A reference to DTE object.
        /// </summary>
        private DTE dte;

        /// <summary>
        /// The editor save events, subscribed to when the package is initialized.
        /// </summary>
        private AvrEditorSaveEvents avrEditorSaveEvents = null;

        /// <summary>
        /// AvrGccPackages Service Name for AvrGccPackage used for Automation.
        /// </summary>
        public const string AutomationName = "AvrGcc.AutomationConfiguration";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of AvrGccPackage class. 
        /// </summary> 
        /// <remarks>
        /// The constructor must not have any dependency to the services offered by VsPackage, 
        /// because at this stage the site is not set yet. The construstor is not implemented, 
        /// it just traces the information of step.
        /// </remarks>
        public AvrGccPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,
                "Entering constructor for: {0}", this.ToString()));

        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialization of the package.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // The base class is initialized first, so the package is sited before factories are
            // registered and global services are queried.
            base.Initialize();

            // Setup Project Factory
            AvrGccFactory projectFactory = new AvrGccFactory(this);
            // Each factory registered here pairs with a ProvideProjectFactory attribute on this
            // class. Keep the two lists in step when adding or removing a project type.
            this.RegisterProjectFactory(projectFactory);

            CProjectFactory cProjFactory = new CProjectFactory(this);
            this.RegisterProjectFactory(cProjFactory);

            CPPProjectFactory cppProjFactory = new CPPProjectFactory(this);
            this.RegisterProjectFactory(cppProjFactory);

            // Subscribe to the document save events
            try
            {
                // If the DTE service is unavailable this returns null. Save events are then
                // skipped without any status report, and initialization carries on.
                this.dte = (DTE)Package.GetGlobalService(typeof(DTE));
                if (this.dte != null)
                {
                    // The save-events object is a shared instance. It is given this package's DTE
                    // before SubscribeSaveEvents is called.
                    avrEditorSaveEvents = AvrEditorSaveEvents.Instance;
                    avrEditorSaveEvents.Dte = this.dte;
                    avrEditorSaveEvents.SubscribeSaveEvents();
                }
            }
            catch (Exception exception)
            {
                // A failed subscription is reported but not rethrown. The solution listener and
                // dialog pages below are still set up.
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(
                        12000,
                        StatusSeverity.Error,
                        "Could not subscribe to document save events.",
                        exception));
            }
            
            SolutionListenerForProjectOpen solutionListenerForProjectOpen = new SolutionListenerForProjectOpen(this);

            // Dialog pages are created last. A failure there is reported inside
            // InitializeDialogPages and does not abort Initialize.
            this.InitializeDialogPages();
        }
        
        /// <summary>
        /// Gets the dialog page for the specified type. 
        /// GetDialogPage is too weakly typed for our purpose: 
        /// expects a Type while our intent is to obtain the dialog page for a specific type.
        /// </summary>
        /// <typeparam name="T">The type of the dialog page.</typeparam>
        /// <returns>The dialog page of the given type.</returns>
        internal T GetDialogPage<T>() where T : DialogPage
        {
            // A null from the base class passes through the cast as null. InitializeDialogPages
            // checks for that.
            return (T)base.GetDialogPage(typeof(T));
        }

        /// <summary>
        /// Returns the automation object with the given name.
        /// </summary>
        /// <param name="name">Name of the needed automation object.</param>
        /// <returns>The object defined by name</returns>
        protected override object GetAutomationObject(string name)
        {
            // Each case label must match a ProvideAutomationObject name on this class. Any other
            // name falls through to the base class.
            switch (name)
            {
                case AvrGccPackage.AutomationName:
                    // Every case returns a shared Instance, so repeated requests for a name yield
                    // the same object.
                    return AutomationConfiguration.Instance;

                case "AutomationSwitch":
                    return AutomationUISwitch.Instance;

                // Provides settings for ASF
                case "Automation.AsfConfiguration":
                    return AutomationAsfConfiguration.Instance;

                // Provides the service provider
                case "ATServiceProvider":
                    return AutomationATServiceProvider.Instance;

                default:
                    return base.GetAutomationObject(name);
            }
        }

        /// <summary>
        /// Creates the DialogPage instances.
        /// Page instances must be initialized via GetDialogPage before accessing their properties.
        /// </summary>
        private void InitializeDialogPages()
        {
            try
            {
                // The first GetDialogPage call creates the page. A null result is reported as an
                // error and nothing more is done.
                if (this.GetDialogPage<CustomEditorSettingsPage>() == null)
                {
                    ATServiceProvider.StatusService.ReportStatus(
                        new Status(
                            12000,
                            StatusSeverity.Error,
                            "Unable to initialize the CustomEditorSettings Page Configuration"));
                    return;
                }
            }
            catch (Exception exception)
            {
                // Exceptions are reported and swallowed so the package still finishes loading.
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(
                        12000,
                        StatusSeverity.Error,
                        "Unable to initialize the CustomEditorSettings Page Configuration",
                        exception));
            }
        }
        #endregion

        #region IVsPackage Members

        #region Event Handlers

        /// <summary>
        /// Event handler for build begin event.
        /// </summary>
        /// <param name="scope">The value of type vsBuildScope passed in by the event handler.</param>
        /// <param name="action">The value of type vsBuildAction passed in by the event handler.</param>
        private void OnSolutionBuildBegin(vsBuildScope scope, vsBuildAction action)
        {
            if (action != vsBuildAction.vsBuildActionBuild)
            {
            }
        }

        /// <summary>
        /// Event handler for build done event.
        /// </summary>
        /// <param name="scope">The value of type vsBuildScope passed in by the event handler.</param>
        /// <param name="action">The value of type vsBuildAction passed in by the event handler.</param>
        private void OnSolutionBuildDone(vsBuildScope scope, vsBuildAction action)
        {
            if (action != vsBuildAction.vsBuildActionBuild)
            {
            }
        }

        /// <summary>
        /// Callback for a menu item; it does nothing.
        /// </summary>
        /// <param name="sender">The menu item which the code represents.</param>
        /// <param name="e">Event Arguments.</param>
        private void MenuItemCallback(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Set an error with navigation information in an output window pane.
        /// </summary>
        /// <param name="buildMessage">Error message to write out.</param>
        /// <param name="buildPane">Interface to the Output window.</param>
        /// <param name="launchPad">Used to parse the message for a task item.</param>
        private void OutputTaskItemStringEx(string buildMessage, IVsOutputWindowPane buildPane, IVsLaunchPad launchPad)
        {
            // These one-element arrays are the out slots of the COM call.
            // ParseOutputStringForTaskItem fills element 0 of each.
            uint[] pnPriority = new uint[1];
            uint[] pnLineNum = new uint[1];
            string[] pbstrFilename = new string[1];
            string[] pbstrTaskItemText = new string[1];
            int[] pbShowMessageInOutputWindow = new int[1];

            launchPad.ParseOutputStringForTaskItem(
                buildMessage,
                pnPriority,
                pbstrFilename,
                pnLineNum,
                pbstrTaskItemText,
                pbShowMessageInOutputWindow);

            // A nonzero flag sends the message as a build task item with the parsed file, line and
            // priority, so it can be navigated. Otherwise it is written as plain text.
            if (pbShowMessageInOutputWindow[0] != 0)
            {
                buildPane.OutputTaskItemStringEx(
                    buildMessage,
                    (VSTASKPRIORITY)pnPriority[0],
                    VSTASKCATEGORY.CAT_BUILDCOMPILE,
                    null,
                    0,
                    pbstrFilename[0],
                    pnLineNum[0],
                    pbstrTaskItemText[0],
                    null);
            }
            else
            {
                buildPane.OutputString(buildMessage);
            }

            // Neither branch ends the message with a newline, so one is written after both.
            buildPane.OutputString("\n");
        }
        #endregion
        #endregion
    }
}
