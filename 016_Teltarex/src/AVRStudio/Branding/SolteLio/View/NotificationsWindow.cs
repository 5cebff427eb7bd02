/*
 * A tool window that hosts the notifications list, bound to a view model over the notification
 * service's manager.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using Teltarex.AVRStudio.Branding.SolteLio.ViewModel;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;

namespace Teltarex.AVRStudio.Branding.SolteLio.View
{
    [Guid(GuidList.guidNotificationsWindowString)]
    public class NotificationsWindow : ToolWindowPane
    {
        public NotificationsWindow()
            : base(null)
        {
            Caption = "Notifications";
            // The view model may be null; the control then has no DataContext.
            Content = new NotificationsWindowControl { DataContext = CreateViewModel() };
        }

        /// <summary>
        /// A view model over the notification service's manager; null while no manager is available.
        /// </summary>
        internal static NotificationsWindowControlViewModel CreateViewModel()
        {
            // Every call builds a new view model, so the window and the badge each get their own
            // over the same manager.
            var service = ATServiceProvider.GetService<SNotificationService, INotificationServicePrivate>();
            // The result of GetNotificationManagerAsync is used directly as the manager; a missing
            // service or a null result gives a null view model.
            var manager = service == null ? null : service.GetNotificationManagerAsync();
            return manager == null ? null : new NotificationsWindowControlViewModel(manager);
        }
    }
}
