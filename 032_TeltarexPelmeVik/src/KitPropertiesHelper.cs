/*
 * Fills a WPF flow-document table with two-column name/value rows. Both UpdatePropertiesTable
 * overloads clear the table, write one row per dictionary entry, then append rows from user-page
 * data; they differ only in the shape of that extra data. AddRow supplies each new row inside the
 * first row group, and AddCellToRow appends one formatted cell per call.
 */
using System.Collections.Generic;
using System.Windows;
using Teltarex.PelmeVikLib;

namespace Teltarex.PelmeVik
{
    public class KitPropertiesHelper
    {
        /// <summary>
        /// Dictionary entries come first, in enumeration order, then user-page parameters in list
        /// order. A null dictionary or list adds no rows, but the table itself must not be null.
        /// </summary>
        public static void UpdatePropertiesTable(System.Windows.Documents.Table table, Dictionary<string, string> properties, List<UserPageParam> upps = null)
        {
            table.RowGroups.Clear();
            if (properties != null)
            {
                foreach (KeyValuePair<string,string> kvp in properties)
                {
                    var row = AddRow(table);
                    AddCellToRow(row, kvp.Key, 1, System.Windows.TextAlignment.Left, false, false);
                    AddCellToRow(row, kvp.Value, 1, System.Windows.TextAlignment.Left, false, false);
                }
            }

            if (upps != null)
            {
                foreach (var upp in upps)
                {
                    // Register header entries carry only a name, so they are left out and only
                    // parameter rows appear.
                    if (!upp.isreg)
                    {
                        var row = AddRow(table);
                        AddCellToRow(row, upp.name, 1, System.Windows.TextAlignment.Left, false, false);
                        AddCellToRow(row, upp.value, 1, System.Windows.TextAlignment.Left, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same dictionary rows as the list overload, then at most one more row that
        /// pairs the parameter's name with its size text.
        /// </summary>
        public static void UpdatePropertiesTable(System.Windows.Documents.Table table, Dictionary<string, string> properties, KitsKitInfoKitSpecificUserPageRegParametersParam upps = null)
        {
            table.RowGroups.Clear();
            if (properties != null)
            {
                foreach (KeyValuePair<string, string> kvp in properties)
                {
                    var row = AddRow(table);
                    AddCellToRow(row, kvp.Key, 1, System.Windows.TextAlignment.Left, false, false);
                    AddCellToRow(row, kvp.Value, 1, System.Windows.TextAlignment.Left, false, false);
                }
            }

            if (upps != null)
            {
                var row = AddRow(table);
                AddCellToRow(row, upps.name, 1, System.Windows.TextAlignment.Left, false, false);
                AddCellToRow(row, upps.size, 1, System.Windows.TextAlignment.Left, false, false);
            }
        }

        public static System.Windows.Documents.TableRow AddRow(System.Windows.Documents.Table table)
        {
            // add row group is needed. If not added, the row will not be displayed in the table
            // need to add any column separately, since the row does not know how many columns.
            if (table.RowGroups.Count == 0)
            {
                // Created only on the first call after the table is cleared, so every row lands in
                // this one group.
                table.RowGroups.Add(new System.Windows.Documents.TableRowGroup());
            }

            //add a row
            var row = new System.Windows.Documents.TableRow();
            table.RowGroups[0].Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Appends one cell per call, so the calls for a row must come in column order. The text
        /// sits in a single Run, which lets bold apply to exactly that run.
        /// </summary>
        public static void AddCellToRow(
            System.Windows.Documents.TableRow row, string text, int colspan = 1, TextAlignment alignment = TextAlignment.Left, bool bold = false, bool indent = false)
        {
            var paragraph = new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(text));

            // set bold font if required
            if (bold)
            {
                ((System.Windows.Documents.Run)paragraph.Inlines.FirstInline).FontWeight = System.Windows.FontWeights.SemiBold;
            }

            if (indent)
            {
                // TextIndent indents only the first line of the paragraph, in device-independent
                // units.
                paragraph.TextIndent = 24;
            }


            var cell = new System.Windows.Documents.TableCell(paragraph);
            cell.ColumnSpan = colspan;
            cell.TextAlignment = alignment;
            row.Cells.Add(cell);
        }
    }

}
