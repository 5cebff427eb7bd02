/*
 * Shows the three editor options as check boxes bound to a CustomEditorSettingsPage. On load it
 * copies the page's values into the boxes, and each click copies one box back into the page.
 * Values reach CustomEditorSettingsContainer only when the page later loads or applies.
 */
using System;
using System.Windows.Forms;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public partial class CustomEditorSettingsControl : UserControl
    {
        /// <summary>
        /// May be null, in which case loading and every click handler do nothing.
        /// </summary>
        CustomEditorSettingsPage EditorSettingsPage = null;
        public CustomEditorSettingsControl(CustomEditorSettingsPage customEditorSettingsPage)
        {
            EditorSettingsPage = customEditorSettingsPage;
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each Load, so a freshly built control always shows the page's current values.
        /// </summary>
        private void CustomEditorSettingsControl_Load(object sender, EventArgs e)
        {
            if (EditorSettingsPage != null)
            {
                RemoveWhiteSpace.Checked = EditorSettingsPage.RemoveTrailingWhiteSpaces;
                FileEncodingConversion.Checked = EditorSettingsPage.SupportEncodingConversion;
                ShowErrorListbyDefault.Checked = EditorSettingsPage.ShowErrorListbyDefault;
            }
        }

        /// <summary>
        /// Click is raised after Checked has toggled, so this reads the new state.
        /// </summary>
        private void RemoveWhiteSpace_Click(object sender, EventArgs e)
        {
            if (EditorSettingsPage != null)
            {
                EditorSettingsPage.RemoveTrailingWhiteSpaces = RemoveWhiteSpace.Checked;
            }
        }

        private void FileEncodingConversion_Click(object sender, EventArgs e)
        {
            if (EditorSettingsPage != null)
            {
                EditorSettingsPage.SupportEncodingConversion = FileEncodingConversion.Checked;
            }
        }

        private void ShowErrorListbyDefault_Click(object sender, EventArgs e)
        {
            if (EditorSettingsPage != null)
            {
                EditorSettingsPage.ShowErrorListbyDefault = ShowErrorListbyDefault.Checked;
            }
        }
    }
}
