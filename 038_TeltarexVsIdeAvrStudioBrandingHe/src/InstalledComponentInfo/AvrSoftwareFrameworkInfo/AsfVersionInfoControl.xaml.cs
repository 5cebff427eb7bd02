/*
 * Code-behind for a view that lists framework version strings, bound as given through Initialize.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrSoftwareFrameworkInfo
{
    /// <summary>
    /// Interaction logic for AsfVersionInfoControl.xaml
    /// </summary>
    public partial class AsfVersionInfoControl : UserControl
    {
        public AsfVersionInfoControl()
        {
            this.InitializeComponent();
        }

        public void Initialize(IList<string> versions)
        {
            // The list is bound directly rather than copied, so the caller's list object becomes
            // the item source.
            this.ListAsfVersions.ItemsSource = versions;
        }
    }
}
