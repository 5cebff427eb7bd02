/*
 * Code-behind for a dialog that loads its XAML and binds to a view model built from the coverage
 * statistics, the DTE object and the dialog itself.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.PlatformUI;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.View
{
	/// <summary>
	/// Asks where to export the coverage report.
	/// </summary>
	public partial class ExportCoverage : DialogWindow
	{
		internal ExportCoverage(List<StatisticsData> statistics, EnvDTE.DTE dte)
		{
			InitializeComponent();
			DataContext = new ExportCoverageVM(statistics, dte, this);
		}
	}
}
