namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Teltarex.VsIde.AvrStudio.Utils;

    /// <summary>
    /// WinForms UserControl for hosting WPF DebugSettingsControl.
    /// </summary>
    public class DebugSettingsHostControl : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private ElementHost debugElementHost;
        private DebugSettingsControl debugSettingsControl;

        /// <summary>
        /// WinForms UserControl for hosting WPF DebugSettingsControl.
        /// </summary>
        public DebugSettingsHostControl(Func<string, string> getProjectProperty,
            Action<string, object> setProjectProperty, Func<string, string> getUnevaluatedProjectProperty)
        {
            // The WPF control must exist before InitializeComponent, which assigns it as the
            // ElementHost child.
            debugSettingsControl = new DebugSettingsControl(getProjectProperty, setProjectProperty, getUnevaluatedProjectProperty);
            using(new MemoryPressureReliever())
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// Update Debug and Device Settings UI on device change
        /// </summary>
        /// <param name="newDevice"></param>
        public void UpdateDebugSettingsOnDeviceChange(string newDevice)
        {
            // This forwards to the hosted WPF control, which does the actual update.
            debugSettingsControl.UpdateDebugSettingsOnDeviceChange(newDevice);
        }

        public void UpdateCustomProgrammingToolOnComponentChange()
        {
            // This is a pass-through to the hosted WPF control.
            debugSettingsControl.UpdateCustomProgrammingToolOnComponentChange();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never filled here. The ElementHost is disposed through the Controls
            // collection by base.Dispose.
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
            this.debugElementHost = new ElementHost();
            this.SuspendLayout();
            // 
            // debugElementHost
            // 
            this.debugElementHost.AutoSize = true;
            this.debugElementHost.Dock = DockStyle.Fill;
            this.debugElementHost.Location = new Point(0, 0);
            this.debugElementHost.Name = "debugElementHost";
            this.debugElementHost.Size = new Size(694, 583);
            this.debugElementHost.TabIndex = 0;
            this.debugElementHost.Text = "elementHost1";
            this.debugElementHost.Child = this.debugSettingsControl;
            // 
            // DebugSettingsHostControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.debugElementHost);
            this.Name = "DebugSettingsHostControl";
            this.Size = new Size(694, 583);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
