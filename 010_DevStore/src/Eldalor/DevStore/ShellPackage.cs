/*
 * Loads as a Visual Studio package, connects it to the Clide host and development environment, and
 * offers an extension gallery update notification provider as a service. Once the environment
 * reports it is initialized, a background task looks up that service and asks it to update
 * notifications. The provider is built lazily by a service callback and cached in a field, so each
 * request to this package gets the same instance.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.Sdk;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Eldalor.DevStore.Client;
using Eldalor.DevStore.Client.Notifications;
using Eldalor.DevStore.Client.ToolsOption;
using Clide;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Eldalor.DevStore
{
    [Guid("a288cb22-2628-41ae-919e-e3415dc55383")]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [ProvideBindingPath]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShellPackage : Package
    {
        /// <summary>
        /// Static, so all package instances share one source; it records failures from the
        /// background update task.
        /// </summary>
        private static readonly ITraceSource tracer = Tracer.GetSourceFor<ShellPackage>();
        /// <summary>
        /// Stays null until the first matching service request, then holds the instance returned on
        /// every later request.
        /// </summary>
        private ExtensionGalleryUpdatesNotificationProvider notificationProvider;

        private IDevEnv DevEnv { get; set; }
        private IDialogWindowFactory DialogFactory { get; set; }
        private IUIThread UIThread { get; set; }
        private IDevStoreClient DevStoreClient { get; set; }
        private IOptionsManager OptionsManager { get; set; }

        private GallerySettings GallerySettings { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            // Runs before DevEnv.Get and before ResolveDependencies, which needs
            // DevEnv.ServiceLocator.
            Host.Initialize(this);

            // Same GUID as the package's Guid attribute.
            DevEnv = Clide.DevEnv.Get(new Guid("a288cb22-2628-41ae-919e-e3415dc55383"));
            DevEnv.ServiceLocator.ResolveDependencies(this);

            // Initialize all tracepoints
            TracerExtensibility.SetTracingLevel("*", SourceLevels.Warning);

            var serviceContainer = this as IServiceContainer;
            // The final true promotes the service to Visual Studio's global service provider; the
            // callback delays creation until first request.
            serviceContainer.AddService(typeof(SExtensionGalleryUpdatesNotificationProvider), CreateNotificationProviderService, true);

            DevEnv.Initialized += OnDevEnvInitialized;

        }

        void OnDevEnvInitialized(object sender, EventArgs e)
        {  
            // Runs off the event's thread, so any exception is caught and traced instead of being
            // left unobserved in the task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var updateNotificationProvider = this.GetService<SExtensionGalleryUpdatesNotificationProvider, IExtensionGalleryUpdatesNotificationProvider>();
                    updateNotificationProvider.UpdateNotifications();
                }
                catch(Exception ex)
                {
                    tracer.TraceError(ex);
                }
            });
        }

        object CreateNotificationProviderService(IServiceContainer container, Type serviceType)
        {
            // A request through another container, or for another service type, gets null rather
            // than the provider.
            if (container != this)
                return null;

            if (typeof(SExtensionGalleryUpdatesNotificationProvider) == serviceType)
            {
                if (notificationProvider == null)
                {
                    notificationProvider = new ExtensionGalleryUpdatesNotificationProvider(DevStoreClient, DevEnv);
                }

                return notificationProvider;
            }

            return null;
        }
    }
}
