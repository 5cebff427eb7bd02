using System.Windows.Controls;

namespace Eldalor.DevStore.Client.ToolsOption
{
	/// <summary>
	/// Interaction logic for GallerySettingsView.xaml
	/// </summary>
	public partial class GallerySettingsView : UserControl
	{
		public GallerySettingsView()
		{
			// Loads GallerySettingsView.xaml and creates checkBox1; it must run before checkBox1
			// is used.
			InitializeComponent();
		}
	}
}
