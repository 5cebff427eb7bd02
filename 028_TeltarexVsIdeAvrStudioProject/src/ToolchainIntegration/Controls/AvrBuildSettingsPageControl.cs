/*
 * A WinForms page for editing project build settings: either an external makefile with build and
 * clean command lines, or an artifact type (executable or static library) and an artifact name.
 * The public properties read and write the child controls directly, and nearly every edit raises
 * BuildDataChanged so the host can pick up the new values. The artifact name is edited without its
 * extension; the extension comes from ReferenceOutputFileName or from BuildArtifact.Extension
 * after a type change, and the OutputFile getter appends it. BuildArtifact must be assigned before
 * Load, because the Load handler and the name checks use it without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ObvaFen.Framework;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.UI;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.BuildArtifact;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Utils;

using Teltarex.VsIde.AvrStudio.Project.Management.LocalResources;
using System.Windows.Forms.Integration;

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    public partial class AvrBuildSettingsPageControl : UserControl, IProjectPropertiesStatus
    {
        /// <summary>
        /// Filter for the makefile browse dialog, showing every file.
        /// </summary>
        const string AllFilesFilter = "All Files (*.*)|*.*";
        #region Private Members

        /// <summary>
        /// Created in the Load handler, docked at the top with a height of 18, to host the
        /// configuration manager control.
        /// </summary>
        private ElementHost _configManagerctrlHost;
        private ConfigurationManagerFromPropertiesControl _configManagerControl;

        /// <summary>
        /// Full reference file name including its extension; it supplies the extension and the
        /// fallback name used by RestorePreviousFileName.
        /// </summary>
        private string _referenceOutputFileName = string.Empty;
        /// <summary>
        /// Extension as returned by Path.GetExtension, leading dot included; empty until
        /// ReferenceOutputFileName is set or the artifact type changes.
        /// </summary>
        private string _outputFileExtn = string.Empty;

        /// <summary>
        /// Characters rejected as they are typed in the artifact name box; TextChanged separately
        /// checks the full name against Path.GetInvalidFileNameChars.
        /// </summary>
        private readonly List<char> _invalidCharList = new List<char> { '*', '\\', '/', ':', '?', '"', '<', '>', '|', '#', '$', '%', '^', '&', ';' };

        /// <summary>
        /// Written into the clean command-line box when the external makefile is switched on and
        /// that box is empty.
        /// </summary>
        static string DefaultCleanTarget
        {
            get
            {
                return "clean";
            }
        }

        /// <summary>
        /// Written into the build command-line box when the external makefile is switched on and
        /// that box is empty.
        /// </summary>
        static string DefaultBuildTarget
        {
            get
            {
                return "all";
            }
        }

        #endregion

        #region Public Properties
        public AvrBuildSettingsPageControl()
        {
            using (new MemoryPressureReliever())
            {
                this.InitializeComponent();
            }
            
            // Binding the list selects its first entry; if SelectedIndexChanged fires here,
            // BuildArtifact is still null, so the handler only raises BuildDataChanged.
            cmbBuildOutputTypes.DataSource = new AvrBuildOutputTypes();
        }

        /// <summary>
        /// Required by Load, the type combo handler, ValidateFileName and RestorePreviousFileName.
        /// </summary>
        public IAsBuildArtifact BuildArtifact { get; set; }

        public event EventHandler BuildDataChanged;
        public string ProjectPath { get; set; }
        public bool UsesExternalMakeFile
        {
            get { return checkBoxExternalMakefile.Checked; }
            // Changing the value fires CheckStateChanged, which toggles the dependent fields and
            // raises BuildDataChanged.
            set { checkBoxExternalMakefile.Checked = value; }
        }
        public string ExternalMakeFilePath
        {
            get { return textBoxExternalMakefile.Text; }
            set { textBoxExternalMakefile.Text = value; }
        }

        public string BuildTarget
        {
            get { return textBoxBuildTarget.Text; }
            set { textBoxBuildTarget.Text = value; }
        }

        public string CleanTarget
        {
            get { return textBoxCleanTarget.Text; }
            set { textBoxCleanTarget.Text = value; }
        }

        /// <summary>
        /// Converts between the combo's display name and the internal artifact name; the getter
        /// needs an item to be selected, and the setter can fire SelectedIndexChanged.
        /// </summary>
        public string OutputType
        {
            get { return ArtifactDisplayNameConverter.DisplayNameToArtifactName(cmbBuildOutputTypes.SelectedItem.ToString()); }
            set { cmbBuildOutputTypes.SelectedItem = ArtifactDisplayNameConverter.ArtifactNameToDisplayName(value);  }
        }

        /// <summary>
        /// Getter appends the extension, e.g. "Demo" with ".elf" gives "Demo.elf".
        /// </summary>
        public string OutputFile
        {
            get { return (textBoxOutputFileName.Text + _outputFileExtn); }
            // Removes the first occurrence of the extension only when it is not at index 0:
            // "Demo.elf" becomes "Demo", while ".elf" stays. With an empty extension IndexOf
            // returns 0, so nothing is removed.
            set
            {
                textBoxOutputFileName.Text = value;
                var extensionIndex = textBoxOutputFileName.Text.IndexOf(_outputFileExtn);

                if (extensionIndex > 0)
                {
                    textBoxOutputFileName.Text = textBoxOutputFileName.Text.Remove(extensionIndex, _outputFileExtn.Length);
                }
            }
        }

        public string ReferenceOutputFileName
        {
            get { return _referenceOutputFileName; }
            set
            {
                _referenceOutputFileName = value;
                // The extension is derived from the new reference name at once, so later
                // OutputFile reads use it.
                UpdateDefaultFileExtension();
            }
        }

        #endregion

        #region IProjectPropertiesStatus METHODS

        /// <summary>
        /// True shows the disabled-properties message; false clears it and hides the control.
        /// </summary>
        public void EnableStatusControl(bool status)
        {
            if (status)
            {
                statusControl.statusText.Text = Resources.ProjectPropertiesDisabledStatus;
                statusControl.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                statusControl.statusText.Text = "";
                statusControl.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        #endregion

        #region Private functions

        private void AvrBuildSettingsPageControl_Load(object sender, EventArgs e)
        {
            // Any output type other than StaticLibrary is stored as Executable.
            BuildArtifact.ArtifactType = (OutputType == "StaticLibrary" ? "StaticLibrary" : "Executable");
            // Lock down the fields the user should not be able to edit
            if (!BuildArtifact.AllowArtifactChange)
            {
                cmbBuildOutputTypes.Enabled = false;
            }

            using (new MemoryPressureReliever())
            {
                _configManagerctrlHost = new ElementHost()
                {
                    Dock = DockStyle.Top,
                    Height = 18
                };
                Controls.Add(_configManagerctrlHost);

                _configManagerControl = new ConfigurationManagerFromPropertiesControl();
                _configManagerControl.InitializeComponent();
                _configManagerctrlHost.Child = _configManagerControl;
            }
        }

        private void buttonBrowseExternalMakefile_Click(object sender, EventArgs e)
        {
            using (var fileBrowser = new OpenFileDialog())
            {
                fileBrowser.Filter = AllFilesFilter;
                try
                {
                    // Starts in the folder of the current makefile; falls back to ProjectPath when
                    // the text is blank, when GetDirectoryName returns null, or when it throws on
                    // an unusable path.
                    fileBrowser.InitialDirectory = !string.IsNullOrWhiteSpace(textBoxExternalMakefile.Text) ? Path.GetDirectoryName(textBoxExternalMakefile.Text) ?? this.ProjectPath : this.ProjectPath;
                }
                catch (System.Exception)
                {
                    fileBrowser.InitialDirectory = this.ProjectPath;
                }

                if (fileBrowser.ShowModal() == DialogResult.OK)
                {
                    // Setting the path also fires the text box's TextChanged, so listeners may
                    // receive BuildDataChanged twice.
                    ExternalMakeFilePath = fileBrowser.FileName;
                    if (BuildDataChanged != null)
                    {
                        BuildDataChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// External makefile mode enables the makefile and command-line fields and disables the
        /// build artifact group; turning it off does the reverse.
        /// </summary>
        private void checkBoxExternalMakefile_CheckStateChanged(object sender, EventArgs e)
        {
            buttonBrowseExternalMakefile.Enabled = textBoxExternalMakefile.Enabled = this.UsesExternalMakeFile;
            textBoxBuildTarget.Enabled = textBoxCleanTarget.Enabled = this.UsesExternalMakeFile;

            this.BuildOutputGroup.Enabled = !this.UsesExternalMakeFile;
            if (this.UsesExternalMakeFile)
            {
                if (string.IsNullOrEmpty(textBoxBuildTarget.Text))
                {
                    // Filling a default fires TextChanged, which raises BuildDataChanged in
                    // addition to the raise below.
                    textBoxBuildTarget.Text = DefaultBuildTarget;
                }
                if (string.IsNullOrEmpty(textBoxCleanTarget.Text))
                {
                    textBoxCleanTarget.Text = DefaultCleanTarget;
                }
            }
            if (BuildDataChanged != null)
            {
                BuildDataChanged(this, EventArgs.Empty);
            }
        }

        private void textBoxExternalMakefile_TextChanged(object sender, EventArgs e)
        {
            RaiseBuildDataChanged();
        }

        /// <summary>
        /// Names with invalid file-name characters go to ValidateFileName, which restores the
        /// previous name. Otherwise the event is raised only for a real name: an empty box with
        /// ".elf" gives OutputFile ".elf", equal to the extension, so nothing is raised.
        /// </summary>
        private void textBoxOutputFileName_TextChanged(object sender, EventArgs e)
        {
            if (this.OutputFile.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                ValidateFileName();
            }
            else if (this.OutputFile.Length > 0 && !string.Equals(this.OutputFile, _outputFileExtn))
            {
                this.RaiseBuildDataChanged();
            }
        }

        /// <summary>
        /// Rebuilds the name for the chosen type: StaticLibrary adds ArtifactOutputPrefix when
        /// missing, Executable strips it.
        /// </summary>
        private void cmbBuildOutputTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            var fileName = this.OutputFile;
            fileName = Path.GetFileNameWithoutExtension(this.OutputFile);

            var senderComboBox = sender as ComboBox;
            if (senderComboBox != null && BuildArtifact != null)
            {
                if (senderComboBox.SelectedItem.ToString() == ArtifactDisplayNameConverter.ArtifactNameToDisplayName("StaticLibrary"))
                {
                    BuildArtifact.ArtifactType = "StaticLibrary";

                    if (!fileName.StartsWith(BuildArtifact.ArtifactOutputPrefix))
                    {
                        fileName = BuildArtifact.ArtifactOutputPrefix + fileName;
                    }
                }
                else if (senderComboBox.SelectedItem.ToString() == ArtifactDisplayNameConverter.ArtifactNameToDisplayName("Executable"))
                {
                    if (fileName.StartsWith(BuildArtifact.ArtifactOutputPrefix))
                    {
                        fileName = fileName.Substring(BuildArtifact.ArtifactOutputPrefix.Length);
                    }

                    // The type is set before reading BuildArtifact.Extension below, so the
                    // extension matches the new type.
                    BuildArtifact.ArtifactType = "Executable";
                }

                OutputType = BuildArtifact.ArtifactType;
                // The new extension is stored before OutputFile is assigned, so the setter and
                // later getters use it.
                LabelOutputFileExtn.Text = _outputFileExtn = BuildArtifact.Extension;
                OutputFile = fileName;
            }
            
            RaiseBuildDataChanged();
        }

        private void RaiseBuildDataChanged(object sender, EventArgs e)
        {
            RaiseBuildDataChanged();
        }

        private void RaiseBuildDataChanged()
        {
            if (BuildDataChanged != null)
            {
                BuildDataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Restores the previous name for rejected input; otherwise strips a typed extension and,
        /// for a static library, adds the prefix. Changing the text re-enters TextChanged.
        /// </summary>
        public void ValidateFileName()
        {
            var dialogService = ATServiceProvider.DialogService;

            // && binds tighter than ||. Restore when the text starts with "." and is not exactly
            // the extension, when the name part is empty, or when the name holds an invalid
            // file-name character. For example, ".foo" is rejected.
            if (!string.Equals(this.textBoxOutputFileName.Text, _outputFileExtn) && this.textBoxOutputFileName.Text.StartsWith(".") ||   //File name startswith . but isnt just .
                    this.OutputFile.Length <= 0 || string.Equals(this.OutputFile, _outputFileExtn) ||
                    this.OutputFile.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                RestorePreviousFileName();
            }
            else
            {
                // E.g. "Demo.elf" with extension ".elf" shows a notice and leaves "Demo".
                if (!string.IsNullOrEmpty(_outputFileExtn) && this.textBoxOutputFileName.Text.EndsWith(_outputFileExtn))
                {
                    dialogService.ShowDialog(null, "File extension will be taken by default. No need to specify it explicitly!", ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Ok, DialogIcon.Information, DialogButton.Ok);
                    try
                    {
                        this.textBoxOutputFileName.Text = Path.GetFileNameWithoutExtension(this.textBoxOutputFileName.Text);
                    }
                    catch
                    {
                        RestorePreviousFileName();
                    }
                }

                // Text that the prefix itself contains, such as its first letters while typing it,
                // or an empty box, gets no prefix added.
                if (BuildArtifact.ArtifactType != null &&
                    BuildArtifact.ArtifactType == "StaticLibrary" &&
                    !this.textBoxOutputFileName.Text.StartsWith(BuildArtifact.ArtifactOutputPrefix) && !BuildArtifact.ArtifactOutputPrefix.Contains(this.textBoxOutputFileName.Text))
                {
                    dialogService.ShowDialog(null, "The output name for static library would always be prefixed with lib", ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Ok, DialogIcon.Information, DialogButton.Ok);
                    this.textBoxOutputFileName.Text = BuildArtifact.ArtifactOutputPrefix + this.textBoxOutputFileName.Text;
                    // Moves the caret after the added prefix so typing continues at the end.
                    this.textBoxOutputFileName.SelectionStart = this.textBoxOutputFileName.Text.Length;
                    this.textBoxOutputFileName.ScrollToCaret();
                }
            }
        }

        /// <summary>
        /// Rebuilds the name from ReferenceOutputFileName without its extension, then fits it to
        /// the current type: a static library gains ArtifactOutputPrefix when missing, otherwise a
        /// leading "lib" is dropped, so "libDemo.a" becomes "Demo".
        /// </summary>
        private void RestorePreviousFileName()
        {
            ATServiceProvider.DialogService.ShowDialog(null, "Invalid File Name. Previous file name will be retained.", ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Ok, DialogIcon.Information, DialogButton.Ok);
            this.OutputFile = Path.GetFileNameWithoutExtension(_referenceOutputFileName);
            if (this.OutputType == "StaticLibrary")
            {
                if (!_referenceOutputFileName.StartsWith(BuildArtifact.ArtifactOutputPrefix))
                {
                    this.OutputFile = BuildArtifact.ArtifactOutputPrefix + Path.GetFileNameWithoutExtension(_referenceOutputFileName);
                }
            }
            else
            {
                //remove the lib if it is there
                if (Path.GetFileNameWithoutExtension(_referenceOutputFileName).StartsWith("lib"))
                {
                    this.OutputFile = Path.GetFileNameWithoutExtension(_referenceOutputFileName).Substring(3);
                }
            }
        }

        /// <summary>
        /// On an exception the previous extension is kept; for a name without an extension the
        /// result is empty and the label keeps its earlier text.
        /// </summary>
        private void UpdateDefaultFileExtension()
        {
            try
            {
                this._outputFileExtn = Path.GetExtension(_referenceOutputFileName);
            }
            catch (System.Exception e)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(21510, StatusSeverity.Error, "Invalid Output File name", e));
            }

            if (!string.IsNullOrEmpty(_outputFileExtn))
            {
                this.LabelOutputFileExtn.Text = this._outputFileExtn;
            }
        }

        private void textBoxOutputFileName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_invalidCharList.Contains(e.KeyChar))
            {
                // Marking the key as handled discards the character before it reaches the box.
                e.Handled = true;
                ATServiceProvider.DialogService.ShowDialog(null,
                    "Artifact Name cannot contain any of the following characters \r\n* \\ / : ? \" < > | # $ % ^ &  ; ",
                    ATServiceProvider.StudioInfoService.DisplayName,
                    DialogButtonSet.Ok,
                    DialogIcon.Information);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 opens the build options help topic; returning true stops further handling of the
            // key.
            if (keyData == Keys.F1)
            {
                global::ObvaFen.Utilities.Shell.ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Project.BuildOption");
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void textBoxBuildTarget_TextChanged(object sender, EventArgs e)
        {
            RaiseBuildDataChanged();
        }

        private void textBoxCleanTarget_TextChanged(object sender, EventArgs e)
        {
            RaiseBuildDataChanged();
        }
        #endregion
    }

    /// <summary>
    /// Display names in a fixed order, Executable then StaticLibrary, so a fresh binding selects
    /// Executable.
    /// </summary>
    public class AvrBuildOutputTypes : List<string>
    {
        public AvrBuildOutputTypes()
            : base(2)
        {
            this.Add(ArtifactDisplayNameConverter.ArtifactNameToDisplayName("Executable"));
            this.Add(ArtifactDisplayNameConverter.ArtifactNameToDisplayName("StaticLibrary"));
        }
    }
}
