using System.Windows.Forms;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    /// <summary>
    /// The control of the "Backend Agent" options page: a grid over the page's settings.
    /// </summary>
    public class BackendServiceOptionsUserControl : UserControl
    {
        private readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

        public BackendServiceOptions OptionsPage { get; set; }

        public void Initialize()
        {
            Controls.Add(grid);
            grid.SelectedObject = OptionsPage;
        }
    }
}
