using System.Windows.Controls;

namespace Teltarex.AVRStudio.Branding.SolteLio.View
{
    /// <summary>
    /// The count of notifications, shown while there are any.
    /// </summary>
    public partial class NotificationBadge : UserControl
    {
        public NotificationBadge()
        {
            InitializeComponent();
            DataContext = NotificationsWindow.CreateViewModel();
        }
    }
}
