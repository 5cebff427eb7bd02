namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// This is a UserControl showing the status of project property changes
    /// </summary>
    public partial class ProjectPropertiesChangeStatusControl : UserControl
    {
        public ProjectPropertiesChangeStatusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get or set the status text.
        /// </summary>
        public string StatusText
        {
            get
            {
                // This is a plain property over the TextBlock, not a dependency property. It
                // cannot be a binding target and raises no change notification.
                return this.statusText.Text;
            }
            set
            {
                this.statusText.Text = value;
            }
        }
    }
}
