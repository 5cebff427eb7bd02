/*
 * Shows the AVR Studio 4 selection page in a Form and checks that TryLeavePage refuses an empty
 * location and a path to a missing .aps file. In each case it gives a reason, and
 * SourceProjectPath stays null.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ProjectImport.Core.Framework;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.UI;
using Xunit;

namespace Tests.Importers
{
    public class ApsSelectionPageTests
    {
        [Fact]
        public void Selection_page_opens_and_refuses_to_leave_without_an_existing_aps_file()
        {
            var settings = new ConversionSettings();
            using (var form = new Form())
            using (var page = new Avr4ProjectSelectionPage(settings))
            {
                form.Controls.Add(page);
                form.Show();
                // The location box is a private field, read by reflection; renaming the field
                // breaks this test.
                var location = (TextBox)typeof(Avr4ProjectSelectionPage)
                    .GetField("textBoxAvr4ProjectLocation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

                string reason;
                Assert.False(page.TryLeavePage(out reason));
                Assert.Equal("Enter AVR Studio4 Project ", reason);

                // A random folder name under the temp path makes the file path surely absent.
                location.Text = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "missing.aps");
                Assert.False(page.TryLeavePage(out reason));
                Assert.Equal("AVR Studio4 Project Does not exist", reason);
                Assert.Null(settings.SourceProjectPath);
                form.Close();
            }
        }
    }
}
