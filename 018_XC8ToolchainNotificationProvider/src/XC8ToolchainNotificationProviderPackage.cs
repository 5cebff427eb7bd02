/*
 * Visual Studio package that registers the notification provider as a service and creates a
 * provider during initialization. The provider gets the key of the newest installed toolchain
 * entry from the locator as its current version and the manager from the notification service. The
 * service callback returns the provider held in the field and creates one only if the field is
 * still null, so a consumer gets the same instance the package made.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell;
using Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator;
using XC8ToolchainNotificationProvider.RSSFeed;

namespace XC8ToolchainNotificationProvider
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [ProvideService(typeof(SXC8ToolchainNotificationProvider))]
    [Guid(GuidList.guidXC8NotificationProviderPkgString)]
    public sealed class XC8ToolchainNotificationProviderPackage : Package
    {
        private XC8PackageLocator _packageLocator = new XC8PackageLocator();
        private INotificationProvider _XC8ToolchainNotificationProvider;

        public XC8ToolchainNotificationProviderPackage()
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Register notification provider as a service 
            // so that it can be consumed by other packages
            ((IServiceContainer)this).AddService(typeof(SXC8ToolchainNotificationProvider), new ServiceCreatorCallback(CreateService), true);

            _XC8ToolchainNotificationProvider = CreateXC8CompilerNotificationProvider();
        }

        private object CreateService(IServiceContainer container, Type servicetype)
        {
            object service = null;

            // Any other container or service type gets null, meaning the service is not provided.
            if (container == this
                 && typeof(SXC8ToolchainNotificationProvider) == servicetype)
            {
                if (_XC8ToolchainNotificationProvider == null)
                {
                    _XC8ToolchainNotificationProvider = CreateXC8CompilerNotificationProvider();
                }
                service = _XC8ToolchainNotificationProvider;
            }

            return service;
        }

        private INotificationProvider CreateXC8CompilerNotificationProvider()
        {
            // Building the provider immediately starts its background feed check.
            return new XC8ToolchainNotificationProvider(new RSSRetriever(), _packageLocator.GetLatestInstalledXC8Toolchain().Key, GetNotificationManager());
        }

        private INotificationManager GetNotificationManager()
        {
            INotificationManager manager = null;
            INotificationService ns = ATServiceProvider.NotificationService;
            if (ns != null)
            {
                manager = ns.GetNotificationManager();
            }

            // Returns null when the notification service is unavailable, and the provider is still
            // constructed with that null manager.
            return manager;
        }
    }
}
