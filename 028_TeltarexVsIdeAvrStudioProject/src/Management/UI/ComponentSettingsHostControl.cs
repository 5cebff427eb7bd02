using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;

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
        }

        public event EventHandler ComponentSettingsPageDataChanged;
    }
}
