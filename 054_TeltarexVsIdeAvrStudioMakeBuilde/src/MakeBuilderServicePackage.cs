namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    using System;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    
    using global::ObvaFen.Services;
    
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell. This package uses
    /// the helper classes defined inside the Managed Package Framework (MPF) to do it: it derives from
    /// the Package class that provides the implementation of the IVsPackage interface and uses the
    /// registration attributes defined in the framework to register itself and its components with the shell.
    ///
    /// This package also exports a service (i.e. SMakeFileBuilderService) to be consumed by companion packages
    /// that need access to the underlying build infrastructure.
    /// </remarks>
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // The [Guid] attribute sets the unmanaged GUID for the package.
    // It is required so that the class is really exposed as a COM object to VS.
    // You can run "guidgen.exe" to generate new GUIDs.
    [Guid("eb598f76-1980-4853-9330-6e5f32d72a28")]
	// This attribute registers the make file builder service implemented in this package.
	[ProvideService(typeof(SMakeFileBuilderService))]
    //
	[ProvideOptionPage(typeof(MakeFileBuilderOptions), "Builder", "GNU make", 113, 114, true, new string[] { "Parallel", "Make", "ShellUtils", "GNU make" })]
    [ProvideAutoLoad("{ADFC4E65-0397-11D1-9F4E-00A0C911004F}")]
    public sealed class MakeBuilderServicePackage : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method, you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created
        /// but not sited yet inside Visual Studio environment.
        /// The place to do all the other initialization is the Initialize method.
        /// </summary>
        public MakeBuilderServicePackage()
        {
            // The package is not sited yet, so only work that needs no shell service belongs here.
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        #region Package Members
        /// <summary>
        /// Initialization of the package. This method is called right after the package is sited,
        /// and before its registered command handlers are invoked.
        /// The make file builder service is registered in this method.
        /// </summary>
        protected override void Initialize()
        {
            // Passing true to AddService promotes the service, so other packages can obtain it
            // through the shell; the callback defers creating it until first request.
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));

            // Siting and base setup must finish before the service is added, since the callback
            // later relies on GetDialogPage.
            base.Initialize();

            // Proffer the make file builder service
            ((IServiceContainer)this).AddService(typeof(SMakeFileBuilderService), this.CreateService, true);
        }

        /// <summary>
        /// Creates the services provided by this package.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // The service is proffered only on this package's own container, so a call from any
            // other container yields no service rather than one bound to foreign state.
            if (container != this)
            {
                Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
                return null;
            }

            // Only SMakeFileBuilderService is registered, so any other type reaching this callback
            // gets null.
            if (typeof(SMakeFileBuilderService) == serviceType)
            {
                // The options page is fetched here so the service shares the settings the user
                // edits on the GNU make page; if the page is not a MakeFileBuilderOptions the cast
                // yields null and that null is passed on.
                return new MakeFileBuilderServiceImpl(GetDialogPage(typeof(MakeFileBuilderOptions)) as MakeFileBuilderOptions);
            }

            Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
            return null;
        }
        #endregion
    }
}
