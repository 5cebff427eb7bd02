/*
 * Code-behind for the modal import dialog. On load it fills the folder combo box with a root entry
 * and the subfolders of the installed and per-user template folders. The user picks a zip and the
 * target folders, and OK checks the inputs, hands them to ProjectTemplateImporter and closes only
 * after a successful import. Errors from validation or import are shown through the studio dialog
 * service, and the help command opens a keyword-based help topic.
 */
using Teltarex.ImportProjectTemplate;
using ObvaFen.Framework;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.PlatformUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ObvaFen.Utilities;

namespace Teltarex.ImportProjectTemplate.UI
{
    /// <summary>
    /// Interaction logic for ImportProjectTemplateUI.xaml
    /// </summary>
    public partial class ImportProjectTemplateUI : DialogWindow
    {
        private const string ProjectTemplateFilter = "Teltarex Studio Project Template (*.zip)|*.zip";
        private const string AllFilesFilter = "All Files (*.*)|*.*";
        private readonly IImportProjectUtils _importProjectUtils;
        private readonly IDialogService _dialogServicePkg;

        public ImportProjectTemplateUI()
        {
            InitializeComponent();
            // This instance only fills the combo box; ButtonOK_Click builds its own
            // ProjectImporterUtils for the import.
            _importProjectUtils = new ProjectImporterUtils();
            _dialogServicePkg = ATServiceProvider.DialogService;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {

            PopulateTemplateSaveFolderComboBox();
        }

        private void ButtonBrowseProjectTemplateFile_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                // The zip filter comes first, so it is the default; the text box changes only when
                // the user confirms with OK.
                openFileDialog.Filter = ProjectTemplateFilter + "|" + AllFilesFilter;

                if (openFileDialog.ShowModal() == System.Windows.Forms.DialogResult.OK)
                {
                    var projectTemplateFilePath = openFileDialog.FileName;
                    TextBoxProjectTemplateFile.Text = projectTemplateFilePath;
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from closing is swallowed, so Cancel never reports an error.
                this.Close();
            }
            catch { }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string errorMessage;
                bool allUIInputsAreValid = ValidateUI(out errorMessage);

                // Input errors stop here before any file access, and the dialog stays open so the
                // user can correct them.
                if (!allUIInputsAreValid)
                {
                    _dialogServicePkg.ShowDialog(null, errorMessage, ATServiceProvider.StudioInfoService.DisplayName, null, ObvaFen.Services.DialogIcon.QuestionMark);
                    return;
                }

                var importer = new ProjectTemplateImporter(new ProjectImporterUtils());

                var projectTemplateFilePath = TextBoxProjectTemplateFile.Text.Trim();
                var saveFolderName = (string)ComboBoxTemplateSaveFolder.SelectedItem.ToString();
                var saveSubFolderName = TextBoxSubfolder.Text.Trim();

                bool isImportSuccessful = importer.Import(projectTemplateFilePath, saveFolderName, saveSubFolderName);
                // A false result means the importer already showed its own message or the user
                // declined to overwrite, so the dialog stays open without a further message.
                if (!isImportSuccessful) { return; }

                _dialogServicePkg.ShowDialog(null, 
                                             ImportProjectTemplate.Resources.Message_Sucessfully_ImportedProjectTemplate,
                                             ATServiceProvider.StudioInfoService.DisplayName,
                                             null,
                                             ObvaFen.Services.DialogIcon.Information, 
                                             null);
                this.Close();
            }

            catch (System.Exception ex)
            {
                // Exceptions from path lookup, validation, reading the zip or copying end here and
                // are shown as their message, and the dialog stays open.
                _dialogServicePkg.ShowDialog(null, ex.Message, ATServiceProvider.StudioInfoService.DisplayName, null, ObvaFen.Services.DialogIcon.Error, null);
            }
        }

        private bool ValidateUI(out string errorText)
        {
            // The checks run in order (non-empty, absolute, existing), and the first failure sets
            // errorText; on success errorText stays empty.
            errorText = string.Empty;

            var projectTemplateFilePath = TextBoxProjectTemplateFile.Text.Trim();

            if (string.IsNullOrEmpty(projectTemplateFilePath))
            {
                errorText = ImportProjectTemplate.Resources.Error_Message_Text_box_Cannot_be_empty;
                return false;
            }

            if (!System.IO.Path.IsPathRooted(projectTemplateFilePath))
            {
                errorText = ImportProjectTemplate.Resources.ErrorMessage_Should_contain_a_valid_absolute_path;
                return false;
            }

            if (!File.Exists(projectTemplateFilePath))
            {
                errorText = string.Format("{0} : {1}", projectTemplateFilePath, ImportProjectTemplate.Resources.ErrorMessage_File_DoesNotExists);
                return false;
            }

            return true;
        }

        private void PopulateTemplateSaveFolderComboBox()
        {
            ComboBoxTemplateSaveFolder.Items.Add(ImportProjectTemplate.Resources.Root_ProjectTemplate_Folder_Code);

            var projectTemplateSubFolders = new List<string>();

            var installedProjectTemplatesFolder = _importProjectUtils.GetInstalledProjectTemplateFolder();
            projectTemplateSubFolders.AddRange(_importProjectUtils.GetProjectTemplateSubFolders(installedProjectTemplatesFolder));

            var projectTemplatesSaveFolder = _importProjectUtils.GetMyDoumentsProjectTemplateFolder();
            projectTemplateSubFolders.AddRange(_importProjectUtils.GetProjectTemplateSubFolders(projectTemplatesSaveFolder));

            // Where is evaluated lazily during the loop, so each name added is seen by later
            // Contains checks; this drops names found in both folders as well as the root entry.
            // Example: installed {A, Trainings} and per-user {Trainings, B} give Root, A,
            // Trainings, B.
            var projecTemplateSubFoldersToDisplay = projectTemplateSubFolders.Where(projectTemplateSubFolder => !ComboBoxTemplateSaveFolder.Items.Contains(projectTemplateSubFolder));

            foreach (var projectTemplateSubFolderName in projecTemplateSubFoldersToDisplay)
            {
                ComboBoxTemplateSaveFolder.Items.Add(projectTemplateSubFolderName);
            }

            // Trainings is preselected when present; otherwise the last entry is chosen, and since
            // the root entry is always added the count is at least one.
            if (ComboBoxTemplateSaveFolder.Items.Contains("Trainings"))
            {
                ComboBoxTemplateSaveFolder.SelectedItem = "Trainings";
            }
            else if(ComboBoxTemplateSaveFolder.Items.Count > 0)
            {
                ComboBoxTemplateSaveFolder.SelectedIndex = ComboBoxTemplateSaveFolder.Items.Count - 1; 
            }
        }

        private void CommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the help topic registered under this F1 keyword.
            ShellServices.Help().DisplayTopicFromF1Keyword("section.Import.Project.Template");
        }
    }
}
