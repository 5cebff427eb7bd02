namespace Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage
{
    using System;
    using System.Windows.Forms;
    using Microsoft.VisualStudio;
    using Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection;

    /// <summary>
    /// Project settings page titled "Advanced": whether the project debugs through GDB, and the
    /// GDB path and startup command it uses. The debug launch opens it when GDB is not found.
    /// </summary>
    public class AvrAdvancedSettingsPage : AvrProjectSettingsPage
    {
        private readonly CheckBox _useGdb = new CheckBox { Text = "Use GDB", AutoSize = true };
        private readonly CheckBox _useGdbCustomPath = new CheckBox { Text = "Use custom GDB path", AutoSize = true };
        private readonly TextBox _gdbCustomPath = new TextBox { Width = 400 };
        private readonly TextBox _gdbStartupCommand = new TextBox { Width = 400 };

        public AvrAdvancedSettingsPage()
        {
            this.Name = "Advanced";
        }

        protected override Control GetProjectPropertiesEditorControl()
        {
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { _useGdb, _useGdbCustomPath, _gdbCustomPath, new Label { Text = "GDB startup command", AutoSize = true }, _gdbStartupCommand });
            EventHandler changed = (sender, e) => { _gdbCustomPath.Enabled = _useGdbCustomPath.Checked; IsDirty = true; };
            _useGdb.CheckedChanged += changed;
            _useGdbCustomPath.CheckedChanged += changed;
            _gdbCustomPath.TextChanged += changed;
            _gdbStartupCommand.TextChanged += changed;
            return panel;
        }

        protected override void BindProperties()
        {
            var settings = new GdbProjectSettingsManager(ProjectMgr);
            _useGdb.Checked = settings.UseGdb;
            _useGdbCustomPath.Checked = settings.UseGdbCustomPath;
            _gdbCustomPath.Text = settings.GdbCustomPath;
            _gdbCustomPath.Enabled = settings.UseGdbCustomPath;
            _gdbStartupCommand.Text = settings.GdbStartupCommand;
            IsDirty = false;
            base.BindProperties();
        }

        protected override int ApplyChanges()
        {
            var settings = new GdbProjectSettingsManager(ProjectMgr);
            settings.UseGdb = _useGdb.Checked;
            settings.UseGdbCustomPath = _useGdbCustomPath.Checked;
            settings.GdbCustomPath = _gdbCustomPath.Text;
            settings.GdbStartupCommand = _gdbStartupCommand.Text;
            IsDirty = false;
            return VSConstants.S_OK;
        }
    }
}
