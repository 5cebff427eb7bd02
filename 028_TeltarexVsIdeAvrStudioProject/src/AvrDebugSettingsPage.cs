/*
 * Provides the project property page for debug settings, whose editor is a
 * DebugSettingsHostControl that reads and writes project properties through the page's own
 * accessors. When another page changes properties, the page passes the current "avrdevice" value
 * to the control and marks itself dirty only if the device name really changed. ApplyChanges
 * writes nothing itself and only clears the dirty flag.
 */
using Microsoft.VisualStudio.Package;
using System;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public class AvrDebugSettingsPage : Teltarex.VsIde.AvrStudio.Project.AvrProjectSettingsPage
    {
        /// <summary>
        /// Null until GetProjectPropertiesEditorControl runs; while null,
        /// ExternalPagePropertyChanged does nothing.
        /// </summary>
        private DebugSettingsHostControl _debugSettingsHostCtrl;

        /// <summary>
        /// Last device name seen, captured at bind time and refreshed on each real change.
        /// </summary>
        private string _previousDeviceName = string.Empty;

        public AvrDebugSettingsPage()
        {
            this.Name = "Tool";
        }

        protected override void BindProperties()
        {
            this.IsDirty = false;
            base.BindProperties();

            if (this.ProjectMgr != null)
            {
                // Captured after base binding so later external changes are compared with the
                // bound value.
                this._previousDeviceName = this.ProjectMgr.GetProjectProperty("avrdevice");
            }
        }

        protected override int ApplyChanges()
        {
            this.IsDirty = false;

            return (int)Microsoft.VisualStudio.VSConstants.S_OK;
        }

        protected override Control GetProjectPropertiesEditorControl()
        {
            return CreateControl();
        }

        protected override void ExternalPagePropertyChanged()
        {
            string deviceName = this.ProjectMgr.GetProjectProperty("avrdevice");
            if (this._debugSettingsHostCtrl != null)
            {
                this._debugSettingsHostCtrl.UpdateDebugSettingsOnDeviceChange(deviceName);
                // Compared ignoring case, so "ATmega8" against "atmega8" neither marks the page
                // dirty nor replaces the stored name.
                if (!string.Equals(this._previousDeviceName, deviceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    this._previousDeviceName = deviceName;
                    this.IsDirty = true;
                }

                this._debugSettingsHostCtrl.UpdateCustomProgrammingToolOnComponentChange();
            }
        }

        private Control CreateControl()
        {
            // Each call builds a new control and replaces the field, so device updates go only to
            // the latest control.
            this._debugSettingsHostCtrl = new DebugSettingsHostControl(this.GetProjectProperty, this.SetProjectProperty, this.GetUnevalueatedProjectProperty);
            return _debugSettingsHostCtrl;
        }
    }
}
