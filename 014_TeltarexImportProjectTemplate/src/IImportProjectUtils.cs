/*
 * Declares the file-system and shell operations that the template import relies on, so
 * ProjectTemplateImporter and the dialog use them through this abstraction, which
 * ProjectImporterUtils implements.
 */
using System.Collections.Generic;

namespace Teltarex.ImportProjectTemplate
{
    public interface IImportProjectUtils
    {
        IEnumerable<string> GetProjectTemplateSubFolders(string projectTemplateFolder);

        string GetInstalledProjectTemplateFolder();

        string GetMyDoumentsProjectTemplateFolder();

        string GetCurrentInstallationDirectory();

        bool FileCopy(string projectTemplateFilePath, string destinationFilePath);

        bool ValidateProjectTemplate(string projectTemplateFilePath);
    }
}
