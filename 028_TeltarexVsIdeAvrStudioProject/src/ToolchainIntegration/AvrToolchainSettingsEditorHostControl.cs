/*
 * Hosts the current toolchain's WPF options control inside a Windows Forms control. The provider
 * is created lazily on the first load and reused after that. Its change events are raised again as
 * this control's ToolchainPropertyChanged, and the edited settings are read back as a string for
 * saving.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
    /// <summary>
    /// Hosts the options editor of the project's toolchain on the toolchain settings page.
    /// </summary>
    public class AvrToolchainSettingsEditorHostControl : UserControl
    {
        private readonly AvrToolchainSettingsPage _page;
        private IToolchainOptionsControlProvider _provider;

        public AvrToolchainSettingsEditorHostControl(AvrToolchainSettingsPage page)
        {
            _page = page;
        }

        public event EventHandler<EventArgs> ToolchainPropertyChanged;

        public void LoadToolchainSettings(string toolchainSettings, string helpKeyword)
        {
            // Only the first load creates the provider, wires its event and adds the host. Later
            // loads therefore add no second handler or control.
            if (_provider == null)
            {
                _provider = ((AvrProjectNode)_page.ProjectMgr).GetCurrentToolchain().GetToolchainOptionsControlProvider();
                // The handler replaces the provider as sender with this control.
                _provider.ToolchainPropertyChanged += (sender, e) => ToolchainPropertyChanged?.Invoke(this, e);
                Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = _provider.ToolchainOptionsControl });
            }
            _provider.Load(toolchainSettings, new System.Collections.Generic.Dictionary<string, string>());
        }

        public string GetModifiedToolchainSettings()
        {
            // Before any load there is no provider, so an empty string is returned.
            return _provider == null ? string.Empty : _provider.GetToolchainOptionsToSave();
        }
    }
}
