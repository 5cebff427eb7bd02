/*
 * Code-behind for the trace tool window: it creates its own TraceViewControlVM as data context,
 * passes the Visual Studio user context set on SubContext to that view model, and opens a help
 * topic on F1.
 */
using System.Windows;
using System.Windows.Controls;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSHelp;
using System.Windows.Input;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.View
{
	/// <summary>
	/// Interaction logic for TraceViewControl.xaml.
	/// </summary>
	public partial class TraceViewControl : System.Windows.Controls.UserControl
	{
		private IVsUserContext _subContext;

		public TraceViewControl()
		{
			InitializeComponent();
			DataContext = new TraceViewControlVM();
		}
		
		public IVsUserContext SubContext
		{
			get { return _subContext; }
			// The value is always stored, but it reaches the view model only while the data
			// context is still a TraceViewControlVM.
			set
			{
				_subContext = value;
				//pass to context to ViewModel too
				if (DataContext is TraceViewControlVM)
				{
					(DataContext as TraceViewControlVM).Context = _subContext;
				}
			}
		}

		private void TraceViewToolWindow_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.F1)
			{
				Help helpService = ShellServices.Help();
				if (helpService != null)
				{
					helpService.DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Debugging.TraceView");
				}
			}
		}
	}
}
