/*
 * Copies a chosen template zip into the per-user template folder. Import validates the archive,
 * builds the destination path from the chosen folder and optional subfolder, asks before
 * overwriting and then copies. Each failed step shows its own dialog and returns false, so the
 * caller only has to report success. The utilities object is injected, so all file-system and
 * shell work goes through IImportProjectUtils.
 */
using Teltarex.ImportProjectTemplate;
using ObvaFen.Services;
using System;
using System.IO;
using System.Windows.Forms;

namespace Teltarex.ImportProjectTemplate
{
    public class ProjectTemplateImporter
    {
        public readonly IImportProjectUtils iImportProjectUtils;

        public ProjectTemplateImporter(IImportProjectUtils importProjectUtils)
        {
            iImportProjectUtils = importProjectUtils;
        }

        public bool Import(string projectTemplateFilePath, string saveFolderName, string saveSubFolderName)
        {
            // Verify whether it's a valid project template zip file or not
            if (!ValidateProjectTemplate(projectTemplateFilePath))
            {
                return false;
            }

            var saveFilePath = GetProjectTemplateSaveFileName(projectTemplateFilePath, saveFolderName, saveSubFolderName);

            if (!CheckIfProjectTemplateAlreadyExists(saveFilePath))
            {
                return false;
            }

            // FileCopy either returns true or throws, so its result is not needed here; any
            // exception goes to the caller.
            iImportProjectUtils.FileCopy(projectTemplateFilePath, saveFilePath);

            return true;
        }

        private string GetProjectTemplateSaveFileName(string projectTemplateFilePath, string saveFolderName, string saveSubFolderName)
        {
            var saveFileName = string.Empty;

            string myDocumentsProjectTemplateFolder = iImportProjectUtils.GetMyDoumentsProjectTemplateFolder();

            if (saveFolderName == Resources.Root_ProjectTemplate_Folder_Code)
            {
                // Root_ProjectTemplate_Folder_Code =  (Root Folder)
                // If installation path is 'C:\Program Files (x86)\\Teltarex\Studio\7.0\ProjectTemplates'
                // then GetMyDoumentsProjectTemplateFolder() returns 'C:\Users\{user}\Documents\TELTAREX Studio\7.0\ProjectTemplates'
                // if save folder is specified as 'Root Folder' then set saveFileName as 'C:\Users\{user}\Documents\TELTAREX Studio\7.0\ProjectTemplates'
                saveFileName = myDocumentsProjectTemplateFolder;
            }
            else
            {
                // Project template save folder path: C:\Users\{user}\Documents\TELTAREX Studio\7.0\ProjectTemplates\{SaveFolderName}
                // Example: C:\Users\{user}\Documents\TELTAREX Studio\7.0\ProjectTemplates\Trainings
                saveFileName = Path.Combine(myDocumentsProjectTemplateFolder, saveFolderName);
            }

            // Path.Combine returns its second argument alone when that argument is rooted, so a
            // rooted subfolder name replaces the folder built so far.
            if (!string.IsNullOrEmpty(saveSubFolderName))
            {
                // If SubFolderName is specified then combine it to previously formed partial SaveFilePath
                // Example: C:\Users\{user}\Documents\TELTAREX Studio\7.0\ProjectTemplates\Trainings\{saveSubFolderName}
                saveFileName = Path.Combine(saveFileName, saveSubFolderName);
            }

            // The source file is checked only after the path is built; a missing file throws
            // rather than returning false.
            if (!File.Exists(projectTemplateFilePath))
            {
                throw new FileNotFoundException(projectTemplateFilePath);
            }

            // Example: with folder "Trainings", subfolder "Boards" and source C:\t\my.zip, the
            // result is {per-user template folder}\Trainings\Boards\my.zip, which keeps the source
            // file name.
            var projectTemplateName = Path.GetFileName(projectTemplateFilePath);
            return Path.Combine(saveFileName, projectTemplateName);
        }

        /// <summary>
        /// Returns true when it is fine to write, meaning the file is absent or the user chose to
        /// overwrite. The dialog returns the caption of the pressed button as a string, so the
        /// reply is compared with "Cancel", and any other reply counts as overwrite.
        /// </summary>
        private bool CheckIfProjectTemplateAlreadyExists(string saveFilePath)
        {
            if (File.Exists(saveFilePath))
            {
                IDialogService dialogService = ATServiceProvider.DialogService;
                // Starting from Cancel means that, without a dialog service, an existing file is
                // left alone and the import stops.
                string dialogResult = DialogResult.Cancel.ToString();

                // ShowDialog() returns String as a result, not DialogResult. Let us handle it...
                if (dialogService != null)
                {
                    dialogResult = (string)dialogService.ShowDialog
                    (null,
                     string.Format("File: {0} already exists. Do you wish to overwrite?", saveFilePath),
                     ATServiceProvider.StudioInfoService.DisplayName,
                     new string[] { DialogResult.OK.ToString(), DialogResult.Cancel.ToString() },
                     ObvaFen.Services.DialogIcon.QuestionMark);
                }

                if (DialogResult.Cancel.ToString() == dialogResult)
                {
                    return false;
                }
            }

            return true;
        }

        private bool ValidateProjectTemplate(string projectTemplateFilePath)
        {
            bool invalidTemplateFile = !iImportProjectUtils.ValidateProjectTemplate(projectTemplateFilePath);

            // The error dialog appears only when a dialog service exists, but an invalid file
            // returns false either way.
            if (invalidTemplateFile)
            {
                IDialogService dialogService = ATServiceProvider.DialogService;
                if (dialogService != null)
                {
                    dialogService.ShowDialog
                    (null,
                     string.Format("File: {0} is an unsupported project template file", projectTemplateFilePath),
                     ATServiceProvider.StudioInfoService.DisplayName,
                     null,
                     ObvaFen.Services.DialogIcon.Error);
                }
                return false;
            }

            return true;
        }
    }
}
