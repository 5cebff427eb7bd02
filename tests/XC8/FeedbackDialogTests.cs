/*
 * Opens the feedback dialog modally. Its Shown handler reads the message label and the install
 * link, then clicks OK. The test then checks the dialog result and the captured values.
 */
using System.Windows.Forms;
using Xunit;
using XC8ProjectWizard;

namespace Tests.XC8
{
    public class FeedbackDialogTests
    {
        static Control Find(Form form, string name)
        {
            // Searches nested controls too. A name with no match makes the [0] index throw.
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ShowsTheMessageAndTheInstallLinkAndClosesWithOk()
        {
            // As the toolchain factory shows it when no compiler is installed.
            var dialog = new FeedbackDialog("XC8 compiler is not installed, please install the latest XC8 compiler", "Install XC8 Compiler");
            string message = null, link = null;
            bool linkShown = false;
            // ShowDialog blocks until the dialog closes, so the controls are read inside Shown.
            // Their values are kept to be asserted after the dialog returns.
            dialog.Shown += (sender, e) =>
            {
                message = Find(dialog, "label_feedback").Text;
                link = Find(dialog, "linkLabel_Install").Text;
                linkShown = Find(dialog, "linkLabel_Install").Visible;
                ((Button)Find(dialog, "button_IDOK")).PerformClick();
            };

            // The OK click ends the modal loop and makes ShowDialog return OK.
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("XC8 compiler is not installed, please install the latest XC8 compiler", message);
            Assert.Equal("Install XC8 Compiler", link);
            Assert.True(linkShown);
        }
    }
}
