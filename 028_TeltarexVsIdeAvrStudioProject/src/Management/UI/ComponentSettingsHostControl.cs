using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.VisualStudio.Project;
using ObvaFen.Services;
using Teltarex.ComponentManagerUI.View;

namespace Teltarex.VsIde.AvrStudio.Project.Management.UI
{
    /// <summary>
    /// Hosts the component settings of a project on the Packs page.
    /// </summary>
    public class ComponentSettingsHostControl : UserControl
    {
        private readonly ProjectNode _project;

        public ComponentSettingsHostControl(ProjectNode project)
        {
            _project = project;
            var componentManagerControl = new ComponentManagerControl((IProjectHandle)project);
            componentManagerControl.ComponentSettingsPageDataChanged += (sender, e) => ComponentSettingsPageDataChanged?.Invoke(this, e);
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = componentManagerControl });
        }

        public event EventHandler ComponentSettingsPageDataChanged;
    }
}
