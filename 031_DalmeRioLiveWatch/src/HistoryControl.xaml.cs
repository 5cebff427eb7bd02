/*
 * Shows the recorded history of one traced variable in a grid and lets the user jump to source,
 * sort the rows and copy them. The caller sets the record list, target, trace info and display
 * flags before the control loads. On load, each data-trace record's program counter is mapped to a
 * source line, and its raw bytes are turned into text to fill the watched collection.
 */
namespace DalmeRio.LiveWatch
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using ObvaFen.Services;
	using Teltarex.VsIde.AvrStudio.Services.TargetService;
	using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

	public partial class HistoryControl : UserControl
	{
		/// <summary>
		/// Event records to display; when this is null, loading adds nothing.
		/// </summary>
		public List<IEventRecord> _result;
		public Target target;
		public TraceDataInfo traceDataInfo;
		public readonly ObservableCollection<HistoryInfo> watched = new ObservableCollection<HistoryInfo>();
		public bool _displayHex;
		public bool _isLittleendian;

		public HistoryControl()
		{
			this.InitializeComponent();
		}

		private void HistoryGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.HistoryGrid.SelectedIndex == -1)
			{
				return;
			}

			if (this.HistoryGrid.ItemsSource == null)
			{
				return;
			}

			try
			{
				HistoryInfo selectedInfo = (HistoryInfo)this.HistoryGrid.SelectedItem;
				// Any failure, including an empty location list rejected by ShowSource, is
				// swallowed so that selecting a row never raises an error.
				Helpers.ShowSource(Helpers.GetCodeLocationFromAddress(this.target, selectedInfo.Address));
			}
			catch (Exception)
			{
				// Consume exception, don't do anything
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Clearing first keeps a repeated Loaded event from adding the rows twice.
			this.watched.Clear();
			this.LoadValues();
		}

		public void LoadValues()
		{
			if (this._result == null)
			{
				return;
			}

			foreach (IEventRecord record in this._result)
			{
				ulong pc = record.ProgramCounter;
				// The address is mapped for every record, although only data-trace records produce
				// rows.
				this.target.LineNumbersProxy.MapAddressToSourceCode(this.target.ProcessesContextid, pc, pc, out List<CodeLocation> location);

				if (record.Type == EventRecordType.DataTracing)
				{
					string data = ValueWatch.GetValue(((IDataTraceEventRecord)record).DataValue.ToArray(), this.traceDataInfo, this._displayHex, this._isLittleendian);
					// Records whose value cannot be formatted are skipped.
					if (data != null)
					{
						if (location.Count > 0)
						{
							HistoryInfo historyInfo = new HistoryInfo(this.traceDataInfo.Watched, System.IO.Path.GetFileName(location[0].File), location[0].SLine, data, pc, location[0].File, record.TimeOffsetMilliseconds.ToString(CultureInfo.InvariantCulture));
							this.watched.Add(historyInfo);
						}
						else
						{
							HistoryInfo historyInfo = new HistoryInfo(this.traceDataInfo.Watched, string.Empty, 0, data, pc, string.Empty, string.Empty);
							this.watched.Add(historyInfo);
						}
					}
				}
			}
		}

		private void HistoryGrid_OnSorting(object sender, DataGridSortingEventArgs e)
		{
			Sorter.RegisterSorter(sender, e, this.HistoryGrid, Sorter.SortType.History);
		}

		private void Copy_Click(object sender, RoutedEventArgs e)
		{
			// Each row becomes one line with tab-separated Name, FileName, Line, Value, Millisecs
			// and Path.
			string delimiter = "\t";
			StringBuilder copyalldata = new StringBuilder();

			foreach (HistoryInfo historyInfo in this.watched)
			{
				StringBuilder copy = new StringBuilder();
				copy.Append(historyInfo.Name);
				copy.Append(delimiter);
				copy.Append(historyInfo.FileName);
				copy.Append(delimiter);
				copy.Append(historyInfo.Line);
				copy.Append(delimiter);
				copy.Append(historyInfo.Value);
				copy.Append(delimiter);
				copy.Append(historyInfo.Millisecs);
				copy.Append(delimiter);
				copy.Append(historyInfo.Path);
				copyalldata.AppendLine(copy.ToString());
			}

			// An empty history leaves the clipboard untouched.
			if (!string.IsNullOrEmpty(copyalldata.ToString()))
			{
				System.Windows.Forms.Clipboard.SetText(copyalldata.ToString());
			}
		}
	}
}
