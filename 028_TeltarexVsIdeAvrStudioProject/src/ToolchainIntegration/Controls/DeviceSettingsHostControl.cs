namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using VsIde.AvrStudio.Utils;
    using VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
    using VsIde.AvrStudio.Project.AvrProjectWizards;

    /// <summary>
    /// WinForms UserControl for hosting WPF DeviceSettingsControl.
    /// </summary>
    public class DeviceSettingsHostControl : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private DeviceSettingsControl deviceSettingsControl;
        private ElementHost deviceSelElementHost;

        /// <summary>
        /// Device Name to be used in the DeviceSettingsControl.
        /// </summary>
        public string DeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// This is re-raised from the hosted control with the same sender and args.
        /// </summary>
        public event EventHandler<DeviceSelectionChangedEventArgs> DeviceChangeAttempted;

        /// <summary>
        /// WinForms UserControl for hosting WPF DeviceSettingsControl.
        /// </summary>
        public DeviceSettingsHostControl(AvrWizardState wizardState)
        {
            // Building the WPF control loads the full device list before the host is laid out.
            this.deviceSettingsControl = new DeviceSettingsControl(wizardState);
            deviceSettingsControl.DeviceChangeAttempted += deviceSettingsControl_DeviceChangeAttempted;
            using (new MemoryPressureReliever())
            {
                InitializeComponent();
            }
        }
        private string selectedDeviceName = String.Empty;
        private void deviceSettingsControl_DeviceChangeAttempted(object sender, DeviceSelectionChangedEventArgs args)
        {
            if (DeviceChangeAttempted != null)
            {
                // The same args object is passed on, so Cancel and the cancel message set by
                // handlers here are read by the WPF control after this returns.
                DeviceChangeAttempted(sender, args);
            }
        }

        /// <summary>
        /// Disable the Device Settings Wpf control (when project is opened in new edition)
        /// </summary>
        /// <param name="enabled"></param>
        public void SetEnabledStatusOnDebugOrBuild(bool enabled)
        {
            // This forwards to the hosted control, which disables only its selected-device row.
            this.deviceSettingsControl.SetEnabledStatusOnDebugOrBuild(enabled);
        }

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

        /// <summary>
        /// Sets up the element host which carries the WPF control.
        /// </summary>
        private void InitializeComponent()
        {
            this.deviceSelElementHost = new ElementHost();
            this.SuspendLayout();
            // 
            // deviceSelElementHost
            // 
            this.deviceSelElementHost.AutoSize = true;
            this.deviceSelElementHost.Dock = DockStyle.Fill;
            this.deviceSelElementHost.Location = new Point(0, 0);
            this.deviceSelElementHost.Name = "deviceSelElementHost";
            this.deviceSelElementHost.Size = new Size(694, 583);
            this.deviceSelElementHost.TabIndex = 0;
            this.deviceSelElementHost.Text = "elementHostDevSelCtrl";
            this.deviceSelElementHost.Child = this.deviceSettingsControl;
            // 
            // DeviceSettingsHostControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.deviceSelElementHost);
            this.Name = "DeviceSettingsHostControl";
            this.Size = new Size(694, 583);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
