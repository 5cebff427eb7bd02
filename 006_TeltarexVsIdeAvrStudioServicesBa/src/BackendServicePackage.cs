using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using OptionsPage = Teltarex.VsIde.AvrStudio.Services.BackendService.OptionsPage;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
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
    /// </summary>
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [PackageRegistration(UseManagedResourcesOnly = true)] // Let VS know we dont have a native package to load
    [Guid(GuidList.GuidBackendServicePkgString)]

    // Adds a node "Backend Agent" under the options extension node "Debugger"
    [ProvideOptionPage(typeof(BackendServiceOptions), "Debugger", "Backend Agent", 113, 114, true,
        new string[] { "atbackend", "Backend", "Host", "Port", "Timeout", "Communication", "agent" }
    )]

    [ProvideOptionPage(typeof(OptionsPage.GdbSettingsOptions), "Debugger", "GDB Settings", 0, 0, true,
    new string[] { "GDB", "Architecture" }
    )]

    // Support for our own service interface
    [ProvideService(typeof(SBackendService))]
    sealed public class BackendServicePackage : Package
    {
        #region class construction/destruction

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public BackendServicePackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this));

            // Need to add service creator callback for "SBackendService" service interface.
            var serviceContainer = this as IServiceContainer;
            // Registered with promote=true, so the service becomes visible beyond this package.
            // The callback returns backendService, which is null until Initialize runs.
            ServiceCreatorCallback callback = CreateService;
            serviceContainer.AddService(typeof(SBackendService), callback, true);
        }
        
        public BackendServiceOptions BackendServiceOptions
        {
            get
            {
                try
                {
                    return (BackendServiceOptions)GetDialogPage(typeof(BackendServiceOptions));
                }
                catch (Exception ) // instance will be null here
                {
                    return null;
                }
            }
        }

        public OptionsPage.GdbSettingsOptions GdbSettingsOptions
        {
            get
            {
                try
                {
                    return (OptionsPage.GdbSettingsOptions)GetDialogPage(typeof(OptionsPage.GdbSettingsOptions));
                }
                catch (Exception ) // instance will be null here
                {
                    return null;
                }
            }
        }
    
        public void RestartDefaultBackend()
        {
            if (backendService == null)
                return;

            // A null defaultBackend is ignored by RemoveBackend, so a restart also works after a
            // failed create.
            backendService.RemoveBackend(defaultBackend);
            CreateDefaultBackend();
        }

        public bool IsDefaultBackendOptionsChanged()
        {
            // Any missing piece counts as changed, so that a restart is attempted.
            if (backendService == null)
                return true;

            if (defaultBackend == null)
                return true;

            if (this.BackendServiceOptions == null)
                return true;

            if (this.BackendServiceOptions.StartLocalDebugger != defaultBackend.Options.IsLocalBackend)
                return true;

            if (this.BackendServiceOptions.StartLocalDebugger)
            {
                // Path is compared with GetBackendPath rather than the stored setting, so an empty
                // setting still matches the resolved default path.
                if (defaultBackend.Options.Path == GetBackendPath() &&
                    defaultBackend.Options.Port == this.BackendServiceOptions.TeltarexDebuggerPort)
                    return false;
            }
            else
            {
                if (defaultBackend.Options.Host == this.BackendServiceOptions.TeltarexBackendHostIp &&
                    defaultBackend.Options.Port == this.BackendServiceOptions.TeltarexDebuggerPort)
                    return false;
            }

            return true;
        }
     
        #endregion

        #region Package Members
        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this));
            base.Initialize();

            InitializeBackendService();
        }
        #endregion

        private static void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            ATServiceProvider.StatusService.WriteOutputWindow(e.Data, Resources.BackendOutputPane, StatusSeverity.Information);
        }

        private static string GetBackendDirFromShortcut()
        {
            return ShortcutFileReader.GetBackendFolder("atbackend - Shortcut.lnk");
        }

        #region service handling

        // Callback to create an instance of our background service.
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // Only requests from this package's own container are served.
            if (container != this)
            {
                Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
                return null;
            }

            if (typeof(SBackendService) == serviceType)
            {
                // for IBackendService
                return backendService;
            }

            Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
            return null;
        }

        // Called from Initialize. Initialize the backend service.
        void InitializeBackendService()
        {
            backendService = new BackendService();
            // The options page may be unavailable; the backend service then has no options, and
            // CreateDefaultBackend passes null options.
            if (this.BackendServiceOptions != null)
            {
                backendService.BackendServiceOptions = this.BackendServiceOptions;
                this.BackendServiceOptions.BackendServicePackage = this;
            }

            if (this.GdbSettingsOptions != null)
            {
                backendService.GdbSettingsOptions = this.GdbSettingsOptions;
            }

            CreateDefaultBackend();
        }

        // Create the default backend. This backend is auto shut down when VS exit.
        private void CreateDefaultBackend()
        {
            if (backendService == null)
                return;

            IBackendOptions options = null;

            if (this.BackendServiceOptions != null)
            {
                if (this.BackendServiceOptions.StartLocalDebugger)
                {
                    string backendPath = GetBackendPath();
                    options = new BackendOptionsLocal(backendPath, this.BackendServiceOptions.TeltarexDebuggerPort) { WorkingDirectory = System.IO.Path.GetDirectoryName(backendPath) };
                }
                else
                {
                    options = new BackendOptionsRemote(this.BackendServiceOptions.TeltarexBackendHostIp, this.BackendServiceOptions.TeltarexDebuggerPort);
                }
            }

            // null options make CreateBackend return null, so no default backend is made.
            defaultBackend = backendService.CreateBackend(options);

            if (defaultBackend != null)
            {
                defaultBackend.ErrorHandler += OnDataReceived;
                defaultBackend.OutputHandler += OnDataReceived;
                // The Start result is ignored; a failure leaves defaultBackend registered but not
                // running.
                defaultBackend.Start();
            }
        }

        private string GetBackendPath()
        {
            // Path order: the explicit setting, then the shortcut's folder, then the installation
            // directory.
            if (string.IsNullOrEmpty(this.BackendServiceOptions.TeltarexDebuggerPath))
            {
                var backendFolder = GetBackendDirFromShortcut();
                if (string.IsNullOrEmpty(backendFolder))
                {
                    // Joined with "\\" here but with Path.Combine above; both give the same result
                    // on Windows.
                    return Installation.GetDirectoryFor(Resources.BackendDirectory) + "\\" + Resources.BackendExecutable;
                }

                return System.IO.Path.Combine(backendFolder, Resources.BackendExecutable);
            }

            return this.BackendServiceOptions.TeltarexDebuggerPath;
        }
        #endregion

        IBackendService backendService;
        IBackend defaultBackend;
    }
}
