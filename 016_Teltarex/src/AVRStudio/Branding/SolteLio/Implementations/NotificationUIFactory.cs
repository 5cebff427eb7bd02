/*
 * Registers a WPF UI factory with the Visual Studio shell so the shell can create the notification
 * badge view by GUID and element ID. Register builds the factory, gets the shell's factory
 * registry service and registers the factory under GuidList.guidUIFactory. GetFactoryElements then
 * maps element ID 100, under that same GUID, to the NotificationBadge view type.
 */
using System;
using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.AVRStudio.Branding.SolteLio.Implementations
{
    public class NotificationUIFactory : WpfUIFactory
    {
        public class UIElementIDs
        {
            public const int NotificationBadge = 100;
        }
        private NotificationUIFactory(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public static void Register(IServiceProvider serviceProvider)
        {
            // With a null provider nothing is registered and no error is raised.
            if (serviceProvider != null)
            {
                IVsUIFactory factory = new NotificationUIFactory(serviceProvider);
                var registerUIFactories =
                    (IVsRegisterUIFactories) serviceProvider.GetService(typeof(SVsUIFactory));
                Guid guidUIFactory = GuidList.guidUIFactory;
                registerUIFactories.RegisterUIFactory(ref guidUIFactory, factory);
            }
        }

        protected override WpfUIFactoryElement[] GetFactoryElements()
        {
            return new[]
            {
                new WpfUIFactoryElement(GuidList.guidUIFactory, (uint)UIElementIDs.NotificationBadge , typeof(View.NotificationBadge)),
            };
        }

    }
}
