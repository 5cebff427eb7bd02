namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    partial class WizardProgressControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBarExecutionStatus;
        private System.Windows.Forms.Label labelExecutionStatus;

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
            this.progressBarExecutionStatus = new System.Windows.Forms.ProgressBar();
            this.labelExecutionStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBarExecutionStatus
            // 
            this.progressBarExecutionStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarExecutionStatus.Location = new System.Drawing.Point(4, 22);
            this.progressBarExecutionStatus.Name = "progressBarExecutionStatus";
            this.progressBarExecutionStatus.Size = new System.Drawing.Size(715, 15);
            this.progressBarExecutionStatus.TabIndex = 0;
            // 
            // labelExecutionStatus
            // 
            this.labelExecutionStatus.AutoSize = true;
            this.labelExecutionStatus.Location = new System.Drawing.Point(13, 5);
            this.labelExecutionStatus.Name = "labelExecutionStatus";
            this.labelExecutionStatus.Size = new System.Drawing.Size(0, 13);
            this.labelExecutionStatus.TabIndex = 1;
            // 
            // WizardProgressControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelExecutionStatus);
            this.Controls.Add(this.progressBarExecutionStatus);
            this.Name = "WizardProgressControl";
            this.Size = new System.Drawing.Size(722, 44);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
