// Comma-separated files: a row is a list of fields; a field that holds a comma, a quote or a line
// break is written in double quotes, with its quotes doubled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Teltarex.VsIde.AvrStudio.Utils.ReadWriteCsv
{
    public class CsvRow : List<string>
    {
    }

    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(string filename) : base(filename) { }

        public void WriteRow(CsvRow row)
        {
            var builder = new StringBuilder();
            bool first = true;
            foreach (string value in row)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                var field = value ?? string.Empty;
                if (field.IndexOfAny(new[] { '"', ',', '\r', '\n' }) != -1)
                {
                    builder.Append('"').Append(field.Replace("\"", "\"\"")).Append('"');
                }
                else
                {
                    builder.Append(field);
                }
                first = false;
            }
            WriteLine(builder.ToString());
        }
    }

    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(string filename) : base(filename) { }

        /// <summary>
        /// Fills the row with the next record's fields; a quoted field may span lines. False at the end of the file.
        /// </summary>
        public bool ReadRow(CsvRow row)
        {
            row.Clear();
            var line = ReadLine();
            if (line == null)
            {
                return false;
            }
            var field = new StringBuilder();
            bool quoted = false;
            int pos = 0;
            while (true)
            {
                if (pos == line.Length)
                {
                    if (!quoted)
                    {
                        break;
                    }
                    // A line break inside quotes belongs to the field.
                    line = ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    field.Append(Environment.NewLine);
                    pos = 0;
                    continue;
                }
                char c = line[pos++];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (pos < line.Length && line[pos] == '"')
                        {
                            field.Append('"');
                            pos++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"' && field.Length == 0)
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            row.Add(field.ToString());
            return true;
        }
    }
}
