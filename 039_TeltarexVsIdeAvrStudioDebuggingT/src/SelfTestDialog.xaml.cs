/*
 * A WPF control that runs a self-test on a tool and shows the result. It starts on an info page
 * showing the tool's name. A test run swaps to a result page with a pass or fail icon and text,
 * plus the test's detail output. From there the user can go back, copy the output to the
 * clipboard, or close the hosting window.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
    /// <summary>
    /// Interaction logic for SelfTestDialog.xaml
    /// </summary>
    public partial class SelfTestDialog : UserControl
    {
        private Services.TargetService.IKnownTool m_tool;

        public SelfTestDialog(Services.TargetService.IKnownTool target)
        {
            InitializeComponent();
            m_tool = target;
            ToolName.Text = m_tool.Name;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only tools whose name contains "ONE" (a case-sensitive match) can be tested; for any
            // other tool a message box appears and the page stays as it is.
            if (!m_tool.Name.Contains("ONE"))
            {
                MessageBox.Show("This device does not support self-testing.");
                return;
            }

            global::ObvaFen.Services.IStatus status;
            string details;
            if ((m_tool as Services.TargetService.KnownTool).RunToolSelfTest(out details, out status))
            {
                OkIcon.Visibility = OkText.Visibility = Visibility.Visible;
                ErrorText.Visibility = ErrorIcon.Visibility = Visibility.Collapsed;
            }
            else
            {
                OkIcon.Visibility = OkText.Visibility = Visibility.Collapsed;
                ErrorText.Visibility = ErrorIcon.Visibility = Visibility.Visible;
            }
            // The detail text is shown whether the test passed or failed.
            TestOutput.Text = details;

            InfoPage.Visibility = Visibility.Collapsed;
            ResultPage.Visibility = Visibility.Visible;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not hosted in a Window, so the close is
            // skipped in that case.
            Window w = Window.GetWindow(this);
            if (w != null)
                w.Close();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            InfoPage.Visibility = Visibility.Visible;
            ResultPage.Visibility = Visibility.Collapsed;
            // Clearing the output means a later run never shows stale text.
            TestOutput.Text = String.Empty;
        }

        private void ClipboardButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(TestOutput.Text);
        }
    }
}
