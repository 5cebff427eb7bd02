/*
 * Supplies the property-grid editor for the status log folder. It opens the folder browser as a
 * modal dialog with a resource prompt, starting in My Documents.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ObvaFen.Services.Impl;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel;

namespace Teltarex.Common.StatusService
{
    public class StatusLogFolderPathEditor : FolderNameEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        protected override void InitializeDialog(FolderNameEditor.FolderBrowser folderBrowser)
        {
            folderBrowser.Description = Resources.SelectFolderPathForStatusReportLogFile;
            folderBrowser.StartLocation = FolderNameEditor.FolderBrowserFolder.MyDocuments;
            // RestrictToFilesystem keeps virtual shell folders out of the choice, so the selection
            // is a real directory path.
            folderBrowser.Style = FolderNameEditor.FolderBrowserStyles.RestrictToFilesystem;

            base.InitializeDialog(folderBrowser);
        }
    }
}
