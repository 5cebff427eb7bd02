/*
 * Visual Studio package that offers the pack service to the IDE. Initialize registers a creator
 * callback instead of an object, so nothing pack-related is built until the first request for
 * SPackService. CreateService then builds, through InitializePackService, a single PackService
 * that holds a device manager, a repository manager and a component finder, each fed by
 * PackServiceFactory.Instance. Later requests get that same instance from _packService.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid("8f916c42-6271-4756-99f1-e35b13262951")]
    [ProvideService(typeof(SPackService))]
    [ProvideAutoLoad("{ADFC4E65-0397-11D1-9F4E-00A0C911004F}")]
    public sealed class PackManagerServicePackage : Package
    {
        #region Private fields
        /// <summary>
        /// Null until the first service request; after that it holds the PackService returned to
        /// every caller.
        /// </summary>
        private IPackService _packService = null;
        #endregion
        #region Constructor
        public PackManagerServicePackage()
        {
        }
        #endregion

        protected override void Initialize()
        {
            // Base initialization runs first. SPackService is then registered with a creator
            // callback, and the final true promotes it so it can be reached outside this package.
            base.Initialize();
            ((IServiceContainer)this).AddService(typeof(SPackService), new ServiceCreatorCallback(CreateService), true);
        }


        //--------------------------------------instantiate service-------------------------------------------------------
        /// <summary>
        /// This method can be used to create / fetch the instance of your service.
        /// This method will be automatically gets called on the first request for your service. 
        /// </summary>
        /// <param name="container">Service container</param>
        /// <param name="serviceType">Service type</param>
        /// <returns>Instance of the service implementer object</returns>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            object svc = null;
            // A request from any other container, or for any type other than SPackService, gets
            // null after a trace message.
            if ((IServiceContainer)this != container)
            {
                Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
            }
            else if (typeof(SPackService) == serviceType)
            {
                // A single instance of the pack service is shared.
                InitializePackService();
                svc = _packService;
            }
            else
            {
                Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
            }
            return svc;
        }

        private void InitializePackService()
        {
            if (_packService == null)
            {
                // Any factory call here can throw PackException, which leaves _packService null,
                // so the next request tries again.
                DeviceManager.DeviceManager deviceManager = new DeviceManager.DeviceManager(PackServiceFactory.Instance.PackDeviceProvider);
                PackRepoManager.PackRepoManager repomanager = new PackRepoManager.PackRepoManager(PackServiceFactory.Instance.PackRepoProvider);
                _packService = new PackService(deviceManager, repomanager, new PackComponentInfoFinder());
            }
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
