/*
 * Lets the user pick a workspace folder, scans it for AVR32 projects and collects the choices that
 * the wizard hands to the conversion engine. Find Projects clears the lists, disables itself and
 * queues PopulateAvr32Projects on a thread-pool thread. That method sorts each project into an
 * importable list or a rejected list with a reason, then posts both lists through BeginInvoke to
 * UpdateUI. UpdateUI fills the checked list and the warning list view on the UI thread and
 * re-enables the button. Editing the workspace path throws away earlier results. TryLeavePage
 * validates the checked projects, the solution folder and the solution name before passing them to
 * the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Wizard
{
    public class EclipseProjectsSelectionPage : UserControl, IAvrWizardPage<AvrWizardState>
    {
        /// <summary>
        /// Supplied by the constructor; TryLeavePage passes it the workspace path, the checked
        /// projects, the solution folder and the solution name.
        /// </summary>
        private readonly AVR32ConversionEngine conversionEngine;

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose finds it null unless something else
        /// fills it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelStudio32Workspace;
        private System.Windows.Forms.TextBox textBoxAvr32WorkspaceLocation;
        private System.Windows.Forms.Button buttonBrowseStudio32Workspace;
        private System.Windows.Forms.Panel panelWorkspaceSelection;
        private System.Windows.Forms.Panel panelProjects;
        private System.Windows.Forms.Label labelSolutionFolder;
        private System.Windows.Forms.TextBox textBoxSolutionFolderPath;
        private System.Windows.Forms.Button buttonBrowseSolutionFolder;
        private System.Windows.Forms.TextBox textBoxSolutionName;
        private System.Windows.Forms.Label labelSolutionName;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage_Warning;
        private System.Windows.Forms.ListView lstViewInvalidProject;
        private System.Windows.Forms.ColumnHeader NameHeader;
        private System.Windows.Forms.ColumnHeader Reason;
        private System.Windows.Forms.Button button_FindProject;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox checkBox_Select_All;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckedListBox checkedListBoxProjects;

        public EclipseProjectsSelectionPage(AVR32ConversionEngine conversionEngine)
        {
            this.conversionEngine = conversionEngine;
            InitializeComponent();
        }

        #region WizardPage Events Handlers

        /// <summary>
        /// A null result, from a cancelled dialog or a caught exception, leaves the text box as it
        /// was. Setting the text raises TextChanged, which clears any earlier scan results.
        /// </summary>
        private void buttonBrowseStudio32Workspace_Click(object sender, EventArgs e)
        {
            IDialogService dialogSvc = ATServiceProvider.DialogService;
            string workspaceFolderLocation = null;

            try
            {
                // The browser starts in the user's Personal folder joined with
                // Branding.DisplayName.
                workspaceFolderLocation =
                    dialogSvc.ShowEnhancedFolderBrowserDialog("Select Workspace Folder",
                        Path.Combine(
                            Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal), Branding.DisplayName));
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(new Status(
                    1000, StatusSeverity.Error, exception.Message, exception));
            }

            if (workspaceFolderLocation != null)
            {
                textBoxAvr32WorkspaceLocation.Text = workspaceFolderLocation;
            }
        }

        /// <summary>
        /// Same flow as the workspace browser, but this text box has no TextChanged handler, so
        /// picking a folder keeps the project lists.
        /// </summary>
        private void buttonBrowseSolutionFolder_Click(object sender, EventArgs e)
        {
            IDialogService dialogSvc = ATServiceProvider.DialogService;
            string solutionFolderLocation = null;

            try
            {
                solutionFolderLocation =
                    dialogSvc.ShowEnhancedFolderBrowserDialog("Select Solution Folder",
                        Path.Combine(
                            Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal), Branding.DisplayName));
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(new Status(
                    1000, StatusSeverity.Error, exception.Message, exception));

            }

            if (solutionFolderLocation != null)
            {
                textBoxSolutionFolderPath.Text = solutionFolderLocation;
            }
        }

        /// <summary>
        /// A path that is not an existing directory only clears the display, and no scan starts.
        /// </summary>
        private void button_FindProject_Click(object sender, EventArgs e)
        {
            var currentAVR32WorkSpace = textBoxAvr32WorkspaceLocation.Text;

            if (!System.IO.Directory.Exists(currentAVR32WorkSpace))
            {
                ClearDisplay();
                return;
            }

            ClearDisplay();
            // The button stays disabled and the wait cursor stays on until UpdateUI restores both,
            // which stops a second scan from overlapping the first.
            button_FindProject.Enabled = false;
            Cursor = Cursors.WaitCursor;

            // The path is passed as the work item's state object and turned back into a string
            // with ToString.
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
                                                    PopulateAvr32Projects(state.ToString()),
                                                    currentAVR32WorkSpace);

            return;
        }

        /// <summary>
        /// Any change to the workspace path makes the listed projects stale, so both lists and tab
        /// counts are reset.
        /// </summary>
        private void textBoxEclipseWorkspacePath_TextChanged(object sender, EventArgs e)
        {
            ClearDisplay();
        }
        #endregion

        /// <summary>
        /// Runs on a thread-pool thread, so it touches no controls and only fills two local lists
        /// for UpdateUI.
        /// </summary>
        private void PopulateAvr32Projects(string workspacePath)
        {
            var avr32_valid_project = new List<AVR32Project>();
            var avr32_invalid_project = new List<Tuple<string, string>>();
            try
            {
                var avr32ProjectDeserializer = new Avr32ProjectFinder(new Eclipse.EclipseWorkspace(new System.IO.DirectoryInfo(workspacePath)));

                IEnumerable<AVR32Project> projectList = avr32ProjectDeserializer.GetAvr32Projects();

                foreach (AVR32Project project in projectList)
                {
                    try
                    {
                        // A project is importable only when it is not flagged invalid and its
                        // device is supported.
                        if (!project.ProjectInformation.IsInvalidProject
                            && project.IsDeviceSupported)
                        {
                            avr32_valid_project.Add(project);
                        }
                        else if (project.ProjectInformation.IsInvalidProject)
                        {
                            // Invalid projects are keyed by folder name and use the reason the
                            // project information supplies.
                            avr32_invalid_project.Add(new Tuple<string, string>(project.ProjectDirectoryInfo.Name,
                                project.ProjectInformation.InvalidProjectReason));
                        }
                        else if (!project.IsDeviceSupported)
                        {
                            // Unsupported devices are keyed by the project's ToString text. For a
                            // device named X the reason reads "Unsupported Device:X"; a null or
                            // empty device name gives "No Device Information available.".
                            avr32_invalid_project.Add(new Tuple<string, string>(project.ToString(),
                                string.IsNullOrEmpty(project.DeviceName) ? "No Device Information available." : 
								string.Format("Unsupported Device:{0}", project.DeviceName)));
                        }
                        else
                        {
                            avr32_invalid_project.Add(new Tuple<string, string>(project.ProjectDirectoryInfo.Name,"Invalid Project Folder"));
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure while checking one project records that project and the loop
                        // moves on to the next.
                        avr32_invalid_project.Add(new Tuple<string, string>(project.ProjectDirectoryInfo.Name,
                               string.Format("Parsing Failed. Exception:{0}", exception.Message)));
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure outside the per-project block, such as building the finder, adds one
                // row keyed by the workspace path. Projects collected before the failure are still
                // posted.
                avr32_invalid_project.Add(new Tuple<string, string>(workspacePath,
                       string.Format("Parsing Failed. Exception:{0}", exception.Message)));
            }
            if (IsHandleCreated)
            {
                // BeginInvoke needs a window handle and queues UpdateUI on the UI thread without
                // waiting for it.
                BeginInvoke(new Action<IEnumerable<AVR32Project>, IEnumerable<Tuple<string, string>>>(UpdateUI),
                                    avr32_valid_project,
                                    avr32_invalid_project);
            }
        }

        /// <summary>
        /// Adds to the lists without clearing them, so it relies on the clear done in the Find
        /// Projects handler before the scan.
        /// </summary>
        private void UpdateUI(IEnumerable<AVR32Project> avr32ValidProjects, IEnumerable<Tuple<string, string>> avr32InvalidProjects)
        {
            // Checked again because the handle may have been destroyed between the post and this
            // call.
            if (!IsHandleCreated) return;

            foreach (var invalidProject in avr32InvalidProjects)
            {
                var item = new ListViewItem(invalidProject.Item1);
                item.SubItems.Add(invalidProject.Item2);
                this.lstViewInvalidProject.Items.Add(item);
            }

            foreach (var validProject in avr32ValidProjects)
            {
                // The list box is Sorted, so items appear in order of their display text, not in
                // the order they were found.
                this.checkedListBoxProjects.Items.Add(validProject);
            }
            // The tab titles show counts. For example, 3 valid and 2 rejected projects give
            // "Available AVR32 C/C++ Project [3]" and " Unsupported AVR32 Projects [2]".
            this.tabPage1.Text = string.Format("Available AVR32 C/C++ Project [{0}]", avr32ValidProjects.Count());
            tabPage_Warning.Text = string.Format(" Unsupported AVR32 Projects [{0}]", avr32InvalidProjects.Count());

            // The solution folder defaults to the workspace path only when it is blank and at
            // least one importable project was found. That default makes the two paths equal, so
            // the copy prompt in validation does not appear.
            if (string.IsNullOrWhiteSpace(textBoxSolutionFolderPath.Text))
            {
                if (checkedListBoxProjects.Items.Count > 0)
                {
                    textBoxSolutionFolderPath.Text = textBoxAvr32WorkspaceLocation.Text;
                }
            }

            button_FindProject.Enabled = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The items are cleared before Select All is unchecked. The deselect loop that unchecking
        /// triggers then runs over an empty list.
        /// </summary>
        private void ClearDisplay()
        {
            lstViewInvalidProject.Items.Clear();
            checkedListBoxProjects.Items.Clear();

            this.tabPage1.Text = string.Format("Available AVR32 C/C++ Project [{0}]", 0);
            tabPage_Warning.Text = string.Format(" Unsupported AVR32 Projects [{0}]", 0);
            checkBox_Select_All.Checked = false;
        }

        /// <summary>
        /// The checks run in order, and the first failure focuses the offending control and returns
        /// its message.
        /// </summary>
        private bool ValidateAndAcceptUserInput(out string reason)
        {
            if (checkedListBoxProjects.CheckedItems.Count < 1)
            {
                checkedListBoxProjects.Focus();
                reason = "Please choose atleast one project";
                return false;
            }

            if (string.IsNullOrEmpty(textBoxSolutionFolderPath.Text))
            {
                textBoxSolutionFolderPath.Focus();
                reason = "Please enter Solution Folder path";
                return false;
            }

            if (!ProjectCreationValidator.ValidateProjectLocation(textBoxSolutionFolderPath.Text))
            {
                textBoxSolutionFolderPath.Focus();
                reason = Resources.LocationPathInvalid;
                return false;
            }

            if (string.IsNullOrEmpty(textBoxSolutionName.Text))
            {
                textBoxSolutionName.Focus();
                reason = "Enter Solution Name";
                return false;
            }

            if (!ProjectCreationValidator.ValidateProjectName(textBoxSolutionName.Text))
            {
                textBoxSolutionName.Focus();
                reason = Resources.InvalidProjectName;
                return false;
            }

            // The paths are compared as exact, case-sensitive strings. If the dialog service is
            // null, no prompt is shown and validation passes.
            if (!textBoxSolutionFolderPath.Text.Equals(textBoxAvr32WorkspaceLocation.Text))
            {
                IDialogService dialogSvc = ATServiceProvider.DialogService;
                if (dialogSvc != null)
                {
                    var result = dialogSvc.ShowDialog(
                        null,
                        "Solution Folder path and Workspace path are not same, files will be copied. Do you want to continue?",
                        Branding.ProductName,
                        DialogButtonSet.YesNo,
                        DialogIcon.Question,
                        DialogButton.Yes
                        );

                    // Answering No fails validation with an empty reason, so the page stays open
                    // and shows no message.
                    if (!Equals(result, DialogButton.Yes))
                    {
                        textBoxSolutionFolderPath.Focus();
                        reason = string.Empty;
                        return false;
                    }
                }
            }

            reason = string.Empty;
            return true;
        }

        /// <summary>
        /// The cast holds because UpdateUI adds only AVR32Project items. The result is lazy, so it
        /// reflects the check state at the time it is enumerated.
        /// </summary>
        internal IEnumerable<AVR32Project> GetSelectedProjects()
        {
            return checkedListBoxProjects.CheckedItems.Cast<AVR32Project>();
        }

        #region IAvrWizardPage<AvrWizardState>

        /// <summary>
        /// Each event starts with an empty delegate so it can be raised without a null check.
        /// Nothing in this class raises any of them.
        /// </summary>
        public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged = delegate { };
        public event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged = delegate { };
        public event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged = delegate { };
        public event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged = delegate { };
        public event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage = delegate { };
        public event WizardStateChangedEventHandler<AvrWizardState> WizardPageUserStateChanged = delegate { };
        public AvrProjectWizards.Extensions.WizardPageCustomizer WizardPageCustomizer { get; set; }
        public AvrWizardState State { get; set; }

        public AvrProjectWizards.Extensions.WizardPageCustomizer GetWizardPageCustomizer()
        {
            // The next-button caption is "C&onvert >", with O as its access key.
            return new AvrProjectWizards.Extensions.WizardPageCustomizer
                (
                "Import AVR32 Studio Project",
                "",
                true, true, false, true,
                "< &Previous",
                "C&onvert >",
                "&Finish",
                "&Cancel"
                );
        }

        /// <summary>
        /// Only stores the shared wizard state. The parameterless Initialize, LoadPage, RefreshPage
        /// and SetFocusToDefaultControl do nothing.
        /// </summary>
        public void Initialize(AvrWizardState state)
        {
            State = state;
        }

        public void Initialize()
        {
        }

        public void LoadPage()
        {
        }

        public void RefreshPage()
        {
        }

        public bool TryLeavePage(out string reason)
        {
            if (ValidateAndAcceptUserInput(out reason))
            {
                // The engine is initialized before the existing-solution check runs, so it holds
                // these values even if that check returns false and the page stays open.
                conversionEngine.Initialize(
                textBoxAvr32WorkspaceLocation.Text,
                GetSelectedProjects().ToArray(),
                textBoxSolutionFolderPath.Text,
                textBoxSolutionName.Text
                    );

                reason = string.Empty;
                return ProjectImporter.Core.Prerequisite.VerifyIfSolutionExistAndNeedToContinue();
            }

            return false;
        }

        public void SetFocusToDefaultControl()
        {
        }
        #endregion

        #region Others Events Handlers
        /// <summary>
        /// ItemCheck fires before the new state is applied, so CheckedItems does not yet count the
        /// item being checked.
        /// </summary>
        private void checkedListBoxProjects_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (e.NewValue == CheckState.Checked)
            {
                if (string.IsNullOrWhiteSpace(textBoxSolutionName.Text))
                {
                    // A blank solution name takes the name of the item the user has just checked.
                    textBoxSolutionName.Text = ((AVR32Project)(checkedListBoxProjects.Items.Cast<AVR32Project>().ElementAt(e.Index))).Name;
                }

                // The +1 counts the pending item. For example, with 4 items and 3 already checked,
                // checking the fourth gives 3+1 == 4, so Select All turns on.
                if (((checkedListBoxProjects.CheckedItems.Count + 1) == checkedListBoxProjects.Items.Count))
                {
                    checkBox_Select_All.Checked = true;
                }
            }

            if ((e.NewValue == CheckState.Unchecked)
                && (checkBox_Select_All.Checked))//avoid infinite loop
            {
                // Turning Select All off runs its deselect loop, which unchecks every item. The
                // loop below then re-checks every item except the one the user is unchecking. For
                // example, with all 4 checked, unchecking item 2 leaves 0, 1 and 3 checked.
                checkBox_Select_All.Checked = false;

                for (int i = 0; i < checkedListBoxProjects.Items.Count; i++)
                {
                    if (i != e.Index)
                    {
                        checkedListBoxProjects.SetItemChecked(i, true);
                    }
                }
            }
        }

        /// <summary>
        /// Driven by CheckStateChanged, so it also runs when the code sets Checked, including from
        /// the item handler and from ClearDisplay.
        /// </summary>
        private void checkBox_Select_All_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBox_Select_All.Checked)
            {
                for (int i = 0; i < checkedListBoxProjects.Items.Count; i++)
                {
                    checkedListBoxProjects.SetItemChecked(i, true);
                }

                // A blank solution name takes the name of the first item in sorted order, and only
                // when the list is not empty.
                if (string.IsNullOrWhiteSpace(textBoxSolutionName.Text))
                {
                    if (checkedListBoxProjects.Items.Count > 0)
                        textBoxSolutionName.Text = ((AVR32Project)(checkedListBoxProjects.Items.Cast<AVR32Project>().ElementAt(0))).Name;
                }

                return;
            }

            //Deselect All
            for (int i = 0; i < checkedListBoxProjects.Items.Count; i++)
            {
                checkedListBoxProjects.SetItemChecked(i, false);
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer container if present, then the base control and its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the checked list is sorted and checks on a single click. Only the
        /// workspace text box, both browse buttons, Find Projects, the checked list and Select All
        /// have event handlers wired.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelStudio32Workspace = new System.Windows.Forms.Label();
            this.textBoxAvr32WorkspaceLocation = new System.Windows.Forms.TextBox();
            this.buttonBrowseStudio32Workspace = new System.Windows.Forms.Button();
            this.panelWorkspaceSelection = new System.Windows.Forms.Panel();
            this.button_FindProject = new System.Windows.Forms.Button();
            this.textBoxSolutionName = new System.Windows.Forms.TextBox();
            this.labelSolutionName = new System.Windows.Forms.Label();
            this.buttonBrowseSolutionFolder = new System.Windows.Forms.Button();
            this.textBoxSolutionFolderPath = new System.Windows.Forms.TextBox();
            this.labelSolutionFolder = new System.Windows.Forms.Label();
            this.panelProjects = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkedListBoxProjects = new System.Windows.Forms.CheckedListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBox_Select_All = new System.Windows.Forms.CheckBox();
            this.tabPage_Warning = new System.Windows.Forms.TabPage();
            this.lstViewInvalidProject = new System.Windows.Forms.ListView();
            this.NameHeader = new System.Windows.Forms.ColumnHeader();
            this.Reason = new System.Windows.Forms.ColumnHeader();
            this.panelWorkspaceSelection.SuspendLayout();
            this.panelProjects.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPage_Warning.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelStudio32Workspace
            // 
            this.labelStudio32Workspace.AutoSize = true;
            this.labelStudio32Workspace.Location = new System.Drawing.Point(3, 13);
            this.labelStudio32Workspace.Name = "labelStudio32Workspace";
            this.labelStudio32Workspace.Size = new System.Drawing.Size(65, 13);
            this.labelStudio32Workspace.TabIndex = 0;
            this.labelStudio32Workspace.Text = "Workspace:";
            // 
            // textBoxAvr32WorkspaceLocation
            // 
            this.textBoxAvr32WorkspaceLocation.Location = new System.Drawing.Point(92, 10);
            this.textBoxAvr32WorkspaceLocation.Name = "textBoxAvr32WorkspaceLocation";
            this.textBoxAvr32WorkspaceLocation.Size = new System.Drawing.Size(433, 20);
            this.textBoxAvr32WorkspaceLocation.TabIndex = 0;
            this.textBoxAvr32WorkspaceLocation.TextChanged += new System.EventHandler(this.textBoxEclipseWorkspacePath_TextChanged);
            // 
            // buttonBrowseStudio32Workspace
            // 
            this.buttonBrowseStudio32Workspace.Location = new System.Drawing.Point(531, 7);
            this.buttonBrowseStudio32Workspace.Name = "buttonBrowseStudio32Workspace";
            this.buttonBrowseStudio32Workspace.Size = new System.Drawing.Size(25, 23);
            this.buttonBrowseStudio32Workspace.TabIndex = 1;
            this.buttonBrowseStudio32Workspace.Text = "...";
            this.buttonBrowseStudio32Workspace.UseVisualStyleBackColor = true;
            this.buttonBrowseStudio32Workspace.Click += new System.EventHandler(this.buttonBrowseStudio32Workspace_Click);
            // 
            // panelWorkspaceSelection
            // 
            this.panelWorkspaceSelection.Controls.Add(this.button_FindProject);
            this.panelWorkspaceSelection.Controls.Add(this.textBoxSolutionName);
            this.panelWorkspaceSelection.Controls.Add(this.labelSolutionName);
            this.panelWorkspaceSelection.Controls.Add(this.buttonBrowseSolutionFolder);
            this.panelWorkspaceSelection.Controls.Add(this.textBoxSolutionFolderPath);
            this.panelWorkspaceSelection.Controls.Add(this.labelSolutionFolder);
            this.panelWorkspaceSelection.Controls.Add(this.textBoxAvr32WorkspaceLocation);
            this.panelWorkspaceSelection.Controls.Add(this.labelStudio32Workspace);
            this.panelWorkspaceSelection.Controls.Add(this.buttonBrowseStudio32Workspace);
            this.panelWorkspaceSelection.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelWorkspaceSelection.Location = new System.Drawing.Point(0, 0);
            this.panelWorkspaceSelection.Name = "panelWorkspaceSelection";
            this.panelWorkspaceSelection.Size = new System.Drawing.Size(652, 123);
            this.panelWorkspaceSelection.TabIndex = 4;
            // 
            // button_FindProject
            // 
            this.button_FindProject.Location = new System.Drawing.Point(560, 7);
            this.button_FindProject.Name = "button_FindProject";
            this.button_FindProject.Size = new System.Drawing.Size(85, 23);
            this.button_FindProject.TabIndex = 2;
            this.button_FindProject.Text = "&Find Projects";
            this.button_FindProject.UseVisualStyleBackColor = true;
            this.button_FindProject.Click += new System.EventHandler(this.button_FindProject_Click);
            // 
            // textBoxSolutionName
            // 
            this.textBoxSolutionName.Location = new System.Drawing.Point(92, 87);
            this.textBoxSolutionName.Name = "textBoxSolutionName";
            this.textBoxSolutionName.Size = new System.Drawing.Size(278, 20);
            this.textBoxSolutionName.TabIndex = 7;
            // 
            // labelSolutionName
            // 
            this.labelSolutionName.AutoSize = true;
            this.labelSolutionName.Location = new System.Drawing.Point(3, 90);
            this.labelSolutionName.Name = "labelSolutionName";
            this.labelSolutionName.Size = new System.Drawing.Size(79, 13);
            this.labelSolutionName.TabIndex = 6;
            this.labelSolutionName.Text = "Solution Name:";
            // 
            // buttonBrowseSolutionFolder
            // 
            this.buttonBrowseSolutionFolder.Location = new System.Drawing.Point(531, 46);
            this.buttonBrowseSolutionFolder.Name = "buttonBrowseSolutionFolder";
            this.buttonBrowseSolutionFolder.Size = new System.Drawing.Size(25, 23);
            this.buttonBrowseSolutionFolder.TabIndex = 5;
            this.buttonBrowseSolutionFolder.Text = "...";
            this.buttonBrowseSolutionFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseSolutionFolder.Click += new System.EventHandler(this.buttonBrowseSolutionFolder_Click);
            // 
            // textBoxSolutionFolderPath
            // 
            this.textBoxSolutionFolderPath.Location = new System.Drawing.Point(92, 49);
            this.textBoxSolutionFolderPath.Name = "textBoxSolutionFolderPath";
            this.textBoxSolutionFolderPath.Size = new System.Drawing.Size(433, 20);
            this.textBoxSolutionFolderPath.TabIndex = 4;
            // 
            // labelSolutionFolder
            // 
            this.labelSolutionFolder.AutoSize = true;
            this.labelSolutionFolder.Location = new System.Drawing.Point(3, 52);
            this.labelSolutionFolder.Name = "labelSolutionFolder";
            this.labelSolutionFolder.Size = new System.Drawing.Size(80, 13);
            this.labelSolutionFolder.TabIndex = 3;
            this.labelSolutionFolder.Text = "Solution Folder:";
            // 
            // panelProjects
            // 
            this.panelProjects.Controls.Add(this.tabControl1);
            this.panelProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelProjects.Location = new System.Drawing.Point(0, 123);
            this.panelProjects.Name = "panelProjects";
            this.panelProjects.Size = new System.Drawing.Size(652, 343);
            this.panelProjects.TabIndex = 5;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage_Warning);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(652, 343);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(644, 317);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Available AVR32 C/C++ Project";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.checkedListBoxProjects);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 19);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(638, 295);
            this.panel2.TabIndex = 6;
            // 
            // checkedListBoxProjects
            // 
            this.checkedListBoxProjects.CheckOnClick = true;
            this.checkedListBoxProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBoxProjects.FormattingEnabled = true;
            this.checkedListBoxProjects.Location = new System.Drawing.Point(0, 0);
            this.checkedListBoxProjects.Name = "checkedListBoxProjects";
            this.checkedListBoxProjects.Size = new System.Drawing.Size(638, 295);
            this.checkedListBoxProjects.Sorted = true;
            this.checkedListBoxProjects.TabIndex = 5;
            this.checkedListBoxProjects.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxProjects_ItemCheck);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBox_Select_All);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(638, 16);
            this.panel1.TabIndex = 5;
            // 
            // checkBox_Select_All
            // 
            this.checkBox_Select_All.AutoSize = true;
            this.checkBox_Select_All.BackColor = System.Drawing.SystemColors.MenuBar;
            this.checkBox_Select_All.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBox_Select_All.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.checkBox_Select_All.Location = new System.Drawing.Point(0, 0);
            this.checkBox_Select_All.Name = "checkBox_Select_All";
            this.checkBox_Select_All.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.checkBox_Select_All.Size = new System.Drawing.Size(638, 17);
            this.checkBox_Select_All.TabIndex = 0;
            this.checkBox_Select_All.Text = "Select / Deselect All";
            this.checkBox_Select_All.UseVisualStyleBackColor = false;
            this.checkBox_Select_All.CheckStateChanged += new System.EventHandler(this.checkBox_Select_All_CheckStateChanged);
            // 
            // tabPage_Warning
            // 
            this.tabPage_Warning.Controls.Add(this.lstViewInvalidProject);
            this.tabPage_Warning.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Warning.Name = "tabPage_Warning";
            this.tabPage_Warning.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Warning.Size = new System.Drawing.Size(644, 317);
            this.tabPage_Warning.TabIndex = 1;
            this.tabPage_Warning.Text = " Unsupported AVR32 Projects";
            this.tabPage_Warning.UseVisualStyleBackColor = true;
            // 
            // lstViewInvalidProject
            // 
            this.lstViewInvalidProject.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameHeader,
            this.Reason});
            this.lstViewInvalidProject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstViewInvalidProject.Location = new System.Drawing.Point(3, 3);
            this.lstViewInvalidProject.Name = "lstViewInvalidProject";
            this.lstViewInvalidProject.Size = new System.Drawing.Size(638, 311);
            this.lstViewInvalidProject.TabIndex = 0;
            this.lstViewInvalidProject.UseCompatibleStateImageBehavior = false;
            this.lstViewInvalidProject.View = System.Windows.Forms.View.Details;
            // 
            // NameHeader
            // 
            this.NameHeader.Text = "Folder";
            this.NameHeader.Width = 200;
            // 
            // Reason
            // 
            this.Reason.Text = "Reason";
            this.Reason.Width = 500;
            // 
            // EclipseProjectsSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelProjects);
            this.Controls.Add(this.panelWorkspaceSelection);
            this.Name = "EclipseProjectsSelectionPage";
            this.Size = new System.Drawing.Size(652, 466);
            this.panelWorkspaceSelection.ResumeLayout(false);
            this.panelWorkspaceSelection.PerformLayout();
            this.panelProjects.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPage_Warning.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
