using System;
using Teltarex.Common.StatusService;
using ObvaFen.Services;
using ObvaFen.Services.Impl;
using Microsoft.VisualStudio.PlatformUI;
using System.Windows.Controls;
using ObvaFen.Services.Tasks;
using System.IO;
using Res = ObvaFen.Services.Impl.Resources;

namespace Teltarex.Common.StatusService
{
    /// <summary>
    /// Interaction logic for StatusDialog.xaml.
    /// Presents the status data to the user when the application is configured to present UI.
    /// </summary>
    public partial class StatusDialog : DialogWindow
    {
        /// <summary>
        /// The instance of the IStatus used to construct this dialog.
        /// </summary>
        private IStatus m_status = null;

        /// <summary>
        /// Constructor for the dialog.
        /// </summary>
        /// <param name="status">The IStatus instance used to construct this dialog.</param>
        public StatusDialog(IStatus status)
        {
            // InitializeComponent must run first so the named controls exist before the status
            // text is assigned to them.
            InitializeComponent();

            m_status = status;

            this.Title = GetCaption();

            // An empty or null user message falls back to a fixed pointer to the details box, so
            // the top text box is never blank.
            if (string.IsNullOrEmpty(m_status.UserMessage))
            {
                this.textBoxMessage.Text = "No specific error message provided, see Details.";
            }
            else
            {
                this.textBoxMessage.Text = m_status.UserMessage.Trim();
            }

            // The details box always shows the full formatted status, even when the user message
            // is present.
            this.textBoxDetails.Text = m_status.ToFormattedString();
            this.textBoxDetails.UpdateLayout();

            SetIcon();
        }

        /// <summary>
        /// Chooses the appropriate title for the dialog.
        /// </summary>
        /// <returns>The appropriate title for the dialog based on the information available.</returns>
        private string GetCaption()
        {
            string caption = string.Empty;

            // Caption precedence: the status's own title, then the entry assembly's full name,
            // then the severity name with its first letter capitalised.
            if (!string.IsNullOrEmpty(m_status.InteractiveMessageTitle))
            {
                caption = m_status.InteractiveMessageTitle;
            }
            else if (System.Reflection.Assembly.GetEntryAssembly() != null)
            {
                caption = System.Reflection.Assembly.GetEntryAssembly().FullName;
            }
            else if (m_status.Severity.ToString().Length > 2)
            {
                // For example, a severity named "WARNING" becomes "Warning".
                string lowercaseSuffix = m_status.Severity.ToString().ToLower();
                caption = lowercaseSuffix[0].ToString().ToUpper() + lowercaseSuffix.Substring(1);
            }
            else
            {
                caption = m_status.Severity.ToString();
            }

            return caption;
        }

        /// <summary>
        /// Sets the presentation of the severity icon for the dialog based on the severity provided by the IStatus.
        /// </summary>
        private void SetIcon()
        {
            // Severities other than the three named ones show the Info icon, not the Error icon
            // this starts with.
            System.Drawing.Icon iconToSet = Res.Error;

            switch (m_status.Severity)
            {
                case StatusSeverity.Information:
                    iconToSet = Res.Info;
                    break;
                case StatusSeverity.Warning:
                    iconToSet = Res.Warning;
                    break;
                case StatusSeverity.Error:
                    iconToSet = Res.Error;
                    break;
                default:
                    iconToSet = Res.Info;
                    break;
            }

            // The WinForms icon is saved to a stream because a WPF Image needs an ImageSource. The
            // stream is not disposed, and it must stay open until EndInit has read it.
            MemoryStream ms = new MemoryStream();
            iconToSet.Save(ms); 
            ms.Position = 0;
            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            img.BeginInit();
            img.StreamSource = ms;
            img.EndInit();
            this.imageIcon.Source = img;

            // Focus goes to Close so that Enter or Escape dismisses the dialog at once, matching
            // IsDefault and IsCancel in the XAML.
            CloseBtn.Focus();
        }

        /// <summary>
        /// Copies the contents of the status to the clipboard.
        /// </summary>
        /// <param name="sender">The object raising this event.</param>
        /// <param name="e">The arguments for this event.</param>
        private void CopyToClipboard_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, ComposeClipboardData());

        }

        /// <summary>
        /// Composes the data for the clipboard.
        /// </summary>
        /// <returns>the data composed for the clipboard.</returns>
        private string ComposeClipboardData()
        {
            // The layout is the title, the message, a blank line, then the details, each block
            // framed by dashed rules. The text is read back from the controls, so it matches what
            // the dialog shows.
            return "" +
                "----------------------------------------" + System.Environment.NewLine +
                this.Title + System.Environment.NewLine +
                "----------------------------------------" + System.Environment.NewLine +
                this.textBoxMessage.Text + System.Environment.NewLine + System.Environment.NewLine +
                "  Details  " + "-----------" + System.Environment.NewLine + this.textBoxDetails.Text + System.Environment.NewLine +
                "----------------------------------------" + System.Environment.NewLine;
        }
    }
}
