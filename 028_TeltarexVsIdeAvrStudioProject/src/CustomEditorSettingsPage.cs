/*
 * Implements a Tools Options page whose three boolean properties the DialogPage base persists.
 * After settings load from storage and before each apply is passed to the base, UpdateValues
 * copies the properties into CustomEditorSettingsContainer. Other code can then read them without
 * the page. The page's window is a CustomEditorSettingsControl that edits these properties
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project
{
    /// <summary>
    /// This class represents the Options dialog page. This dialog appears under the Tools->Options node
    /// of the main VS IDE. This serves as storage for the persistant values of this extension. 
    /// </summary>

    [Guid("2B116EB4-C82C-40A7-B05C-84CB084B83AC")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [PackageRegistration( UseManagedResourcesOnly = true )]
    public class CustomEditorSettingsPage : DialogPage
    {
        private bool _RemoveTrailingWhiteSpaces;
        private bool _supportEncodingConversion = true;

        private bool _showErrorListbyDefault = true;
      
        /// <summary>
        /// Replaced by a new control each time Window is read.
        /// </summary>
        private CustomEditorSettingsControl _customEditorSettingsControl;

        public CustomEditorSettingsPage()
        {
            // Defaults used until stored values are loaded: trailing whitespace is kept, encoding
            // conversion is on and the error list is shown.
            _RemoveTrailingWhiteSpaces = false;
            _supportEncodingConversion = true;
            _showErrorListbyDefault = true;
        }

        /// <summary>
        /// All three properties share the same category and display name and differ only in
        /// description.
        /// </summary>
        [Category("Text Editor")]
        [DisplayName("Custom Settings")]
        [Description("Remove trailing whitespaces")]
        public bool RemoveTrailingWhiteSpaces
        {
            get 
            { 
                return _RemoveTrailingWhiteSpaces;
            }
            set
            {
                _RemoveTrailingWhiteSpaces = value;
            }
        }

        [Category("Text Editor")]
        [DisplayName("Custom Settings")]
        [Description("Support Encoding Conversion")]
        public bool SupportEncodingConversion
        {
            get
            {
                return _supportEncodingConversion;
            }
            set
            {
                _supportEncodingConversion = value;
            }
        }

        [Category("Text Editor")]
        [DisplayName("Custom Settings")]
        [Description("Show Error List When Only Warnings Are Present")]
        public bool ShowErrorListbyDefault
        {
            get
            {
                return _showErrorListbyDefault;
            }
            set
            {
                _showErrorListbyDefault = value;
            }
        }

        /// <summary>
        /// Any exception from loading is swallowed. If the base load throws, UpdateValues is
        /// skipped, so the container keeps earlier values or lacks the keys.
        /// </summary>
        public override void LoadSettingsFromStorage()
        {
            try
            {
                base.LoadSettingsFromStorage();
                 //Update all Required Values
                UpdateValues();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The container is updated before base.OnApply persists the page. If that update throws,
        /// the user sees a warning, CancelNoNavigate keeps the dialog on this page and the base
        /// apply never runs.
        /// </summary>
        protected override void OnApply(PageApplyEventArgs e)
        { 
            try
            {
                 //Update all Required Values
                UpdateValues(); 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Invalid CustomEditor Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                return;
            }           
            base.OnApply(e);
        }

        /// <summary>
        ///  The Save method saves this page's settings to the persistant store. This is called by Visual Studio when the user exits
        ///  the IDE
        /// </summary>
        public override void SaveSettingsToStorage()
        {
            base.SaveSettingsToStorage();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override IWin32Window Window
        {
            // Builds a new control on every read and passes this page, so the check boxes read and
            // write these properties directly.
            get
            {
                _customEditorSettingsControl = new CustomEditorSettingsControl(this);
                _customEditorSettingsControl.Location = new Point(0, 0);
                return _customEditorSettingsControl;
            }
        }

        /// <summary>
        /// This method updates all the values that needs to be saved from the UI.
        /// </summary>
        private void UpdateValues()
        {
            // Keys come from the container's constants, so readers of those names get these
            // values.
            CustomEditorSettingsContainer.SetPropertyValue(CustomEditorSettingsContainer.RemoveTrailingWhiteSpace, RemoveTrailingWhiteSpaces);
            CustomEditorSettingsContainer.SetPropertyValue(CustomEditorSettingsContainer.SupportEncodingConversion, SupportEncodingConversion);
            CustomEditorSettingsContainer.SetPropertyValue(CustomEditorSettingsContainer.ShowErrorListbyDefault, ShowErrorListbyDefault);
        }
    }
}
