// Stand-in for the shell's extensions explorer control (outside code, not served by any registry):
// the control of the extension manager dialog that lists the provider pages and shows the selected one.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Microsoft.VisualStudio.ExtensionsExplorer.UI
{
    public class VSExtensionsExplorerCtl : UserControl
    {
        public ObservableCollection<IVsExtensionsProvider> Providers { get; } = new ObservableCollection<IVsExtensionsProvider>();

        public IVsExtensionsProvider SelectedProvider { get; set; }
    }
}
