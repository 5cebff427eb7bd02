using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.ComponentModel.Design;
using System.Diagnostics;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using Teltarex.EventsService;
using ObvaFen.Services;

namespace Teltarex.AvrStudioInfoService
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    ///
    /// Visual Studio looks at the attributes on a package and gains some information about the
    /// service without loading the package. This allows the shell to load the package only when
    /// it is needed.
    ///
    /// The ProvideService attribute registers the service with Visual Studio and
    /// declares the type of the service that is provided by the package.
    /// The attribute is of the form
    ///
    ///    [ProvideService(typeof(X), RegisterService = true)]
    ///
    /// where, X is the type of the service being provided by the package.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideService(typeof(SStudioInfoService))]
    [ProvideService(typeof(SDeviceSupportService))]
    [ProvideService(typeof(SStudioEventsService))]
    [ProvideService(typeof(SToolchainService))]
    [ProvideService(typeof(SStatusReportService))]
    [ProvideService(typeof(SDialogService))]
    [ProvideService(typeof(STraceService))]
    [ProvideService(typeof(SResourcesService))]
    [ProvideService(typeof(STargetService))]

    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideAutomationObject(AutomationConfigurationCreator.AutomationName)]
    [ProvideOptionPage(typeof(VsIde.AvrStudio.ToolchainProvider.Flavours.FlavoursConfigurationOptionPage), "Toolchain", "Package Configuration", 0, 0, true,
        new string[] { "Toolchain", "Flavor", "Flavour" })]
    [ProvideOptionPage(typeof(Common.StatusService.StatusServiceOptionPage), "Status Management", "General", 0, 0, true)]
    [ProvideOptionPage(typeof(ProjectMiscOptionPage), "Projects", "Miscellaneous", 113, 0, true)]
    [ProvideProfile(typeof(Common.StatusService.StatusServiceOptionPage), "StatusManagement", "StatusReportService", 0, 1000, false,
        AlternateParent = "AutomationProperties", DescriptionResourceID = 1001)]
    [Guid(GuidList.guidstudioServicesImplPkgString)]
    public sealed class StudioServiceProvider : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Registers a creator callback for every service declared by a ProvideService attribute.
        /// </summary>
        public StudioServiceProvider()
        {
            // Every service listed in a ProvideService attribute gets the same lazy creator, so
            // adding a service needs both the attribute and a case in ServiceFactory.
            IServiceContainer container = this;
            foreach (object attr in GetType().GetCustomAttributes(typeof(ProvideServiceAttribute), false))
            {
                ProvideServiceAttribute serviceAttribute = (attr as ProvideServiceAttribute);
                Type serviceType = serviceAttribute.Service;
                // The final true promotes the service to the shell, so other packages can resolve
                // it through the global provider.
                container.AddService(serviceType, ResolveService, true);

            }
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", ToString()));
        }

        // Set in Initialize; it stays null until the package is sited, and DialogService receives
        // that value if it is created earlier.
        internal static System.IServiceProvider Instance { get; private set; }

        #region IServices Members

        // Answers only requests made to this package's own container; other containers and a null
        // type get null.
        private object ResolveService(IServiceContainer container, Type type)
        {
            if ((object)container != this || type == null)
                return null;

            // Called once per service type; the container keeps the returned object for later
            // requests.
            return ServiceFactory.Resolve(type);
        }
        #endregion

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));
            base.Initialize();

            if (this != null)
            {
                // The static provider is set only after base.Initialize has sited the package.
                Instance = this;
            }

            // Fetching these pages creates them early, which makes their static instances and
            // stored settings available before the user opens the options dialog.
            GetDialogPage<Common.StatusService.StatusServiceOptionPage>();
            GetDialogPage<ProjectMiscOptionPage>();
        }
        #endregion

        #region Options Pages
        internal T GetDialogPage<T>() where T : DialogPage
        {
            return GetDialogPage(typeof(T)) as T;
        }
        #endregion

        #region Automation stuff
        // The shell uses this name-based lookup when automation asks for the object registered
        // through ProvideAutomationObject.
        protected override object GetAutomationObject(string name)
        {
            if (name == AutomationConfigurationCreator.AutomationName)
            {
                // A new creator is returned on every request; it holds no state.
                return new AutomationConfigurationCreator();
            }
            return base.GetAutomationObject(name);
        }
        #endregion
    }
    #region Automation classes
    [System.Runtime.InteropServices.ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AutomationConfigurationCreator
    {
        /// <summary>
        /// Used both by the ProvideAutomationObject attribute and by the lookup in
        /// GetAutomationObject, so the two always match.
        /// </summary>
        public const string AutomationName = "AVRToolchainProvider.AutomationInstance";

        public AutomationConfiguration Create()
        {
            return new AutomationConfiguration();
        }
    }
    #endregion
}
