/*
 * Custom column sorting for the history and watch grids. RegisterSorter replaces the grid's
 * built-in sorting with a comparer chosen by grid type. That comparer picks the field to compare
 * from the clicked column's header text and defers to the base class helpers, which apply the sort
 * direction by swapping their arguments.
 */
namespace DalmeRio.LiveWatch
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Controls;
	using System.Windows.Data;

	public sealed class HistorySort : Sorter, IComparer
	{
		public HistorySort(ListSortDirection dir, DataGridColumn column) : base(dir, column)
		{
		}

		/// <summary>
		/// Headers must match these texts exactly; any other header throws while the view is
		/// sorting.
		/// </summary>
		int IComparer.Compare(object x, object y)
		{
			HistoryInfo info1 = (HistoryInfo)x;
			HistoryInfo info2 = (HistoryInfo)y;
			switch (this.Column.Header as string)
			{
			case "File":
				return StringCompare(info1.FileName, info2.FileName);
			case "Line":
				return this.IntCompare(info1.Line, info2.Line);
			case "Address":
				return this.UlongCompare(info1.Address, info2.Address);
			case "Value":
				return StringCompare(info1.Value, info2.Value);
			case "Milliseconds":
				return this.StringCompare(info1.Millisecs, info2.Millisecs);
			case "Path":
				return this.StringCompare(info1.Path, info2.Path);
			case "Name":
				return this.StringCompare(info1.Name, info2.Name);
			default:
				throw new ArgumentException("Unable to sort header " + this.Column.Header);
			}
		}
	}

	public sealed class WatchSort : Sorter, IComparer
	{
		public WatchSort(ListSortDirection dir, DataGridColumn column) : base(dir, column)
		{
		}

		/// <summary>
		/// Address goes through the same text-or-number comparison as Variable and Value.
		/// </summary>
		int IComparer.Compare(object x, object y)
		{
			TraceDataInfo info1 = (TraceDataInfo)x;
			TraceDataInfo info2 = (TraceDataInfo)y;
			switch (this.Column.Header as string)
			{
			case "Variable":
				return StringCompare(info1.Expression, info2.Expression);
			case "Value":
				return this.StringCompare(info1.Value, info2.Value);
			case "Address":
				return base.StringCompare(info1.Address, info2.Address);
			default:
				throw new ArgumentException("Unable to sort header " + this.Column.Header);
			}
		}
	}

	public class Sorter
	{
		public enum SortType
		{
			History,
			Watch,
		}

		public Sorter(ListSortDirection dir, DataGridColumn column)
		{
			this.Direction = dir;
			this.Column = column;
		}

		public ListSortDirection Direction { get; private set; }
		public DataGridColumn Column { get; private set; }

		internal int UlongCompare(ulong x, ulong y)
		{
			return this.Direction == ListSortDirection.Ascending ? x.CompareTo(y) : y.CompareTo(x);
		}

		internal int IntCompare(int x, int y)
		{
			return this.Direction == ListSortDirection.Ascending ? x.CompareTo(y) : y.CompareTo(x);
		}

		internal int DoubleCompare(double x, double y)
		{
			return this.Direction == ListSortDirection.Ascending ? x.CompareTo(y) : y.CompareTo(x);
		}

		internal int BoolCompare(bool x, bool y)
		{
			return this.Direction == ListSortDirection.Ascending ? x.CompareTo(y) : y.CompareTo(x);
		}

		/// <summary>
		/// Compares as numbers when both strings parse as doubles, so "9" sorts before "10" instead
		/// of after it; otherwise it uses case-insensitive current-culture text order. Descending
		/// swaps the arguments in both paths.
		/// </summary>
		internal int StringCompare(string s1, string s2)
		{
			if (double.TryParse(s1, out double n1) && double.TryParse(s2, out double n2))
			{
				return this.DoubleCompare(n1, n2);
			}

			return this.Direction == ListSortDirection.Ascending ? string.Compare(s1, s2, StringComparison.CurrentCultureIgnoreCase) : string.Compare(s2, s1, StringComparison.CurrentCultureIgnoreCase);
		}

		public static void RegisterSorter(object sender, DataGridSortingEventArgs e, DataGrid grid, SortType type)
		{
			// Marking the event handled stops the DataGrid from applying its own sort over the
			// custom one.
			e.Handled = true;

			// A column that is unsorted or descending becomes ascending, and an ascending one
			// becomes descending, so the first click sorts ascending.
			ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
			e.Column.SortDirection = direction;

			// The cast requires the grid's items source to produce a ListCollectionView, as a List
			// or ObservableCollection does.
			ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(grid.ItemsSource);

			switch (type)
			{
			case SortType.History:
				{
					lcv.CustomSort = new HistorySort(direction, e.Column);
					return;
				}

			case SortType.Watch:
				{
					lcv.CustomSort = new WatchSort(direction, e.Column);
					return;
				}

			default:
				throw new ArgumentException("Unknown sort type: " + type);
			}
		}
	}
}
