/*
 * Code-behind for a master-detail view. Initialize binds the package list and selects its first
 * row, and the selection handler points the detail panel at the chosen package.
 */
using System.Collections.Generic;
using System.Windows.Controls;


namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.PackageInfo
{
    /// <summary>
    /// Interaction logic for PackageInfoControl.xaml
    /// </summary>
    public partial class PackageInfoControl : UserControl
    {
        private IList<PackageListElement> _packageListElements;

        public PackageInfoControl()
        {
            this.InitializeComponent();
        }
        public void Initialize(List<PackageListElement> listPackageElements)
        {
            _packageListElements = listPackageElements;
            
            // A null list leaves the previous item source and selection as they were.
            if (_packageListElements != null)
            {
                InstalledPackagesList.ItemsSource = _packageListElements;
                if (InstalledPackagesList.Items.Count > 0)
                {
                    // Selecting index 0 raises a selection change, so a filled list starts with
                    // its first package in the detail panel.
                    InstalledPackagesList.SelectedIndex = 0;
                }
            }
        }

        private void InstalledPackagesListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentPackage = InstalledPackagesList.SelectedItem as PackageListElement;
            // A cleared selection gives null here, and the panel then keeps showing its last
            // package.
            if(currentPackage!=null)
            {
                panelPackageInfo.DataContext = currentPackage;
            }
        }
    }
}
