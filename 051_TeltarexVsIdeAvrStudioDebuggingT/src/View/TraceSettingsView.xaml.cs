using Microsoft.VisualStudio.PlatformUI;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.View
{
	/// <summary>
	/// Shows how to set up the trace buffer for the selected size.
	/// </summary>
	public partial class TraceSettingsView : DialogWindow
	{
		public TraceSettingsView()
		{
			InitializeComponent();
		}
	}
}
