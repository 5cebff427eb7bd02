namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	partial class AvrProjectWizardHostForm<T>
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

		private void InitializeComponent()
		{
			this.projectWizardControl = new AvrProjectWizardControl<T>();
			this.SuspendLayout();
			// 
			// projectWizardControl
			// 
			this.projectWizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.projectWizardControl.Location = new System.Drawing.Point(0, 0);
			this.projectWizardControl.Name = "projectWizardControl";
			this.projectWizardControl.Size = new System.Drawing.Size(770, 436);
			this.projectWizardControl.TabIndex = 0;
			// 
			// AvrProjectWizardHostForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(770, 436);
			this.ControlBox = false;
			this.Controls.Add(this.projectWizardControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AvrProjectWizardHostForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "AVR Project Wizard";
			this.KeyPreview = true;
			this.Load += new System.EventHandler(this.AvrProjectWizardHostForm_Load);
			this.ResumeLayout(false);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AvrProjectWizardHostForm_HelpRequested);
		}

		#endregion
	}
}
