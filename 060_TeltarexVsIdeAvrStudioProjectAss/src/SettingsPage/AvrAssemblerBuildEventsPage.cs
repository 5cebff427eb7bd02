using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler.SettingsPage
{
    /// <summary>
    /// Build events page for assembler projects; adds nothing to the shared page.
    /// </summary>
    internal class AvrAssemblerBuildEventsPage : AvrBuildEventsPage
    {
        public AvrAssemblerBuildEventsPage() : base()
        {
        }
    }
}
