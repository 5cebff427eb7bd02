namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	partial class DeviceSelectionWizardPage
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectionWizardPage));
			this.groupBoxSelectDevices = new System.Windows.Forms.GroupBox();
			this.panelDeviceSelection = new System.Windows.Forms.Panel();
			this.elementHostDeviceSelection = new System.Windows.Forms.Integration.ElementHost();
			this.deviceSelectionControl = new Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection.DeviceSelectionControl();
			this.groupBoxSelectDevices.SuspendLayout();
			this.panelDeviceSelection.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxSelectDevices
			// 
			this.groupBoxSelectDevices.Controls.Add(this.panelDeviceSelection);
			resources.ApplyResources(this.groupBoxSelectDevices, "groupBoxSelectDevices");
			this.groupBoxSelectDevices.Name = "groupBoxSelectDevices";
			this.groupBoxSelectDevices.TabStop = false;
			// 
			// panelDeviceSelection
			// 
			this.panelDeviceSelection.Controls.Add(this.elementHostDeviceSelection);
			resources.ApplyResources(this.panelDeviceSelection, "panelDeviceSelection");
			this.panelDeviceSelection.Name = "panelDeviceSelection";
			// 
			// elementHostDeviceSelection
			// 
			resources.ApplyResources(this.elementHostDeviceSelection, "elementHostDeviceSelection");
			this.elementHostDeviceSelection.Name = "elementHostDeviceSelection";
			this.elementHostDeviceSelection.Child = this.deviceSelectionControl;
			// 
			// DeviceSelectionWizardPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxSelectDevices);
			this.Name = "DeviceSelectionWizardPage";
			this.groupBoxSelectDevices.ResumeLayout(false);
			this.panelDeviceSelection.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox groupBoxSelectDevices;
		private System.Windows.Forms.Panel panelDeviceSelection;
		private System.Windows.Forms.Integration.ElementHost elementHostDeviceSelection;
		private Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection.DeviceSelectionControl deviceSelectionControl;
	}
}
