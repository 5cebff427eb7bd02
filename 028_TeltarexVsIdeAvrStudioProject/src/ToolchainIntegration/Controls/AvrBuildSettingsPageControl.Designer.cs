namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    partial class AvrBuildSettingsPageControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelExternalMakefile = new System.Windows.Forms.Label();
            this.checkBoxExternalMakefile = new System.Windows.Forms.CheckBox();
            this.textBoxExternalMakefile = new System.Windows.Forms.TextBox();
            this.buttonBrowseExternalMakefile = new System.Windows.Forms.Button();
            this.BuildOutputGroup = new System.Windows.Forms.GroupBox();
            this.cmbBuildOutputTypes = new System.Windows.Forms.ComboBox();
            this.lblOutputType = new System.Windows.Forms.Label();
            this.LabelOutputFileExtn = new System.Windows.Forms.Label();
            this.textBoxOutputFileName = new System.Windows.Forms.TextBox();
            this.labelOutputFileName = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxCleanTarget = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxBuildTarget = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.elementHostForStatus = new System.Windows.Forms.Integration.ElementHost();
            this.statusControl = new ProjectPropertiesChangeStatusControl();
            this.BuildOutputGroup.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelExternalMakefile
            // 
            this.labelExternalMakefile.AutoSize = true;
            this.labelExternalMakefile.Location = new System.Drawing.Point(21, 146);
            this.labelExternalMakefile.Name = "labelExternalMakefile";
            this.labelExternalMakefile.Size = new System.Drawing.Size(447, 26);
            this.labelExternalMakefile.TabIndex = 8;
            this.labelExternalMakefile.Text = "1. OutputFile must equal project name with appropriate extension to file (e.g. ProjectName.elf) \r\n2. Makefile and OutputFile must exist in the same folder.";
            this.labelExternalMakefile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxExternalMakefile
            // 
            this.checkBoxExternalMakefile.AutoSize = true;
            this.checkBoxExternalMakefile.Location = new System.Drawing.Point(11, 0);
            this.checkBoxExternalMakefile.Name = "checkBoxExternalMakefile";
            this.checkBoxExternalMakefile.Size = new System.Drawing.Size(129, 17);
            this.checkBoxExternalMakefile.TabIndex = 2;
            this.checkBoxExternalMakefile.Text = "Use External Makefile";
            this.checkBoxExternalMakefile.UseVisualStyleBackColor = true;
            this.checkBoxExternalMakefile.CheckStateChanged += new System.EventHandler(this.checkBoxExternalMakefile_CheckStateChanged);
            // 
            // textBoxExternalMakefile
            // 
            this.textBoxExternalMakefile.Enabled = false;
            this.textBoxExternalMakefile.Location = new System.Drawing.Point(125, 34);
            this.textBoxExternalMakefile.Name = "textBoxExternalMakefile";
            this.textBoxExternalMakefile.Size = new System.Drawing.Size(324, 20);
            this.textBoxExternalMakefile.TabIndex = 6;
            this.textBoxExternalMakefile.TextChanged += new System.EventHandler(this.textBoxExternalMakefile_TextChanged);
            // 
            // buttonBrowseExternalMakefile
            // 
            this.buttonBrowseExternalMakefile.Enabled = false;
            this.buttonBrowseExternalMakefile.Location = new System.Drawing.Point(464, 34);
            this.buttonBrowseExternalMakefile.Name = "buttonBrowseExternalMakefile";
            this.buttonBrowseExternalMakefile.Size = new System.Drawing.Size(75, 20);
            this.buttonBrowseExternalMakefile.TabIndex = 9;
            this.buttonBrowseExternalMakefile.Text = "&Browse";
            this.buttonBrowseExternalMakefile.UseVisualStyleBackColor = true;
            this.buttonBrowseExternalMakefile.Click += new System.EventHandler(this.buttonBrowseExternalMakefile_Click);
            // 
            // BuildOutputGroup
            // 
            this.BuildOutputGroup.Controls.Add(this.cmbBuildOutputTypes);
            this.BuildOutputGroup.Controls.Add(this.lblOutputType);
            this.BuildOutputGroup.Controls.Add(this.LabelOutputFileExtn);
            this.BuildOutputGroup.Controls.Add(this.textBoxOutputFileName);
            this.BuildOutputGroup.Controls.Add(this.labelOutputFileName);
            this.BuildOutputGroup.Location = new System.Drawing.Point(11, 245);
            this.BuildOutputGroup.Name = "BuildOutputGroup";
            this.BuildOutputGroup.Size = new System.Drawing.Size(562, 110);
            this.BuildOutputGroup.TabIndex = 11;
            this.BuildOutputGroup.TabStop = false;
            this.BuildOutputGroup.Text = " Build Artifact ";
            // 
            // cmbBuildOutputTypes
            // 
            this.cmbBuildOutputTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBuildOutputTypes.FormattingEnabled = true;
            this.cmbBuildOutputTypes.Location = new System.Drawing.Point(166, 30);
            this.cmbBuildOutputTypes.Name = "cmbBuildOutputTypes";
            this.cmbBuildOutputTypes.Size = new System.Drawing.Size(182, 21);
            this.cmbBuildOutputTypes.TabIndex = 8;
            this.cmbBuildOutputTypes.SelectedIndexChanged += new System.EventHandler(this.cmbBuildOutputTypes_SelectedIndexChanged);
            // 
            // lblOutputType
            // 
            this.lblOutputType.AutoSize = true;
            this.lblOutputType.Location = new System.Drawing.Point(25, 33);
            this.lblOutputType.Name = "lblOutputType";
            this.lblOutputType.Size = new System.Drawing.Size(67, 13);
            this.lblOutputType.TabIndex = 7;
            this.lblOutputType.Text = "Artifact Type";
            // 
            // LabelOutputFileExtn
            // 
            this.LabelOutputFileExtn.AutoSize = true;
            this.LabelOutputFileExtn.Location = new System.Drawing.Point(354, 65);
            this.LabelOutputFileExtn.Name = "LabelOutputFileExtn";
            this.LabelOutputFileExtn.Size = new System.Drawing.Size(0, 13);
            this.LabelOutputFileExtn.TabIndex = 5;
            // 
            // textBoxOutputFileName
            // 
            this.textBoxOutputFileName.Location = new System.Drawing.Point(166, 68);
            this.textBoxOutputFileName.Name = "textBoxOutputFileName";
            this.textBoxOutputFileName.Size = new System.Drawing.Size(182, 20);
            this.textBoxOutputFileName.TabIndex = 1;
            this.textBoxOutputFileName.TextChanged += new System.EventHandler(this.textBoxOutputFileName_TextChanged);
            this.textBoxOutputFileName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxOutputFileName_KeyPress);
            // 
            // labelOutputFileName
            // 
            this.labelOutputFileName.AutoSize = true;
            this.labelOutputFileName.Location = new System.Drawing.Point(25, 71);
            this.labelOutputFileName.Name = "labelOutputFileName";
            this.labelOutputFileName.Size = new System.Drawing.Size(71, 13);
            this.labelOutputFileName.TabIndex = 0;
            this.labelOutputFileName.Text = "Artifact Name";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxCleanTarget);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textBoxBuildTarget);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.labelExternalMakefile);
            this.groupBox1.Controls.Add(this.checkBoxExternalMakefile);
            this.groupBox1.Controls.Add(this.buttonBrowseExternalMakefile);
            this.groupBox1.Controls.Add(this.textBoxExternalMakefile);
            this.groupBox1.Location = new System.Drawing.Point(11, 36);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(562, 190);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            // 
            // textBoxCleanTarget
            // 
            this.textBoxCleanTarget.Enabled = false;
            this.textBoxCleanTarget.Location = new System.Drawing.Point(126, 105);
            this.textBoxCleanTarget.Name = "textBoxCleanTarget";
            this.textBoxCleanTarget.Size = new System.Drawing.Size(321, 20);
            this.textBoxCleanTarget.TabIndex = 14;
            this.textBoxCleanTarget.TextChanged += new System.EventHandler(this.textBoxCleanTarget_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 107);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Clean Commandline";
            // 
            // textBoxBuildTarget
            // 
            this.textBoxBuildTarget.Enabled = false;
            this.textBoxBuildTarget.Location = new System.Drawing.Point(125, 68);
            this.textBoxBuildTarget.Name = "textBoxBuildTarget";
            this.textBoxBuildTarget.Size = new System.Drawing.Size(323, 20);
            this.textBoxBuildTarget.TabIndex = 12;
            this.textBoxBuildTarget.TextChanged += new System.EventHandler(this.textBoxBuildTarget_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 71);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Build Commandline";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Make file Name";
            // 
            // elementHostForStatus
            // 
            this.elementHostForStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.elementHostForStatus.Location = new System.Drawing.Point(0, 0);
            this.elementHostForStatus.Name = "elementHostForStatus";
            this.elementHostForStatus.Size = new System.Drawing.Size(641, 18);
            this.elementHostForStatus.TabIndex = 0;
            this.elementHostForStatus.Child = this.statusControl;
            // 
            // AvrBuildSettingsPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.BuildOutputGroup);
            this.Controls.Add(this.elementHostForStatus);
            this.Controls.Add(this.groupBox1);
            this.Name = "AvrBuildSettingsPageControl";
            this.Size = new System.Drawing.Size(641, 372);
            this.Load += new System.EventHandler(this.AvrBuildSettingsPageControl_Load);
            this.BuildOutputGroup.ResumeLayout(false);
            this.BuildOutputGroup.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label labelExternalMakefile;
        private System.Windows.Forms.TextBox textBoxExternalMakefile;
        private System.Windows.Forms.CheckBox checkBoxExternalMakefile;
        private System.Windows.Forms.Button buttonBrowseExternalMakefile;
        private System.Windows.Forms.GroupBox BuildOutputGroup;
        private System.Windows.Forms.TextBox textBoxOutputFileName;
        private System.Windows.Forms.Label labelOutputFileName;
        private System.Windows.Forms.Integration.ElementHost elementHostForStatus;
        private ProjectPropertiesChangeStatusControl statusControl;
        private System.Windows.Forms.Label LabelOutputFileExtn;
        private System.Windows.Forms.Label lblOutputType;
        private System.Windows.Forms.ComboBox cmbBuildOutputTypes;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxBuildTarget;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxCleanTarget;
    }
}
