/*
 * Lists the current programming tool's properties in a two-column FlowDocument table, links to the
 * tool's web page, and copies the table as aligned plain text. Page_Loaded takes the dialog from
 * Tag and calls UpdateProperties, which queries GetToolInformation. The "Tool name" entry becomes
 * the heading, and each remaining entry becomes a row built with AddRow and AddText. On copy,
 * TableToText first measures column widths over every row, then builds each line through
 * TableRowToText and TableCellToText, padding every cell to those widths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Interaction logic for ToolInfoPage.xaml
    /// </summary>
    public partial class ToolInfoPage : Page
    {
        #region Variables

        private readonly StringBuilder clipboardText = new StringBuilder();

        private IProgrammingDialog programmingDialog;
        private IProgrammingLogic programmingLogic;

        #endregion

        #region Construction / Initialization / Destruction

        /// <summary>
        /// Class constructor.
        /// </summary>
        public ToolInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every row goes into the first row group, which is created on demand; after
        /// RowGroups.Clear the next call recreates it. Header rows are shown semibold.
        /// </summary>
        private static TableRow AddRow(Table table, bool isHeader = false)
        {
            if (table.RowGroups.Count == 0)
            {
                table.RowGroups.Add(new TableRowGroup());
            }

            TableRow row = new TableRow();

            table.RowGroups[0].Rows.Add(row);

            if (isHeader)
            {
                row.FontWeight = System.Windows.FontWeights.SemiBold;
            }

            return row;
        }

        /// <summary>
        /// Each cell holds exactly one Paragraph with one Run, the shape the text export reads back
        /// through FirstBlock.
        /// </summary>
        private static void AddText(TableRow row, string text, int colspan = 1, TextAlignment alignment = TextAlignment.Center)
        {
            row.Cells.Add
            (
                new TableCell(new Paragraph(new Run(text)))
                {
                    ColumnSpan = colspan,
                    TextAlignment = alignment
                }
            );
        }
        
        /// <summary>
        /// Pulls all of the (formatted) text out of a Table
        /// </summary>
        /// <param name="table"></param>
        /// <returns>The formatted text of the Table</returns>
        private static string TableToText(Table table)
        {
            // Only the first row group is exported; a table with no groups gives an empty string.
            if (table.RowGroups == null || table.RowGroups.Count == 0) return string.Empty;
            
            TableRowCollection rows = table.RowGroups[0].Rows;
            int numColumns = table.Columns.Count;

            // figure out the column widths so everything lines up nicely
            var columnWidths = new int[numColumns];

            foreach (var row in rows)
            {
                var columnIndex = 0;
                var rowParagraphs = row.Cells.Select(cell => (cell.Blocks.FirstBlock as Paragraph)).ToList();

                foreach (var cellText in from p in rowParagraphs select new TextRange(p.ContentStart, p.ContentEnd) into range select range.Text)
                {
                    // A column is as wide as its longest text plus two spaces of gap, so a
                    // 13-character key gives 15. Widths are indexed by cell position here,
                    // ignoring ColumnSpan.
                    columnWidths[columnIndex] = Math.Max(columnWidths[columnIndex], cellText.Length + 2);
                    ++columnIndex;
                }
            }

            // now actually build the string
            var strText = rows.Aggregate(string.Empty, (current, row) => current + TableRowToText(row, columnWidths));
            return strText;
        }

        private static string TableRowToText(TableRow row, int[] columnWidths)
        {
            var columnIndex = 0;
            // The increment inside the lambda runs once per cell, so the nth cell gets the nth
            // column width.
            var text = row.Cells.Aggregate(string.Empty, (current, cell) => current + TableCellToText(cell, columnWidths, columnIndex++));

            // trim trailing padding
            text = text.TrimEnd(' ') + Environment.NewLine;

            return text;
        }

        private static string TableCellToText(TableCell cell, int[] columnWidths, int columnIndex)
        {
            var text = string.Empty;
            var paragraph = cell.Blocks.FirstBlock as Paragraph;

            // A cell whose first block is not a Paragraph contributes no text and no padding.
            if (paragraph == null) { return text; }

            var textRange = new TextRange(paragraph.ContentStart, paragraph.ContentEnd);
            var cellWidth = 0;

            // A spanning cell gets the summed widths of the columns it covers, starting at its own
            // index.
            for (var i = 0; i < cell.ColumnSpan; i++)
            {
                cellWidth += columnWidths[columnIndex + i];
            }

            // Left pads on the right to the full width. Center pads left to (width + length) / 2,
            // then right to the width: "abc" in 10 becomes three spaces, "abc", then four spaces.
            // Any other alignment returns an empty string.
            if (cell.TextAlignment == TextAlignment.Left)
            {
                text = textRange.Text.PadRight(cellWidth);
            }
            else if (cell.TextAlignment == TextAlignment.Center)
            {
                text = textRange.Text.PadLeft((cellWidth + textRange.Text.Length) / 2).PadRight(cellWidth);
            }

            return text;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a concrete ProgrammingDialog is accepted; anything else returns early and
            // leaves the table empty.
            programmingDialog = Tag as ProgrammingDialog;
            if (programmingDialog == null) { return; }

            programmingLogic = programmingDialog.ProgrammingLogic;

            UpdateProperties();
        }

        /// <summary>
        /// Updates the device properties.
        /// </summary>
        private void UpdateProperties()
        {
            // Clearing first keeps a repeated call from adding duplicate rows.
            ToolInfoTable.RowGroups.Clear();
            
            IStatus status;
            var info = programmingLogic.GetToolInformation(out status);

            clipboardText.Clear();
            
            if (status.IsOk())
            {
                string name;
                // The name is removed so it shows only in the heading, not as a table row; if it
                // is missing, null is assigned to the run.
                if (info.TryGetValue("Tool name", out name))
                {
                    info.Remove("Tool name");
                }
                ToolNameRun.Text = name;
                
                AddToolInformation(info);
                AddToolHyperlinkFromTargetIfAvailable();
            }
            else
            {
                // On failure the table stays empty and the status is reported against the dialog's
                // window.
                ATServiceProvider.StatusService.ReportStatusInteractive(status, programmingDialog.WindowHandler);
            }
        }

        private void AddToolInformation(Dictionary<string, string> info)
        {
            foreach (var item in info)
            {
                var row = AddRow(ToolInfoTable);

                AddText(row, item.Key, alignment:TextAlignment.Left);
                AddText(row, item.Value, alignment:TextAlignment.Left);
            }
        }

        private void AddToolHyperlinkFromTargetIfAvailable()
        {
            var tool = programmingDialog.CurrentTool;
            if (tool == null) return;

            // Without a web page the whole external-link panel is collapsed.
            if (string.IsNullOrEmpty(tool.ToolInfo.WebPage))
            {
                stackExternalLinks.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            try
            {
                // The Uri constructor throws UriFormatException for relative or malformed strings,
                // which is caught below; the tooltip names the link's host.
                hyperLinkTool.NavigateUri = new Uri(tool.ToolInfo.WebPage);

                var toolTip = new ToolTip
                {
                    Content = new Label
                    {
                        Content = $"Link to {hyperLinkTool.NavigateUri.Host}",
                    }
                };
                ToolInformationTextBlock.ToolTip = toolTip;
                stackExternalLinks.Visibility = System.Windows.Visibility.Visible;
            }
            catch (UriFormatException e)
            {
                stackExternalLinks.Visibility = System.Windows.Visibility.Collapsed;
                Trace.WriteLine($"Error constructing web page URI for {tool.ToolInfo.Name}: {e}");
            }
        }

        #endregion

        #region Events

        private void NavigateToToolInfo(object sender, RequestNavigateEventArgs e)
        {
            // Passes the URI to Process.Start and marks the event handled so the hyperlink does
            // not act on it further.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()));
            e.Handled = true;
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();

            // Copies the heading line followed by the table text, then notes the copy in the
            // dialog's log.
            sb.AppendLine(ToolNameRun.Text);
            sb.AppendLine(TableToText(ToolInfoTable));

            Clipboard.SetText(sb.ToString());
            programmingDialog.AddLogText("\nTool information copied to clipboard");
        }

        #endregion
    }
}
