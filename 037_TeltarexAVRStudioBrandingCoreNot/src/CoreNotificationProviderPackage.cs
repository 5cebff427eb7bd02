namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider
{
    using Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent;
    using Microsoft.VisualStudio.Shell;
    using System;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using ObvaFen.Services;
    using Teltarex.AVRStudio.Branding.CoreNotificationProvider.Utils;
    using Teltarex.VsIde.AvrStudio.Utils;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    /// <para>
    /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </para>
    /// </remarks>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideAutoLoadAttribute(Microsoft.VisualStudio.Shell.Interop.UIContextGuids80.NoSolution)]

    [ProvideService(typeof(SStudioCoreComponentNotificationProvider))]
    [Guid(GuidList.guidCoreNotificationProviderPkgString)]
    public sealed class CoreNotificationProviderPackage : Package
    {
        /// <summary>
        /// Created in Initialize and returned as the service instance.
        /// </summary>
        private INotificationProvider _studioCoreComponentNotificationProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreNotificationProviderPackage"/> class.
        /// </summary>
        public CoreNotificationProviderPackage()
        {
            // Inside this method you can place any initialization code that does not require
            // any Visual Studio service because at this point the package object is created but
            // not sited yet inside Visual Studio environment. The place to do all the other
            // initialization is the Initialize method.
        }

        /// <summary>
        /// Autoloaded with no solution open, so the update check runs when the IDE starts.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            ((IServiceContainer)this).AddService(typeof(SStudioCoreComponentNotificationProvider), CreateService, true);

            _studioCoreComponentNotificationProvider = CreateStudioCoreComponentNotificationProvider();
         }

        private object CreateService(IServiceContainer container, Type servicetype)
        {
            //The service MUST be implemted in this package
            if (container != this)
            {
                return null;
            }

            if (typeof(SStudioCoreComponentNotificationProvider) == servicetype)
            {
                if (_studioCoreComponentNotificationProvider == null)
                {
                    _studioCoreComponentNotificationProvider = CreateStudioCoreComponentNotificationProvider();
                }

                return _studioCoreComponentNotificationProvider;
            }

            return null;
        }

        private INotificationProvider CreateStudioCoreComponentNotificationProvider()
        {
            var webData = new WebDataReader();
            var version = ATServiceProvider.StudioInfoService.ProductVersion;
            return new StudioCoreComponentNotificationProvider(webData, version, GetNotificationManager());
        }

        private INotificationManager GetNotificationManager() 
        {
            return ATServiceProvider.NotificationService.GetNotificationManager();
        }
    }
}
