/*
 * Shows a modal WinForms dialog that collects a name and a base directory for a new package of one
 * named toolchain. The caller hands the result back as a ToolchainPackage. TryGetPackageViaDialog
 * builds the nested form, shows it, and then reads the package the form built. The Add handler
 * runs three checks in order: the name is non-empty, no installed package of that toolchain
 * already has the name, and the directory exists. Only when all three pass does it create the
 * package and close with OK. Browse fills the path box from a folder picker, and Cancel or Esc
 * closes with Cancel.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using ObvaFen.Framework;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.ToolchainProvider.Flavours
{
    class PackageManagerUI
    {
        /// <summary>
        /// Passed to the dialog, which uses it to fetch this toolchain's package manager for the
        /// duplicate-name check.
        /// </summary>
        private string toolchainName;

        public PackageManagerUI(string toolchainName)
	    {
            this.toolchainName = toolchainName;
        }

        /// <summary>
        /// Create an add flavor dialog
        /// </summary>
        /// <returns>The result of the dialog</returns>
        internal DialogResult TryGetPackageViaDialog(out ToolchainPackage package)
        {
            // Resolves to the nested private AddPackageDialog below, because the nested type hides
            // the namespace-level class of the same name.
            var form = new AddPackageDialog(this.toolchainName);
            // Blocks until the form closes.
            var dialogResult = form.ShowModal();
            package = form.Package;
            return dialogResult;                        
        }

        private class AddPackageDialog : System.Windows.Forms.Form
        {
            /// <summary>
            /// Kept from the constructor and read only when Add is pressed.
            /// </summary>
            private string toolchainName;

            //! @brief The package instance configured during add package
            private ToolchainPackage package;

            #region variables

            private System.Windows.Forms.Button btnCancel;
            private System.Windows.Forms.TextBox textBoxFlavourName;
            private System.Windows.Forms.Label labelFlavourToolchainPath;
            private System.Windows.Forms.Label labelFlavourName;
            private System.Windows.Forms.TextBox textBoxToolchainPath;
            private System.Windows.Forms.Button btnAddFlavour;
            private System.Windows.Forms.Button btnBrowseToolchainPath;

            /// <summary>
            /// Required designer variable.
            /// </summary>
            private System.ComponentModel.IContainer components = null;

            #endregion variables

            #region constructors

            /// <summary>
            /// Initializes a new instance of the dialog for the specified toolchain
            /// </summary>
            public AddPackageDialog(string toolchainName)
            {
                this.toolchainName = toolchainName;
                // Must run before CancelButton is set, since btnCancel is null until this call
                // creates it.
                this.InitializeComponent();
                // Overrides the title that InitializeComponent sets.
                this.Text = "Add Toolchain Package";                
                // Lets Esc trigger btnCancel's click handler.
                this.CancelButton = this.btnCancel;
            }

            #endregion constructors

            #region event handlers

            /// <summary>
            /// Add button click, press handler.
            /// </summary>
            /// <param name="sender">The control who raised this event.</param>
            /// <param name="e">unused</param>
            private void btnAddFlavour_Click(object sender, EventArgs e)
            {
                string packageName = this.textBoxFlavourName.Text;
                IDialogService service = ATServiceProvider.DialogService;
                // Rejects null or "" only, so a name of only spaces passes this check.
                if (string.IsNullOrEmpty(packageName))
                {
                    service.ShowDialog(null,
                        "Enter a Toolchain package name Name",
                        ATServiceProvider.StudioInfoService.DisplayName,
                        null,
                        DialogIcon.NorvadorStudio);
                    this.textBoxFlavourName.Focus();
                    return;
                }

                // Asks for the manager on each click, so the installed list is current when the
                // check runs.
                IToolchainPackagesManager packageManager = ATServiceProvider.ToolchainService.GetPackagesManager(this.toolchainName);
                // The comparison ignores case, so "Avr8" is rejected if "AVR8" is already
                // installed.
                if (packageManager.GetInstalledPackages().Where
                    (p => p.Name.Equals(packageName, StringComparison.OrdinalIgnoreCase)).Any())
                {
                    service.ShowDialog(null,
                    "A package is already configured with the specified Name. Please choose a different name.");
                    // Returns without clearing the name, leaving the dialog open for the user to
                    // edit it.
                    return;
                }
                string basePath = this.textBoxToolchainPath.Text;
                // False for an empty text, a missing directory or a path to a file, and all of
                // these are rejected the same way.
                if (!Directory.Exists(basePath))
                {
                    service.ShowDialog(null,
                        @"The specified Toolchain path is not valid. Please enter a valid path",
                        ATServiceProvider.StudioInfoService.DisplayName,
                        null,
                        DialogIcon.NorvadorStudio);
                    // Clears and refocuses the path box so the user re-enters it, while the name
                    // is kept.
                    this.textBoxToolchainPath.Clear();
                    this.textBoxToolchainPath.Focus();
                    return;
                }

                // Reached only after every check passes, and this is the only place the package is
                // set.
                this.package = new ToolchainPackage(packageName, basePath, false);
                
                // Set before Close so the caller's modal call returns OK.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }

            internal ToolchainPackage Package
            {
                get { return this.package; }
            }

            /// <summary>
            /// Toolchain Base path browse button click, press handler.
            /// </summary>
            /// <param name="sender">The control who raised this event.</param>
            /// <param name="e">unused</param>
            private void btnBrowseToolchainPath_Click(object sender, EventArgs e)
            {
                IDialogService dialogService = ATServiceProvider.DialogService;
                string selectedPath = null;
                try
                {
                    // Opens the picker at the My Computer special folder.
                    selectedPath =
                        dialogService.ShowEnhancedFolderBrowserDialog(@"Select the base path for the toolchain", Environment.GetFolderPath(Environment.SpecialFolder.MyComputer));
                }
                catch (Exception ex)
                {
                    // Reports the failure as an error status with code 1000, after which
                    // selectedPath stays null.
                    ATServiceProvider.StatusService.ReportStatusInteractive
                        (new Status(1000, StatusSeverity.Error, ex.Message, ex));
                }

                // A cancelled picker or a failure leaves the existing path text unchanged.
                if (!string.IsNullOrEmpty(selectedPath))
                {
                    this.textBoxToolchainPath.Text = selectedPath;
                }
            }

            /// <summary>
            /// Cancel button click, press handler.
            /// </summary>
            /// <param name="sender">The control who raised this event.</param>
            /// <param name="e">unused</param>
            private void btnCancel_Click(object sender, EventArgs e)
            {
                // Set explicitly so the caller sees Cancel and a null package.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }

            #endregion event handlers

            #region Dialog designer names

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
            protected override void Dispose(bool disposing)
            {
                // Disposes the designer container only on an explicit dispose; the base call then
                // releases the form and its controls.
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                this.btnCancel = new System.Windows.Forms.Button();
                this.textBoxFlavourName = new System.Windows.Forms.TextBox();
                this.labelFlavourToolchainPath = new System.Windows.Forms.Label();
                this.labelFlavourName = new System.Windows.Forms.Label();
                this.textBoxToolchainPath = new System.Windows.Forms.TextBox();
                this.btnAddFlavour = new System.Windows.Forms.Button();
                this.btnBrowseToolchainPath = new System.Windows.Forms.Button();
                this.SuspendLayout();

                //
                // btnCancel
                //
                this.btnCancel.Location = new System.Drawing.Point(334, 78);
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(75, 23);
                this.btnCancel.TabIndex = 13;
                this.btnCancel.Text = "Cancel";
                this.btnCancel.UseVisualStyleBackColor = true;
                this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

                //
                // textBoxFlavourName
                //
                this.textBoxFlavourName.Location = new System.Drawing.Point(114, 7);
                this.textBoxFlavourName.Name = "textBoxFlavourName";
                this.textBoxFlavourName.Size = new System.Drawing.Size(295, 20);
                this.textBoxFlavourName.TabIndex = 9;

                //
                // labelFlavourToolchainPath
                //
                this.labelFlavourToolchainPath.AutoSize = true;
                this.labelFlavourToolchainPath.Location = new System.Drawing.Point(12, 41);
                this.labelFlavourToolchainPath.Name = "labelFlavourToolchainPath";
                this.labelFlavourToolchainPath.Size = new System.Drawing.Size(102, 13);
                this.labelFlavourToolchainPath.TabIndex = 15;
                this.labelFlavourToolchainPath.Text = "Package Base Path";

                //
                // labelFlavourName
                //
                this.labelFlavourName.AutoSize = true;
                this.labelFlavourName.Location = new System.Drawing.Point(12, 10);
                this.labelFlavourName.Name = "labelFlavourName";
                this.labelFlavourName.Size = new System.Drawing.Size(81, 13);
                this.labelFlavourName.TabIndex = 14;
                this.labelFlavourName.Text = "Package Name";
                
                //
                // textBoxToolchainPath
                //
                this.textBoxToolchainPath.Location = new System.Drawing.Point(114, 38);
                this.textBoxToolchainPath.Name = "textBoxToolchainPath";
                this.textBoxToolchainPath.Size = new System.Drawing.Size(295, 20);
                this.textBoxToolchainPath.TabIndex = 10;

                //
                // btnAddFlavour
                //
                this.btnAddFlavour.Location = new System.Drawing.Point(253, 78);
                this.btnAddFlavour.Name = "btnAddFlavour";
                this.btnAddFlavour.Size = new System.Drawing.Size(75, 23);
                this.btnAddFlavour.TabIndex = 12;
                this.btnAddFlavour.Text = "&Add";
                this.btnAddFlavour.UseVisualStyleBackColor = true;
                this.btnAddFlavour.Click += new System.EventHandler(this.btnAddFlavour_Click);
                
                //
                // btnBrowseToolchainPath
                //
                this.btnBrowseToolchainPath.Location = new System.Drawing.Point(415, 36);
                this.btnBrowseToolchainPath.Name = "btnBrowseToolchainPath";
                this.btnBrowseToolchainPath.Size = new System.Drawing.Size(33, 23);
                this.btnBrowseToolchainPath.TabIndex = 11;
                this.btnBrowseToolchainPath.Text = "...";
                this.btnBrowseToolchainPath.UseVisualStyleBackColor = true;
                this.btnBrowseToolchainPath.Click += new System.EventHandler(this.btnBrowseToolchainPath_Click);
                
                //
                // AddFlavorDialogModal
                //
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;                
                this.ClientSize = new System.Drawing.Size(460, 107);
                this.Controls.Add(this.btnCancel);
                this.Controls.Add(this.textBoxFlavourName);
                this.Controls.Add(this.labelFlavourToolchainPath);
                this.Controls.Add(this.labelFlavourName);
                this.Controls.Add(this.textBoxToolchainPath);
                this.Controls.Add(this.btnAddFlavour);
                this.Controls.Add(this.btnBrowseToolchainPath);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "AddFlavorDialogModal";
                this.Text = "Configure new Toolchain Package";
                this.ResumeLayout(false);
                this.PerformLayout();
            }

            #endregion Dialog designer names
        }
    }
}
