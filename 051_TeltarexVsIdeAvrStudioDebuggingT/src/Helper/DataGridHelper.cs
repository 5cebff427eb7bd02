using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper
{
    /// <summary>
    /// Class provides implementations of helper methods for the Data grid
    /// </summary>
    public class DataGridHelper : IDataGridHelper
    {
        /// <summary>
        /// Gets data grid cell.
        /// </summary>
        /// <param name="dataGridCellInfo"></param>
        /// <returns></returns>
        public DataGridCell GetCell(DataGridCellInfo dataGridCellInfo)
        {
            // Invalid cell info yields null rather than throwing.
            if (!dataGridCellInfo.IsValid)
            {
                return null;
            }

            FrameworkElement cellContent = null;
            if (null != dataGridCellInfo.Column)
            {
                // GetCellContent returns null when the row has no generated container, for example
                // when it is virtualized out of view. In that case null is returned as well.
                cellContent = dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item);
            }
            
            // The content's parent is expected to be the cell itself. The cast throws if it is not
            // a DataGridCell.
            if (cellContent != null)
                return (DataGridCell)cellContent.Parent;
            return null;
        }
    }
}
