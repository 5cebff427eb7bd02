using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper
{
    public interface ITraceSettingsRetrieveFailureHandler
    {
        void Handle();
    }

    public interface IExpressionValueCalculator
    {
        /// <summary>
        /// The value of the expression in the current target, as "0x.." text for radix 16 and decimal text else; null if it can't be evaluated.
        /// </summary>
        string CalculateExpressionValue(string expression, uint radix);
    }

    public interface IDevicePropertyReader
    {
        bool IsMtbSupported();
        bool IsNanoTraceSupported();
        ulong GetRAMStartAddress();
        ulong GetRAMSize();
    }

    public interface IDataGridHelper
    {
        DataGridCell GetCell(DataGridCellInfo dataGridCellInfo);
    }
}
