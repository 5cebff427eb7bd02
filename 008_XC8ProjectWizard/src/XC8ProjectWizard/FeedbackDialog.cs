/*
 * Shows a modal message with an optional link and an OK button that closes the dialog with
 * DialogResult.OK. The link's text decides what a click does: the exact text "Install XC8
 * Compiler" opens a web page, and any other text posts a command to the Visual Studio shell.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace XC8ProjectWizard
{
    public partial class FeedbackDialog : Form
    {
        public FeedbackDialog(string message, string link = "")
        {
            InitializeComponent();
            label_feedback.Text = message;
            // A null or empty link hides the link label, so only the message is shown.
            if (string.IsNullOrEmpty(link))
            {
                linkLabel_Install.Hide();
            }
            else
            {
                linkLabel_Install.Text = link;
            }
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void linkLabel_Install_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLabel_Install.LinkVisited = true;
            // The comparison is exact and case-sensitive, so it has to match the text that
            // ProjectWizard passes in.
            if (linkLabel_Install.Text.Equals("Install XC8 Compiler"))
            {
                System.Diagnostics.Process.Start("https://www.compilers.example/mplab/compilers?utm_source=StudioXC8&utm_medium=Install&utm_campaign=StudioCompiler");
            }
            else
            {
                // A failure to get the shell service or to post the command is ignored, and if the
                // service is missing nothing is posted.
                try
                {
                    object command = "B0B8F7E5-5ED9-4539-B00B-EB8F7D2E3831";
                    Guid cmdGuid = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
                    Microsoft.VisualStudio.Shell.Interop.IVsUIShell uiShell = ObvaFen.Services.ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SVsUIShell, Microsoft.VisualStudio.Shell.Interop.IVsUIShell>();
                    if (uiShell != null)
                    {
                        uiShell.PostExecCommand(ref cmdGuid, 264, 0, ref command);
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
    }
}
