namespace Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage
{
  partial class AvrSoftwareFrameworkProjectSettingsHostControl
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
      this.elementHostMain = new System.Windows.Forms.Integration.ElementHost();
      this.SuspendLayout();
      // 
      // elementHostMain
      // 
      this.elementHostMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.elementHostMain.Location = new System.Drawing.Point(0, 0);
      this.elementHostMain.Name = "elementHostMain";
      this.elementHostMain.Size = new System.Drawing.Size(261, 150);
      this.elementHostMain.TabIndex = 0;
      this.elementHostMain.Child = null;
      // 
      // AvrSoftwareFrameworkProjectSettingsHostControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.elementHostMain);
      this.Name = "AvrSoftwareFrameworkProjectSettingsHostControl";
      this.Size = new System.Drawing.Size(261, 150);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Integration.ElementHost elementHostMain;
  }
}
