using System.Windows;
using System.Windows.Controls;

namespace Teltarex.AVRStudio.Branding.SolteLio.View
{
    public partial class NotificationsWindowControl : UserControl
    {
        public NotificationsWindowControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the whole description (automatic height) or its first lines.
        /// </summary>
        private void ToggleDescription(object sender, RoutedEventArgs e)
        {
            var description = (TextBlock)((Button)sender).Tag;
            description.Height = double.IsNaN(description.Height) ? 32 : double.NaN;
        }
    }
}
