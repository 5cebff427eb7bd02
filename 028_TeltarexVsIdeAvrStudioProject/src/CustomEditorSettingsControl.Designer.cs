namespace Teltarex.VsIde.AvrStudio.Project
{
    partial class CustomEditorSettingsControl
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

        private void InitializeComponent()
        {
            this.RemoveWhiteSpace = new System.Windows.Forms.CheckBox();
            this.CustomSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.FileEncodingConversion = new System.Windows.Forms.CheckBox();
            this.ShowErrorListbyDefault = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.CustomSettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // RemoveWhiteSpace
            // 
            this.RemoveWhiteSpace.AutoSize = true;
            this.RemoveWhiteSpace.Location = new System.Drawing.Point(10, 19);
            this.RemoveWhiteSpace.Name = "RemoveWhiteSpace";
            this.RemoveWhiteSpace.Size = new System.Drawing.Size(349, 17);
            this.RemoveWhiteSpace.TabIndex = 0;
            this.RemoveWhiteSpace.Text = "Remove whitespaces trailing end of line, while saving the document";
            this.RemoveWhiteSpace.UseVisualStyleBackColor = true;
            this.RemoveWhiteSpace.Click += new System.EventHandler(this.RemoveWhiteSpace_Click);
            // 
            // CustomSettingsGroupBox
            // 
            this.CustomSettingsGroupBox.Controls.Add(this.label1);
            this.CustomSettingsGroupBox.Controls.Add(this.FileEncodingConversion);
            this.CustomSettingsGroupBox.Controls.Add(this.ShowErrorListbyDefault);
            this.CustomSettingsGroupBox.Controls.Add(this.RemoveWhiteSpace);
            this.CustomSettingsGroupBox.Location = new System.Drawing.Point(1, 1);
            this.CustomSettingsGroupBox.Name = "CustomSettingsGroupBox";
            this.CustomSettingsGroupBox.Size = new System.Drawing.Size(391, 129);
            this.CustomSettingsGroupBox.TabIndex = 1;
            this.CustomSettingsGroupBox.TabStop = false;
            this.CustomSettingsGroupBox.Text = "Settings";
            // 
            // FileEncodingConversion
            // 
            this.FileEncodingConversion.AutoSize = true;
            this.FileEncodingConversion.Location = new System.Drawing.Point(10, 43);
            this.FileEncodingConversion.Name = "checkBox1";
            this.FileEncodingConversion.Size = new System.Drawing.Size(186, 17);
            this.FileEncodingConversion.TabIndex = 1;
            this.FileEncodingConversion.Text = "Support File Encoding Conversion";
            this.FileEncodingConversion.UseVisualStyleBackColor = true;
            this.FileEncodingConversion.Click += new System.EventHandler(this.FileEncodingConversion_Click);
            // 
            // ShowErrorListbyDefault
            // 
            this.ShowErrorListbyDefault.AutoSize = true;
            this.ShowErrorListbyDefault.Location = new System.Drawing.Point(10, 67);
            this.ShowErrorListbyDefault.Name = "checkBox2";
            this.ShowErrorListbyDefault.Size = new System.Drawing.Size(186, 17);
            this.ShowErrorListbyDefault.TabIndex = 1;
            this.ShowErrorListbyDefault.Text = "Show Warnings When Compiling";
            this.ShowErrorListbyDefault.UseVisualStyleBackColor = true;
            this.ShowErrorListbyDefault.Click += new System.EventHandler(this.ShowErrorListbyDefault_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(190, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(135, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "(Convert to ASCII Format)";
            // 
            // CustomEditorSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CustomSettingsGroupBox);
            this.Name = "CustomEditorSettingsControl";
            this.Size = new System.Drawing.Size(407, 266);
            this.Load += new System.EventHandler(this.CustomEditorSettingsControl_Load);
            this.CustomSettingsGroupBox.ResumeLayout(false);
            this.CustomSettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox RemoveWhiteSpace;
        private System.Windows.Forms.GroupBox CustomSettingsGroupBox;
        private System.Windows.Forms.CheckBox FileEncodingConversion;
        private System.Windows.Forms.CheckBox ShowErrorListbyDefault;
        private System.Windows.Forms.Label label1;
    }
}
