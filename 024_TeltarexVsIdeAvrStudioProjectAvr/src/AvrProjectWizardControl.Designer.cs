namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    partial class AvrProjectWizardControl<T>
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Panel panelFooter;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonPrevious;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelWizardPageSubTitle;
        private System.Windows.Forms.Button buttonFinish;
        private System.Windows.Forms.Panel panelWizardPageMain;
        private System.Windows.Forms.Label labelWizardPageTitle;
        private System.Windows.Forms.Panel panelWizardPages;
        private System.Windows.Forms.Panel panelWizardStatus;
        private WizardProgressControl wizardProgressControl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelWizardPageTitle = new System.Windows.Forms.Label();
            this.labelWizardPageSubTitle = new System.Windows.Forms.Label();
            this.panelFooter = new System.Windows.Forms.Panel();
            this.buttonFinish = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPrevious = new System.Windows.Forms.Button();
            this.panelWizardPageMain = new System.Windows.Forms.Panel();
            this.panelWizardPages = new System.Windows.Forms.Panel();
            this.panelWizardStatus = new System.Windows.Forms.Panel();
            this.wizardProgressControl = new WizardProgressControl();
            this.panelHeader.SuspendLayout();
            this.panelFooter.SuspendLayout();
            this.panelWizardPageMain.SuspendLayout();
            this.panelWizardStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = System.Drawing.Color.Transparent;
            this.panelHeader.BackgroundImage = Properties.Resources.WizardBanner;
            this.panelHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelHeader.Controls.Add(this.labelWizardPageTitle);
            this.panelHeader.Controls.Add(this.labelWizardPageSubTitle);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(702, 70);
            this.panelHeader.TabIndex = 0;
            // 
            // labelWizardPageTitle
            // 
            this.labelWizardPageTitle.AutoSize = true;
            this.labelWizardPageTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWizardPageTitle.Location = new System.Drawing.Point(11, 14);
            this.labelWizardPageTitle.Name = "labelWizardPageTitle";
            this.labelWizardPageTitle.Size = new System.Drawing.Size(15, 13);
            this.labelWizardPageTitle.TabIndex = 0;
            this.labelWizardPageTitle.Text = "X";
            // 
            // labelWizardPageSubTitle
            // 
            this.labelWizardPageSubTitle.AutoSize = true;
            this.labelWizardPageSubTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelWizardPageSubTitle.Location = new System.Drawing.Point(24, 36);
            this.labelWizardPageSubTitle.Name = "labelWizardPageSubTitle";
            this.labelWizardPageSubTitle.Size = new System.Drawing.Size(12, 13);
            this.labelWizardPageSubTitle.TabIndex = 1;
            this.labelWizardPageSubTitle.Text = "x";
            // 
            // panelFooter
            // 
            this.panelFooter.Controls.Add(this.buttonFinish);
            this.panelFooter.Controls.Add(this.buttonCancel);
            this.panelFooter.Controls.Add(this.buttonNext);
            this.panelFooter.Controls.Add(this.buttonPrevious);
            this.panelFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelFooter.Location = new System.Drawing.Point(0, 477);
            this.panelFooter.Name = "panelFooter";
            this.panelFooter.Size = new System.Drawing.Size(702, 52);
            this.panelFooter.TabIndex = 0;
            // 
            // buttonFinish
            // 
            this.buttonFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFinish.Location = new System.Drawing.Point(495, 14);
            this.buttonFinish.Name = "buttonFinish";
            this.buttonFinish.Size = new System.Drawing.Size(93, 26);
            this.buttonFinish.TabIndex = 2;
            this.buttonFinish.Text = "&Finish";
            this.buttonFinish.UseVisualStyleBackColor = true;
            this.buttonFinish.Click += new System.EventHandler(this.ButtonFinishClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(592, 14);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(93, 26);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNext.Location = new System.Drawing.Point(367, 14);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(93, 26);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "&Next  >";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.ButtonNextClick);
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPrevious.Location = new System.Drawing.Point(269, 14);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(93, 26);
            this.buttonPrevious.TabIndex = 0;
            this.buttonPrevious.Text = "<  &Previous";
            this.buttonPrevious.UseVisualStyleBackColor = true;
            this.buttonPrevious.Click += new System.EventHandler(this.ButtonPreviousClick);
            // 
            // panelWizardPageMain
            // 
            this.panelWizardPageMain.Controls.Add(this.panelWizardPages);
            this.panelWizardPageMain.Controls.Add(this.panelWizardStatus);
            this.panelWizardPageMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWizardPageMain.Location = new System.Drawing.Point(0, 70);
            this.panelWizardPageMain.Name = "panelWizardPageMain";
            this.panelWizardPageMain.Size = new System.Drawing.Size(702, 407);
            this.panelWizardPageMain.TabIndex = 4;
            // 
            // panelWizardPages
            // 
            this.panelWizardPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWizardPages.Location = new System.Drawing.Point(0, 0);
            this.panelWizardPages.Name = "panelWizardPages";
            this.panelWizardPages.Size = new System.Drawing.Size(702, 359);
            this.panelWizardPages.TabIndex = 0;
            // 
            // panelWizardStatus
            // 
            this.panelWizardStatus.Controls.Add(this.wizardProgressControl);
            this.panelWizardStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelWizardStatus.Location = new System.Drawing.Point(0, 359);
            this.panelWizardStatus.Name = "panelWizardStatus";
            this.panelWizardStatus.Size = new System.Drawing.Size(702, 48);
            this.panelWizardStatus.TabIndex = 0;
            // 
            // wizardProgressControl
            // 
            this.wizardProgressControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardProgressControl.Location = new System.Drawing.Point(0, 0);
            this.wizardProgressControl.Name = "wizardProgressControl";
            this.wizardProgressControl.Size = new System.Drawing.Size(702, 48);
            this.wizardProgressControl.TabIndex = 0;
            this.wizardProgressControl.TabStop = false;
            this.wizardProgressControl.Visible = false;
            // 
            // AvrProjectWizardControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelWizardPageMain);
            this.Controls.Add(this.panelFooter);
            this.Controls.Add(this.panelHeader);
            this.Name = "AvrProjectWizardControl";
            this.Size = new System.Drawing.Size(702, 529);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AvrProjectWizardControlKeyDown);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelFooter.ResumeLayout(false);
            this.panelWizardPageMain.ResumeLayout(false);
            this.panelWizardStatus.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
