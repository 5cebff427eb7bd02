namespace Teltarex.VsIde.AvrStudio.Debugging.Programming {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;

    public class TableHelpers {
        public static void AddColumns(Table table, int columns) {
            while (columns-- > 0) {
                table.Columns.Add(new TableColumn { Width = new GridLength(0, GridUnitType.Auto) });
            }
        }

        public static TableRow AddRow(Table table, bool isHeader = false) {
            if (table.RowGroups.Count == 0) {
                table.RowGroups.Add(new TableRowGroup());
            }

            var row = new TableRow();
            table.RowGroups[0].Rows.Add(row);

            if (isHeader) {
                row.FontWeight = FontWeights.SemiBold;
            }

            return row;
        }

        public static void AddText(TableRow row, string text, int colspan = 1, TextAlignment alignment = TextAlignment.Center) {
            row.Cells.Add(new TableCell(new Paragraph(new Run(text))) { ColumnSpan = colspan, TextAlignment = alignment });
        }

        public static string TableToText(Table table) {
            if (table.RowGroups.Count == 0) {
                return string.Empty;
            }

            var rows = table.RowGroups[0].Rows;
            var columns = table.Columns.Count;
            var columnWidths = new int[columns];
            foreach (var row in rows) {
                var index = 0;
                foreach (var text in from cell in row.Cells select cell.Blocks.FirstBlock as Paragraph into p select new TextRange(p.ContentStart, p.ContentEnd) into r select r.Text) {
                    columnWidths[index] = Math.Max(columnWidths[index], text.Length + 2);
                    index++;
                }
            }

            return rows.Aggregate(string.Empty, (current, row) => current + TableRowToText(row, columnWidths));
        }

        private static string TableRowToText(TableRow row, int[] columnWidths) {
            string text = string.Empty;
            int columnIndex = 0;
            text = row.Cells.Aggregate(text, (current, cell) => current + TableCellToText(cell, columnWidths, ref columnIndex));
            text = text.TrimEnd(' ') + System.Environment.NewLine;
            return text;
        }

        private static string TableCellToText(TableCell cell, int[] columnWidths, ref int columnIndex) {
            string text = string.Empty;

            if (!(cell.Blocks.FirstBlock is Paragraph p)) {
                return string.Empty;
            }
            var r = new TextRange(p.ContentStart, p.ContentEnd);
            string data = r.Text;

            var width = 0;
            for (var i = 0; i < cell.ColumnSpan; i++) {
                width += columnWidths[columnIndex + i];
            }

            switch (cell.TextAlignment) {
                case TextAlignment.Left:
                    text = data.PadRight(width);
                    break;
                case TextAlignment.Center:
                    text = data.PadLeft((width + data.Length) / 2).PadRight(width);
                    break;
            }

            columnIndex++;
            return text;
        }
    }
}
