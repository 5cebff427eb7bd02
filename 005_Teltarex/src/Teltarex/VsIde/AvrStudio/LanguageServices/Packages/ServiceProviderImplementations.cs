using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages
{
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the 
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell. These attributes tell the pkgdef creation
	/// utility what data to put into .pkgdef file.
	/// </para>
	/// <para>
	/// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
	/// </para>
	/// </remarks>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]	// VSConstants.UICONTEXT_NoSolution
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // Declares the service, when requested, will return object of type SAvrTaskProvider
    // at which point the CreateService call back function is invoked
    [ProvideService(typeof(SAvrTaskProvider))]
    [ProvideService(typeof(IVsTaskListEvents))]
    [ProvideOptionPage(typeof(ServiceProvidersOptionPage), "Tools", "Analysis", 0, 0, true)]
	[Guid(GuidList.guidServiceProviderImplementationsPkgString)]
	public sealed class ServiceProviderImplementations : Package 
	{
        /// <summary>
        /// Services are offered from the constructor so they are registered before the shell asks
        /// for them.
        /// </summary>
        public ServiceProviderImplementations()
		{
			Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
            this.NotifyAvailableServices();
		}

        private void NotifyAvailableServices()
        {
            (this as IServiceContainer).AddService(typeof(SAvrTaskProvider), CreateService, true);
        }

	    /// <summary>
	    /// Callback for the promoted SAvrTaskProvider service. It returns the provider built in
	    /// Initialize, so a request made before Initialize runs gets null.
	    /// </summary>
	    private object CreateService(IServiceContainer container, Type serviceType)
	    {
            // Only answers requests coming through this package's own container.
            if (container != this)
            {
                Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
                return null;
            }
            if (typeof(SAvrTaskProvider) == serviceType)
            {
                return this.taskProvider;
            }
            return null;
	    }

	    #region Package Members

		/// <summary>
		/// Services are registered before base.Initialize so the task provider exists once the
		/// package is sited.
		/// </summary>
		protected override void Initialize()
		{
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            RegisterAllServices();
            base.Initialize();
		}

        private void RegisterAllServices()
        {
            // The option page is read once here, so a change to RunNativeFileAnalysis only applies
            // after a restart.
            var options = this.GetDialogPage(typeof(ServiceProvidersOptionPage)) as ServiceProvidersOptionPage;
            ServiceRegisterManager.RegisterTaskProvider(this, ref taskProvider, options);
        }

        private AvrTaskProvider taskProvider;
		#endregion
	}

    /// <summary>
    /// Option page under Tools &gt; Analysis; its value is only read during package initialization.
    /// </summary>
    public class ServiceProvidersOptionPage : DialogPage
    {
        private bool runNativeFileAnalysis;
        [System.ComponentModel.Category("Background file analysis"),
         DisplayName("Run background analysis"),
         Description("Run the built in file analysis in the background. This populates some views, like the task list. Restart Studio for change to take effect.")]
        public bool RunNativeFileAnalysis
        {
            get
            {
                return runNativeFileAnalysis;
            }
            set
            {
                this.runNativeFileAnalysis = value;
            }
        }
        public ServiceProvidersOptionPage()
        {
        }
    }
}
