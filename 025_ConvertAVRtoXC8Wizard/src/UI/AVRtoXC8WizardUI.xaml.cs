/*
 * The code-behind for the modal conversion dialog, whose DataContext is the wizard's data object.
 * Choosing a .cproj file sets ProjectFilePath, and the resulting change event calls
 * wizard.UpdateData. UpdateData validates the file and sets FeedbackMessage, whose own change
 * event then shows or hides the message. OK sets DialogResult to true, while Cancel closes the
 * window without setting it.
 */
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using Microsoft.VisualStudio.PlatformUI;
using System;

namespace ConvertAVRtoXC8Wizard.UI
{
    public partial class AVRtoXC8WizardUI : DialogWindow
    {
        ConvertAVRtoXC8Wizard.Wizard.AVRtoXC8Wizard wizard;

        public AVRtoXC8WizardUI(ConvertAVRtoXC8Wizard.Wizard.AVRtoXC8Wizard wizard)
        {
            InitializeComponent();
            this.wizard = wizard;
            // Subscribes before the data becomes the DataContext, so changes made through bindings
            // reach the wizard's validation.
            wizard.Data.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            this.DataContext = wizard.Data;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult unset, so ShowModal reports the dialog as not accepted.
            this.Close();
        }

        void btnChooseProjectFile_Click(object sender, RoutedEventArgs e)
        {
            // If the file dialog is cancelled, the previous path is assigned back. Because that
            // value is unchanged, no event fires and the project is not revalidated.
            string lastReadValue = wizard.Data.ProjectFilePath;
            string path = GetAVRGCCProjectFilePath();
            wizard.Data.ProjectFilePath = !String.IsNullOrEmpty(path) ? path : lastReadValue;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ProjectFilePath":
                    // UpdateData usually sets FeedbackMessage, which re-enters this handler
                    // through the next case.
                    wizard.UpdateData(wizard.Data);
                    break;
                case "FeedbackMessage":
                    // An empty or null message hides the feedback area; any text shows it.
                    wizard.Data.FeedbackMessageVisibility = !string.IsNullOrEmpty(wizard.Data.FeedbackMessage) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        private string GetAVRGCCProjectFilePath()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Filter = "AVR GCC C Project Files (*.cproj)|*.cproj;";
            dlg.Multiselect = false;
            dlg.Title = "Select AVR GCC Project File";
            dlg.InitialDirectory = GetInitialDirectory();
            bool? result = dlg.ShowDialog(this);
            // A null result, meaning no choice was made, counts as not accepted.
            if (result.GetValueOrDefault() == true)
            {
                return dlg.FileName;
            }
            else
            {
                // An empty string tells the caller that no file was chosen.
                return String.Empty;
            }
        }

        public static string GetInitialDirectory()
        {
            // SpecialFolder.Personal is the user's Documents folder.
            var documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var obvaFenPath = System.IO.Path.Combine(documentsFolder, "ObvaFen");
            return obvaFenPath;
        }

 

    }
}
