namespace XC8ProjectWizard
{
    partial class FeedbackDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_feedback = new System.Windows.Forms.Label();
            this.button_IDOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabel_Install = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_feedback
            // 
            this.label_feedback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_feedback.Location = new System.Drawing.Point(91, 29);
            this.label_feedback.Name = "label_feedback";
            this.label_feedback.Size = new System.Drawing.Size(549, 85);
            this.label_feedback.TabIndex = 0;
            this.label_feedback.Text = "label_feedback";
            // 
            // button_IDOK
            // 
            this.button_IDOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.button_IDOK.Location = new System.Drawing.Point(539, 19);
            this.button_IDOK.Name = "button_IDOK";
            this.button_IDOK.Size = new System.Drawing.Size(101, 38);
            this.button_IDOK.TabIndex = 2;
            this.button_IDOK.Text = "OK";
            this.button_IDOK.UseVisualStyleBackColor = true;
            this.button_IDOK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.button_IDOK);
            this.panel1.Location = new System.Drawing.Point(0, 119);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(662, 78);
            this.panel1.TabIndex = 3;
            // 
            // linkLabel_Install
            // 
            this.linkLabel_Install.AutoSize = true;
            this.linkLabel_Install.Location = new System.Drawing.Point(91, 96);
            this.linkLabel_Install.Name = "linkLabel_Install";
            this.linkLabel_Install.Size = new System.Drawing.Size(49, 20);
            this.linkLabel_Install.TabIndex = 1;
            this.linkLabel_Install.TabStop = true;
            this.linkLabel_Install.Text = "install";
            this.linkLabel_Install.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Install_LinkClicked);
            // 
            // FeedbackDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(662, 197);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.linkLabel_Install);
            this.Controls.Add(this.label_feedback);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeedbackDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "XC8 Project";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_feedback;
        private System.Windows.Forms.Button button_IDOK;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel linkLabel_Install;
    }
}
