/*
 * Writes two rows with CsvFileWriter and reads them back with CsvFileReader. It checks that
 * commas, quotes, line breaks and empty fields survive and that reading stops at the end of the
 * file.
 */
using System.IO;
using Teltarex.VsIde.AvrStudio.Utils.ReadWriteCsv;
using Xunit;

namespace Tests.Utilities
{
    public class CsvTests
    {
        [Fact]
        public void RowsComeBackAsWrittenWithCommasQuotesAndLineBreaks()
        {
            var path = Path.GetTempFileName();
            try
            {
                // The fields contain a comma, double quotes, a line break and an empty string.
                var written = new CsvRow { "0x1A00", "a,b", "say \"hi\"", "two\nlines", "" };
                using (var writer = new CsvFileWriter(path))
                {
                    writer.WriteRow(written);
                    writer.WriteRow(new CsvRow { "plain", "row" });
                }

                using (var reader = new CsvFileReader(path))
                {
                    var row = new CsvRow();
                    Assert.True(reader.ReadRow(row));
                    // The "\n" written comes back as Environment.NewLine.
                    Assert.Equal(new[] { "0x1A00", "a,b", "say \"hi\"", "two" + System.Environment.NewLine + "lines", "" }, row.ToArray());
                    // The same CsvRow is reused, and each ReadRow leaves only the new row's fields
                    // in it.
                    Assert.True(reader.ReadRow(row));
                    Assert.Equal(new[] { "plain", "row" }, row.ToArray());
                    // False means the end of the file was reached.
                    Assert.False(reader.ReadRow(row));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
