using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ObvaFen.Framework;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Utils;
using ProjectImport.Core.Framework;
using ProjectImporter.Core;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.UI
{
    /// <summary>
    /// Wizard page that takes the AVR Studio 4 .aps file and the destination solution folder, and
    /// writes them into the ConversionSettings given to the constructor.
    /// </summary>
    public class Avr4ProjectSelectionPage : UserControl, IAvrWizardPage<AvrWizardState>
    {
        #region Events

        /// <summary>
        /// Event to intiate UI changes in wizard when page is moved to 
        /// background because it is not collecting any user input
        /// </summary>
        public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged;

        /// <summary>
        /// Event to intiate UI changes in wizard when Previous button status is changed
        /// </summary>
        public event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged = delegate { };

        /// <summary>
        /// Event to request navigation to another wizard page
        /// </summary>
        public event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage = delegate { };

        /// <summary>
        /// Event to intiate UI changes in wizard when Finish button status is changed
        /// </summary>
        public event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged;

        /// <summary>
        /// Event to intiate UI changes in wizard when Next button status is changed
        /// </summary>
        public event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged;

        #endregion

        #region Local Variables

        private const string avr4ProjectFilter = "AVR Studio 4 Project (*.aps)|*.aps";
        private const string allFilesFilter = "All Files (*.*)|*.*";
        private string _avrstudioDocumentPath;
        private ConversionSettings conversionSettings;
        private readonly IEnumerable<char> _invalidPathChars = Path.GetInvalidPathChars();

        private IContainer components;
        private GroupBox groupBoxSource;
        private GroupBox groupBoxDestination;
        private TextBox textBoxSolutionFolderPath;
        private Button buttonBrowseSolutionFolder;
        private Label label2;
        private Panel panelTop;
        private TextBox textBoxAvr4ProjectLocation;
        private Button buttonBrowseAvr4ProjectPath;
        private Label label1;

        #endregion

        #region Constructors

        public Avr4ProjectSelectionPage(ConversionSettings conversionSettings)
        {
            InitializeComponent();
            this._avrstudioDocumentPath = DirectoryHelper.GetProjectsLocation();
            this.conversionSettings = conversionSettings; 
        }

        #endregion

        #region IAvrWizardPage Methods

        /// <summary>
        /// Intialize wizard with previous collected selections
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Load page
        /// </summary>
        public void LoadPage()
        {
        }

        /// <summary>
        /// Refreshes the current page; this is invoked when page is not disposed and return 
        /// later because of cancel from confiration page.
        /// </summary>
        public void RefreshPage()
        {
        }

        /// <summary>
        /// Called everytime when user navigates away from this page
        /// If this wizard page is a final page, i.e. call to finish the wizard,
        /// then this is last chance to collect all required data before wizard is
        /// closed
        /// </summary>
        /// <param name="reason">
        /// Reason why navigation or operation is to be cancelled
        /// </param>
        /// <returns>
        /// True if not to stop at this page or navigate away; if returns false,
        /// field reason is considered as why this is not acceptable to navigate
        /// away or finish wizard operation.
        /// </returns>
        public bool TryLeavePage(out string reason)
        {
            // Ask wizard state to store the collected data by this page
            if (!ValidateAndAcceptUserInput(out reason))
            {
                // Location of the project is invalid
                return false;
            }

            // conversionSettings has already been updated by this point, so if this check returns
            // false the page stays open with the new settings kept.
            reason = string.Empty;
            return Prerequisite.VerifyIfSolutionExistAndNeedToContinue();
        }

        /// <summary>
        /// Raise an event that notifies wizard that its in background-op
        /// </summary>
        private void RaiseWizardPageBackgroupOperationStatusChanged()
        {
            // This event has no empty default handler, unlike the Previous and Navigate events, so
            // it must be checked for null before raising.
            if (WizardPageBackgroupOperationStatusChanged != null)
            {
                WizardPageBackgroupOperationStatusChanged(this, null);
            }
        }

        /// <summary>
        /// Programatically move focus to first editable control on the wizard page
        /// </summary>
        public void SetFocusToDefaultControl()
        {
        }


        #endregion

        #region WizardNavigationEvents

        /// <summary>
        /// Method to raise finish button status change event
        /// </summary>
        private void RaiseWizardFinishAllowedStatusChanged()
        {
            // Checked for null for the same reason: no default handler is attached at declaration.
            if (WizardFinishAllowedStatusChanged != null)
            {
                WizardFinishAllowedStatusChanged(this, null);
            }
        }

        /// <summary>
        /// Method to raise next button status change event
        /// </summary>
        private void RaiseWizardNextAllowedStatusChanged()
        {
            if (WizardNextAllowedStatusChanged != null)
            {
                WizardNextAllowedStatusChanged(this, null);
            }
        }

        #endregion

        #region Local Methods


        /// <summary>
        /// Validate the user input and store it in the conversion settings
        /// </summary>
        /// <remarks>
        /// We are saving the data while validating.
        /// </remarks>   
        private bool ValidateAndAcceptUserInput(out string reason)
        {

            // The source file is checked before the destination. A failure returns false with
            // focus moved to the field at fault.
            if (string.IsNullOrEmpty(this.textBoxAvr4ProjectLocation.Text))
            {
                this.textBoxAvr4ProjectLocation.Focus();
                reason = "Enter AVR Studio4 Project ";
                return false;
            }
            if (!File.Exists(this.textBoxAvr4ProjectLocation.Text))
            {
                this.textBoxAvr4ProjectLocation.Focus();
                reason = "AVR Studio4 Project Does not exist";
                return false;
            }
            else
            {
                // SourceProjectPath is stored before the destination is checked, so it persists
                // even if a later check fails.
                conversionSettings.SourceProjectPath = this.textBoxAvr4ProjectLocation.Text;
            }

            if (string.IsNullOrEmpty(this.textBoxSolutionFolderPath.Text))
            {
                this.textBoxSolutionFolderPath.Focus();
                reason = "Enter " + Installation.ProductNameAndMajorVersion + " Solution Path ";
                return false;
            }

            if (!ProjectCreationValidator.ValidateProjectLocation(this.textBoxSolutionFolderPath.Text))
            {
                this.textBoxSolutionFolderPath.Focus();
                reason = Resources.LocationPathInvalid;
                return false;
            }
            var solutionFolderPath = this.textBoxSolutionFolderPath.Text;
            var avrfilepath = Path.GetDirectoryName(this.textBoxAvr4ProjectLocation.Text);
            // The comparison is an exact, case-sensitive string match. "C:\Proj" against
            // "C:\Proj\" or "c:\proj" counts as different, so the user is asked about copying.
            if (!avrfilepath.Equals(solutionFolderPath))
            {
                IDialogService dialogService = ATServiceProvider.DialogService;
                // If no dialog service is available, the copy goes ahead without asking.
                if (dialogService != null)
                {
                    object result = dialogService.ShowDialog(null,
                                                             "APS File location and Solution Folder are not same, files will be copied. Do you want to continue?",
                                                             ATServiceProvider.StudioInfoService.DisplayName,
                                                             DialogButtonSet.YesNo,
                                                             DialogIcon.Question,
                                                             DialogButton.Yes);
                    // A No answer, or no answer at all, keeps the user on this page with an empty
                    // reason.
                    if (result == null || !result.Equals(DialogButton.Yes))
                    {
                        this.textBoxSolutionFolderPath.Focus();
                        reason = string.Empty;
                        return false; 
                    }                     
                }
            }
            conversionSettings.AvrStudioSolutionPath = this.textBoxSolutionFolderPath.Text;
            // Worked example: when the folders match, "C:\Proj" gives "C:\Proj\". Otherwise,
            // solution "D:\Sol" and source "C:\Old\blink.aps" give "D:\Sol\blink\". The result
            // always ends with a separator.
            conversionSettings.ProjectPath = avrfilepath.Equals(solutionFolderPath) ? (this.textBoxSolutionFolderPath.Text + Path.DirectorySeparatorChar) : Path.Combine(conversionSettings.AvrStudioSolutionPath, Path.GetFileNameWithoutExtension(conversionSettings.SourceProjectPath)) + Path.DirectorySeparatorChar;
            // The solution and the project are both named after the .aps file name without its
            // extension.
            conversionSettings.SolutionName =  Path.GetFileNameWithoutExtension(conversionSettings.SourceProjectPath);
            conversionSettings.ProjectName = Path.GetFileNameWithoutExtension(conversionSettings.SourceProjectPath);  
            AssertFailures(conversionSettings);

            reason = string.Empty;
            return true;
        }

        private void AssertFailures(ConversionSettings _wizardUserData)
        {
        }

        private void buttonBrowseAvr4ProjectPath_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog mvwOpenPath = new OpenFileDialog())
            {
                // The .aps filter comes first so it is the default choice, with All Files offered
                // second.
                mvwOpenPath.Filter = avr4ProjectFilter + "|" + allFilesFilter;
                mvwOpenPath.InitialDirectory = this.textBoxAvr4ProjectLocation.Text;

                if (mvwOpenPath.ShowModal() == DialogResult.OK)
                {
                    string selectedPath = mvwOpenPath.FileName;
                    this.textBoxAvr4ProjectLocation.Text = selectedPath;
                    // The picked path is stored right away. It is written again from the text box
                    // when the page is left.
                    conversionSettings.SourceProjectPath = selectedPath;
                }
            }
        }

        private void buttonBrowseSolutionFolder_Click(object sender, EventArgs e)
        {
            IDialogService dialog_service = ATServiceProvider.DialogService;
            string path = null;
            try
            {
                // A failure is reported through the status service instead of being thrown. path
                // stays null, so the text box is left unchanged.
                path = dialog_service.ShowEnhancedFolderBrowserDialog("Select Solution Folder", this.textBoxSolutionFolderPath.Text);
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(new Status(1000, StatusSeverity.Error, ex.Message, ex));
            }
            if (path != null)
            {
                string dirName = path;
                this.textBoxSolutionFolderPath.Text = dirName;
                conversionSettings.AvrStudioSolutionPath = dirName;  
            }
        }

        /// <summary>
        /// This handler is wired to the project text box's TextChanged event. It fills the solution
        /// folder with the .aps directory only when the file exists and the folder box is still
        /// blank, so a folder the user typed is never overwritten.
        /// </summary>
        private void buttonBrowseAvr4ProjectPath_TextChange(object sender, EventArgs e)
        {
            if (File.Exists(textBoxAvr4ProjectLocation.Text))
            {
                if (string.IsNullOrWhiteSpace(textBoxSolutionFolderPath.Text))
                    textBoxSolutionFolderPath.Text = Path.GetDirectoryName(textBoxAvr4ProjectLocation.Text);
            }
        }
        #endregion

        #region IAvrWizardPage and IAvrWizardPageCustomization Implementation

        /// <summary>
        /// Gets the wizard state in which the values are stored between pages.
        /// </summary>
        public AvrWizardState State { get; set; }

        /// <summary>
        /// Gets the wizard page customizer providing wizard page customization.
        /// </summary>
        public WizardPageCustomizer WizardPageCustomizer { get; set; }

        #endregion

        #region IAvrWizardPageCustomization
        /// <summary>
        /// Initializes the wizard page with the given state.
        /// </summary>
        /// <param name="state">The new wizard state associated to the wizard.</param>
        public void Initialize(AvrWizardState state)
        {
            this.State = state;
        }

        /// <summary>
        /// Gets the customization object describing the styling for the wizard page.
        /// </summary>
        /// <returns>A description based on the wizard page customization properties.</returns>
        public WizardPageCustomizer GetWizardPageCustomizer()
        {
            // The Next button is labelled "C&onvert >" because leaving this page starts the
            // conversion.
            return new WizardPageCustomizer("Import AVR Studio 4 Project", "",
                true, true, false, true, "< &Previous", "C&onvert >", "&Finish", "&Cancel");
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBoxSource = new GroupBox();
            this.panelTop = new Panel();
            this.textBoxAvr4ProjectLocation = new TextBox();
            this.label1 = new Label();
            this.buttonBrowseAvr4ProjectPath = new Button();
            this.groupBoxDestination = new GroupBox();
            this.textBoxSolutionFolderPath = new TextBox();
            this.buttonBrowseSolutionFolder = new Button();
            this.label2 = new Label();
            this.groupBoxSource.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.groupBoxDestination.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSource
            // 
            this.groupBoxSource.Controls.Add(this.panelTop);
            this.groupBoxSource.Controls.Add(this.buttonBrowseAvr4ProjectPath);
            this.groupBoxSource.Location = new Point(55, 53);
            this.groupBoxSource.Name = "groupBoxSource";
            this.groupBoxSource.Size = new Size(660, 76);
            this.groupBoxSource.TabIndex = 4;
            this.groupBoxSource.TabStop = false;
            this.groupBoxSource.Text = "Select AVR Studio 4 Project";
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.textBoxAvr4ProjectLocation);
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Location = new Point(3, 16);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(536, 43);
            this.panelTop.TabIndex = 4;
            // 
            // textBoxAvr4ProjectLocation
            // 
            this.textBoxAvr4ProjectLocation.Location = new Point(104, 12);
            this.textBoxAvr4ProjectLocation.Name = "textBoxAvr4ProjectLocation";
            this.textBoxAvr4ProjectLocation.Size = new Size(432, 20);
            this.textBoxAvr4ProjectLocation.TabIndex = 0;
            this.textBoxAvr4ProjectLocation.TextChanged += new EventHandler(this.buttonBrowseAvr4ProjectPath_TextChange);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(94, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "APS File Location:";
            // 
            // buttonBrowseAvr4ProjectPath
            // 
            this.buttonBrowseAvr4ProjectPath.Location = new Point(555, 28);
            this.buttonBrowseAvr4ProjectPath.Name = "buttonBrowseAvr4ProjectPath";
            this.buttonBrowseAvr4ProjectPath.Size = new Size(75, 23);
            this.buttonBrowseAvr4ProjectPath.TabIndex = 2;
            this.buttonBrowseAvr4ProjectPath.Text = "&Browse";
            this.buttonBrowseAvr4ProjectPath.UseVisualStyleBackColor = true;
            this.buttonBrowseAvr4ProjectPath.Click += new EventHandler(this.buttonBrowseAvr4ProjectPath_Click);
            // 
            // groupBoxDestination
            // 
            this.groupBoxDestination.Controls.Add(this.textBoxSolutionFolderPath);
            this.groupBoxDestination.Controls.Add(this.buttonBrowseSolutionFolder);
            this.groupBoxDestination.Controls.Add(this.label2);
            this.groupBoxDestination.Location = new Point(55, 150);
            this.groupBoxDestination.Name = "groupBoxDestination";
            this.groupBoxDestination.Size = new Size(660, 84);
            this.groupBoxDestination.TabIndex = 5;
            this.groupBoxDestination.TabStop = false;
            this.groupBoxDestination.Text = "Select Location To Save " + Installation.ProductNameAndMajorVersion + " Project";
            // 
            // textBoxSolutionFolderPath
            // 
            this.textBoxSolutionFolderPath.Location = new Point(104, 39);
            this.textBoxSolutionFolderPath.Name = "textBoxSolutionFolderPath";
            this.textBoxSolutionFolderPath.Size = new Size(432, 20);
            this.textBoxSolutionFolderPath.TabIndex = 3;
            // 
            // buttonBrowseSolutionFolder
            // 
            this.buttonBrowseSolutionFolder.Location = new Point(555, 37);
            this.buttonBrowseSolutionFolder.Name = "buttonBrowseSolutionFolder";
            this.buttonBrowseSolutionFolder.Size = new Size(75, 23);
            this.buttonBrowseSolutionFolder.TabIndex = 4;
            this.buttonBrowseSolutionFolder.Text = "&Browse";
            this.buttonBrowseSolutionFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseSolutionFolder.Click += new EventHandler(this.buttonBrowseSolutionFolder_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(13, 42);
            this.label2.Name = "label2";
            this.label2.Size = new Size(80, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Solution Folder:";
            // 
            // Avr4ProjectSelectionPage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxDestination);
            this.Controls.Add(this.groupBoxSource);
            this.Name = "Avr4ProjectSelectionPage";
            this.Size = new Size(763, 291);
            this.groupBoxSource.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.groupBoxDestination.ResumeLayout(false);
            this.groupBoxDestination.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
